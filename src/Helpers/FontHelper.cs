/*
 * Sets a TextView's typeface from the golos.ttf asset, loading the file again on every call.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace RalmeFen.Helpers
{
    public static class FontHelper
    {
        public static void SetFont(TextView textView, Context context)
        {
            var fontFile = "golos.ttf";
            textView.Typeface = Typeface.CreateFromAsset(context.Assets, fontFile);
        }

    }
}
