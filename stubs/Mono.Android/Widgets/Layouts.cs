// Stand-in for Android.Widget's layouts, ScrollView, NumberPicker and DatePicker (Mono.Android).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// This stub scrolls nothing and always returns true. Android's ScrollView moves to the top
        /// or bottom and reports whether it handled the scroll.
        /// </summary>
        public bool FullScroll(int direction) => true;
    }

    public class NumberPicker : LinearLayout
    {
        int _value;

        public NumberPicker(Context context) : base(context) { }
        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int Value { get => _value; set => _value = Math.Max(MinValue, Math.Min(MaxValue, value)); }
        string[] _displayed;
        public void SetDisplayedValues(string[] displayedValues) => _displayed = displayedValues;
        public string[] GetDisplayedValues() => _displayed;

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        internal string DeviceShown => _displayed != null && _value - MinValue < _displayed.Length ? _displayed[_value - MinValue] : _value.ToString();

        internal void DeviceSetValue(int value)
        {
            if (value < MinValue || value > MaxValue) throw new InvalidOperationException($"{value} is outside {MinValue}..{MaxValue}");
            var old = _value;
            _value = value;
            if (old != value) ValueChanged?.Invoke(this, new ValueChangeEventArgs(this, old, value));
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(NumberPicker picker, int oldVal, int newVal) { Picker = picker; OldVal = oldVal; NewVal = newVal; }
            public NumberPicker Picker { get; }
            public int OldVal { get; }
            public int NewVal { get; }
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }
}
