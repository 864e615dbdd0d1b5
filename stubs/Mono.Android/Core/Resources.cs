// Stand-in for Android.Content.Res, Android.Util (DisplayMetrics, Base64, Log) and Support's ResourcesCompat: lookups through Phone.ResourceTable.
using System;
using System.IO;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        /// <summary>
        /// Fixed values on every call (1080 by 1920 pixels, density 3, 480 dpi), whatever the
        /// device shows on Android.
        /// </summary>
        public DisplayMetrics DisplayMetrics => new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f, DensityDpi = 480 };

        public string GetString(int id) => Phone.ResourceTable.GetString(id);

        internal Drawable GetDrawable(int id)
        {
            var name = Phone.ResourceTable.Name(id);
            name = name?.Substring(name.LastIndexOf('/') + 1);
            var dir = new DirectoryInfo(Phone.ResourceTable.Dir);
            var file = dir.Exists ? dir.GetDirectories("drawable*").Select(d => Path.Combine(d.FullName, name + ".xml")).FirstOrDefault(File.Exists) : null;
            var drawable = file != null && File.ReadAllText(file).Contains("<shape") ? new GradientDrawable() : new Drawable();
            drawable.ResourceId = id;
            return drawable;
        }

        public class Theme : Java.Lang.Object { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public int DensityDpi { get; set; }
    }

    public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags)
        {
            // Convert.FromBase64String needs the padding, so unpadded input throws here. Android's
            // decoder also accepts input without padding.
            try { return Convert.FromBase64String(flags.HasFlag(Base64Flags.UrlSafe) ? str.Replace('-', '+').Replace('_', '/') : str); }
            catch (FormatException) { throw new Java.Lang.IllegalArgumentException("bad base-64"); }
        }
    }

    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);
    }
}
