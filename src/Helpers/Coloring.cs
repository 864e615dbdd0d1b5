/*
 * Colors views by theme: one named theme uses a parsed hex color, Other uses an RGB orange, and
 * any other value keeps the default RGB(207, 105, 14).
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace RalmeFen.Helpers
{
    public static class Coloring
    {
        static Color GetColor(ColoringTheme theme)
        {
            Color color = Color.Rgb(207, 105, 14);
            switch (theme)
            {
                case ColoringTheme.DalleVia: color = Color.ParseColor("#1355A0"); break;
                case ColoringTheme.Other: color = Color.Rgb(240, 128, 27); break;
            }

            return color;
        }

        public static void SetBackgroundColor(this View view, ColoringTheme theme)
        {
            // The inner call takes a Color, so it binds to the View instance method rather than
            // back to this extension; null views are ignored.
            if (view != null) view.SetBackgroundColor(GetColor(theme));
        }

        public static void SetTextColor(this TextView view, ColoringTheme theme)
        {
            if (view != null) view.SetTextColor(GetColor(theme));
        }
    }
}
