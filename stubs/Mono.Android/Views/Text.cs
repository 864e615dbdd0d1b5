// Stand-in for Android.Text (InputTypes, TextChangedEventArgs, TextUtils) and its Style, Method and Format namespaces (Mono.Android).
using System;
using System.Collections.Generic;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextVariationEmailAddress = 32, TextVariationPassword = 128, NumberFlagDecimal = 8192
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            TruncateAt() { }
            public static readonly TruncateAt End = new TruncateAt(), Marquee = new TruncateAt(), Middle = new TruncateAt(), Start = new TruncateAt();
        }
    }
}

namespace Android.Text.Style
{
    /// <summary>
    /// Empty here: Android's ForegroundColorSpan takes a color and colours the text it spans, while
    /// this one holds nothing.
    /// </summary>
    public class ForegroundColorSpan : Java.Lang.Object { }
}

namespace Android.Text.Method
{
    public class PasswordTransformationMethod : Java.Lang.Object { }
}

namespace Android.Text.Format
{
    public class DateFormat : Java.Lang.Object { }
}
