// Stand-in for Android.Widget's TextView family, ImageView and Toast (Mono.Android): text, hint, checks, suggestions; toasts printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Text widgets keep their text, hint, colours and checked state in plain fields. Setting Text
    /// runs the OnDeviceTextChanged hook and then raises TextChanged. AutoCompleteTextView uses
    /// that hook to open its drop-down once it has focus, an adapter and at least Threshold
    /// characters. DeviceComplete sets the chosen suggestion with the hook blocked, closes the
    /// drop-down and raises ItemClick. Compound buttons raise CheckedChange only when the value
    /// really changes, and a toast's text is printed rather than shown.
    /// </summary>
    public class TextView : View
    {
        string _text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Text
        {
            get => _text;
            set
            {
                var old = _text;
                _text = value ?? "";
                OnDeviceTextChanged();
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, old.Length, _text.Length));
            }
        }

        internal string DeviceText { set => _text = value ?? ""; }
        internal virtual void OnDeviceTextChanged() { }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// The buffer type is ignored in this stub and the text is stored as a plain string, unlike
        /// Android, which wraps it in a Spannable or Editable buffer when asked to.
        /// </summary>
        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(int resid) => Text = Phone.ResourceTable.GetString(resid);
        public string Hint { get; set; }
        public void SetHint(int resid) => Hint = Phone.ResourceTable.GetString(resid);
        public int CurrentTextColor { get; private set; } = Color.Black;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public int CurrentHintTextColor { get; private set; } = Color.Gray;
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;
        public Typeface Typeface { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Init(); }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Init(); }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Init(); }

        void Init() { Focusable = true; FocusableInTouchMode = true; Clickable = true; }
    }

    public class AutoCompleteTextView : EditText
    {
        bool _popup, _block;

        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        /// <summary>
        /// The popup theme is dropped here, unlike Android, which uses it to style the drop-down.
        /// </summary>
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, Resources.Theme popupTheme) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IListAdapter Adapter { get; set; }
        public int Threshold { get; set; } = 2;
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        internal override void OnDeviceTextChanged() { if (!_block) _popup = IsFocused && Adapter != null && Text.Length >= Threshold; }

        // The drop-down: the adapter's items that the text filters (as ArrayAdapter's filter does), while the field has focus.
        internal IList<object> DeviceSuggestions =>
            _popup && IsFocused && Adapter is ArrayAdapter a ? a.DeviceFilter(Text) : Array.Empty<object>();

        internal void DeviceComplete(int position)
        {
            var items = DeviceSuggestions;
            if (position < 0 || position >= items.Count) throw new InvalidOperationException($"no suggestion {position} (there are {items.Count})");
            _block = true;
            try { Text = items[position]?.ToString(); }
            finally { _block = false; _popup = false; }
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, position, position));
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal bool DeviceChecked { set => _checked = value; }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle() { if (!Checked) base.Toggle(); }
    }

    public class ImageView : View
    {
        internal int DeviceImage;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SetImageResource(int resId) => DeviceImage = resId;
        public void SetImageDrawable(Drawable drawable) => DeviceImage = drawable?.ResourceId ?? 0;
        public void SetImageBitmap(Bitmap bm) => DeviceImage = bm?.ResourceId ?? 0;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text) { _text = text ?? ""; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(Phone.ResourceTable.GetString(resId));

        /// <summary>
        /// This prints the text with newlines turned into spaces. Android instead shows it in an
        /// on-screen popup for the chosen length, and the context and duration go unused here.
        /// </summary>
        public void Show() => Phone.Device.Print("toast: " + _text.Trim().Replace("\n", " "));
        /// <summary>
        /// This does nothing in the stub, unlike Android, which hides a toast that is showing.
        /// </summary>
        public void Cancel() { }
    }
}
