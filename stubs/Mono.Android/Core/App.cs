// Stand-in for Android.App's Application, Service, the manifest attributes and Android.Content.PM enums (Mono.Android).
using System;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static Application _context;
        /// <summary>
        /// In this stub the first read builds a bare Application; on Android it returns the running
        /// app's context, set up by the system.
        /// </summary>
        public static Context Context => _context ??= new Application();
    }

    public class Service : ContextWrapper
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }

        internal static ActivityAttribute Of(Type type) => type.GetCustomAttribute<ActivityAttribute>(false);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        /// <summary>
        /// Only Actions exists here; the Mono.Android attribute also takes Categories, DataScheme
        /// and other filter settings.
        /// </summary>
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
