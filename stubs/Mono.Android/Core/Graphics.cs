// Stand-in for Android.Graphics (Color, Typeface, Bitmap, BitmapFactory) and Android.Graphics.Drawables (Mono.Android).
using System;
using System.Globalization;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

        public static Color Argb(int alpha, int red, int green, int blue) =>
            new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | blue & 0xFF);

        /// <summary>
        /// Only #RRGGBB and #AARRGGBB parse in this stub; Android also accepts names such as "red".
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            return new Color(unchecked((int)(colorString.Length == 7 ? v | 0xFF000000 : v)));
        }

        public int ToArgb() => A << 24 | R << 16 | G << 8 | B;

        public static implicit operator int(Color color) => color.ToArgb();

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string path) { Path = path; }
        internal string Path { get; }
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int resId, byte[] data) { ResourceId = resId; Data = data; }
        internal int ResourceId { get; }
        internal byte[] Data { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap(id, null);

        /// <summary>
        /// This stub always returns a Bitmap of the copied bytes; Android decodes the image and
        /// returns null when the data cannot be decoded.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var d = new byte[length];
            Array.Copy(data, offset, d, 0, length);
            return new Bitmap(0, d);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal int ResourceId;
        internal Color? Tint;
        public Drawable Mutate() => this;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        internal Color Color;
        public void SetColor(int argb) => Color = new Color(argb);
        /// <summary>
        /// The size is ignored here; Android sets the drawable's intrinsic size.
        /// </summary>
        public void SetSize(int width, int height) { }
    }
}
