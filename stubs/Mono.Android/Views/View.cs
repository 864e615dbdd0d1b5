// Stand-in for Android.Views.View and ViewGroup (Mono.Android): state, focus, the listeners and events the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        bool _focused, _enabled = true;
        IOnClickListener _onClick; EventHandler _click;
        EventHandler<LongClickEventArgs> _longClick;
        IOnFocusChangeListener _onFocus; EventHandler<FocusChangeEventArgs> _focusChange;
        EventHandler<KeyEventArgs> _keyPress;
        IOnTouchListener _onTouch; EventHandler<TouchEventArgs> _touch;
        Dictionary<int, Java.Lang.Object> _tags;
        ViewPropertyAnimator _animator;
        internal int DeviceBackgroundRes;

        public View(Context context) { Context = context; }
        /// <summary>
        /// The attribute set and styles are ignored, unlike Android, whose View constructor reads
        /// attributes such as id and visibility from them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public int Id { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get => _enabled; set => _enabled = value; }
        public bool Clickable { get; set; }
        public bool Selected { get; set; }
        public bool Focusable { get; set; }
        public float Alpha { get; set; } = 1f;
        public float Rotation { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool NestedScrollingEnabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        /// <summary>
        /// Never null here, since it is the topmost view, unlike Android, where a view not attached
        /// to a window has no token.
        /// </summary>
        public Java.Lang.Object WindowToken => DeviceRoot;

        bool _focusableInTouchMode;
        public bool FocusableInTouchMode
        {
            get => _focusableInTouchMode;
            set { _focusableInTouchMode = value; if (!value && _focused) DeviceSetFocused(false); }
        }

        public void SetBackgroundResource(int resid) { DeviceBackgroundRes = resid; Background = resid == 0 ? null : Context?.GetDrawable(resid); }
        public virtual void SetBackgroundColor(Color color) { DeviceBackgroundRes = 0; Background = new ColorDrawable(color); }

        public void SetTag(int key, Java.Lang.Object tag) => (_tags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
        public Java.Lang.Object GetTag(int key) => _tags != null && _tags.TryGetValue(key, out var t) ? t : null;

        public ViewPropertyAnimator Animate() => _animator ??= new ViewPropertyAnimator(this);

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        /// <summary>
        /// Takes the size part of each spec whatever its mode, unlike Android, which uses the
        /// view's minimum size when the mode is Unspecified.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
        /// <summary>
        /// Both do nothing here, while Android schedules a new layout pass or a redraw.
        /// </summary>
        public void RequestLayout() { }
        public void Invalidate() { }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        // Focus, as in touch mode: only views focusable in touch mode take it.
        public bool IsFocused => _focused;
        public virtual bool HasFocus => _focused;
        public virtual View FindFocus() => _focused ? this : null;

        public bool RequestFocus()
        {
            if (!FocusableInTouchMode || Visibility != ViewStates.Visible || !Enabled) return false;
            if (_focused) return true;
            DeviceRoot.FindFocus()?.DeviceSetFocused(false);
            DeviceSetFocused(true);
            return true;
        }

        public void ClearFocus() { if (_focused) DeviceSetFocused(false); }

        internal View DeviceRoot { get { var v = this; while (v.Parent is View p) v = p; return v; } }

        internal void DeviceSetFocused(bool focused)
        {
            _focused = focused;
            if (_onFocus != null) _onFocus.OnFocusChange(this, focused);
            else _focusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public IOnFocusChangeListener OnFocusChangeListener { get => _onFocus; set { _onFocus = value; _focusChange = null; } }
        public event EventHandler<FocusChangeEventArgs> FocusChange { add { _onFocus = null; _focusChange += value; } remove => _focusChange -= value; }

        // Clicks.
        public void SetOnClickListener(IOnClickListener l) { _onClick = l; _click = null; Clickable = true; }
        public event EventHandler Click { add { _onClick = null; _click += value; Clickable = true; } remove => _click -= value; }
        internal bool DeviceHasClick => _onClick != null || _click != null;

        public virtual bool PerformClick() => CallOnClick();

        public bool CallOnClick()
        {
            if (_onClick != null) _onClick.OnClick(this);
            else if (_click != null) _click(this, EventArgs.Empty);
            else return false;
            return true;
        }

        public event EventHandler<LongClickEventArgs> LongClick { add => _longClick += value; remove => _longClick -= value; }

        public bool PerformLongClick()
        {
            if (_longClick == null) return false;
            var e = new LongClickEventArgs(true);
            _longClick(this, e);
            return e.Handled;
        }

        // Touch and keys.
        public void SetOnTouchListener(IOnTouchListener l) { _onTouch = l; _touch = null; }
        public event EventHandler<TouchEventArgs> Touch { add { _onTouch = null; _touch += value; } remove => _touch -= value; }
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        internal bool DeviceTouch(MotionEvent e)
        {
            if (_onTouch != null && Enabled) return _onTouch.OnTouch(this, e);
            // Unlike Android's touch dispatch, a touch no listener handles is not passed on to
            // OnTouchEvent.
            if (_touch == null || !Enabled) return false;
            var args = new TouchEventArgs(true, e);
            _touch(this, args);
            return args.Handled;
        }

        public event EventHandler<KeyEventArgs> KeyPress { add => _keyPress += value; remove => _keyPress -= value; }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        internal bool DeviceKey(KeyEvent e)
        {
            if (_keyPress != null && Enabled)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                _keyPress(this, args);
                if (args.Handled) return true;
            }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        // Rows of lists and other views that appear only after a layout pass.
        internal virtual void DeviceLayout() { }
        internal virtual IEnumerable<View> DeviceChildren => Array.Empty<View>();

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Kids = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => Kids.Count;
        public View GetChildAt(int index) => index >= 0 && index < Kids.Count ? Kids[index] : null;

        public virtual void AddView(View child)
        {
            if (child.Parent != null) throw new Java.Lang.RuntimeException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.Parent = this;
            child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            Kids.Add(child);
        }

        public virtual void RemoveView(View view)
        {
            if (!Kids.Remove(view)) return;
            if (view.HasFocus) view.FindFocus()?.DeviceSetFocused(false);
            view.Parent = null;
        }

        public void RemoveAllViews() { foreach (var v in Kids.ToArray()) RemoveView(v); }

        internal void DeviceSetRows(IEnumerable<View> rows)
        {
            foreach (var v in Kids) v.Parent = null;
            Kids.Clear();
            foreach (var v in rows) { v.Parent = this; Kids.Add(v); }
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public override bool HasFocus => base.HasFocus || Kids.Exists(k => k.HasFocus);
        public override View FindFocus() => base.FindFocus() ?? FirstOf(Kids, k => k.FindFocus());

        internal override View FindViewTraversal(int id) => Id == id ? this : FirstOf(Kids, k => k.FindViewTraversal(id));

        static View FirstOf(List<View> views, Func<View, View> f)
        {
            foreach (var v in views.ToArray()) { var r = f(v); if (r != null) return r; }
            return null;
        }

        internal override void DeviceLayout() { foreach (var k in Kids.ToArray()) k.DeviceLayout(); }
        internal override IEnumerable<View> DeviceChildren => Kids;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}
