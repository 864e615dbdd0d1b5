// Stand-in for Java.Util and Java.Security (Mono.Android): the app only imports these namespaces.
namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object { }
}

namespace Java.Security
{
    public class InvalidParameterException : Java.Lang.IllegalArgumentException { }
}
