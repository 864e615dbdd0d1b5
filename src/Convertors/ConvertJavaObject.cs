/*
 * Wraps any .NET value in a Java.Lang.Object subclass so it can pass through Java-typed APIs; Cast
 * reads it back from the wrapper's Obj property.
 */
using Java.Lang;

namespace RalmeFen.Convertors
{
    public static class ConvertJavaObject
    {
        public static Object ConvertObjectToJavaObject<T>(this T obj) => new JavaObjectWrapper<T> { Obj = obj };

        public static T Cast<T>(this Object obj) where T : class
        {
            var propertyInfo = obj.GetType().GetProperty("Obj");
            // Returns null when obj has no Obj property or its value is not a T.
            return propertyInfo == null ? null : propertyInfo.GetValue(obj, null) as T;
        }
    }

    public class JavaObjectWrapper<T> : Object
    {
        public T Obj { get; set; }
    }
}
