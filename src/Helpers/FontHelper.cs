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
            var font = Typeface.CreateFromAsset(context.Assets, fontFile);
            textView.Typeface = font;
        }

    }
}
