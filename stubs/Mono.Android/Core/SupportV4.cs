// Stand-in for Android.Support.V4 (ContextCompat, FileProvider, ActivityCompat, DrawableCompat): permissions granted, content:// URIs.
using System.IO;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always reports granted, whatever the permission, where Android checks the app's grants.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = Path.GetRelativePath(Phone.Device.DataDir, file.AbsolutePath).Replace('\\', '/');
            return Android.Net.Uri.Parse($"content://{authority}/{path}");
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Does nothing, so no permission result ever reaches the activity.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) { }
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static global::Android.Graphics.Drawables.Drawable Wrap(global::Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(global::Android.Graphics.Drawables.Drawable drawable, int tint) { if (drawable != null) drawable.Tint = new Android.Graphics.Color(tint); }
    }
}
