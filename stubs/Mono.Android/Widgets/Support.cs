// Stand-in for the Support libraries' widgets (Android.Support.V7.Widget, .Design.Widget, .V4.Widget, .V4.View):
// RecyclerView with its adapter, holders and layout manager, Toolbar, drawer, navigation menu, refresh, snackbars printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        const int RowHeight = 150;
        Adapter _adapter;
        LayoutManager _layout;
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        (int, int) _range = (-1, -1);
        bool _dirty, _posted;
        internal int DeviceFirst;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.DeviceViews.Remove(this);
            _adapter = adapter;
            adapter?.DeviceViews.Add(this);
            DeviceFirst = 0;
            DeviceInvalidate();
        }

        public Adapter GetAdapter() => _adapter;
        public void SetLayoutManager(LayoutManager layout) { _layout = layout; if (layout != null) layout.DeviceView = this; DeviceInvalidate(); }
        public LayoutManager GetLayoutManager() => _layout;
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);
        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.Find(h => h.DevicePosition == position);

        internal int DeviceItemCount => _layout == null ? 0 : _adapter?.ItemCount ?? 0;
        internal IReadOnlyList<ViewHolder> DeviceHolders => _holders;

        internal void DeviceInvalidate()
        {
            _dirty = true;
            if (_posted) return;
            _posted = true;
            Phone.UiThread.Post(() => { _posted = false; DeviceLayout(); });
        }

        // Layout: holders for the ten rows from the first shown; when the shown range changes, scroll listeners hear (0, 0).
        internal override void DeviceLayout()
        {
            if (_dirty && Rebuild()) Scrolled(0, 0);
            base.DeviceLayout();
        }

        bool Rebuild()
        {
            _dirty = false;
            // Each rebuild drops all holders and creates and binds new ones through the adapter,
            // so unlike RecyclerView no holder is ever reused or recycled.
            _holders.Clear();
            var count = DeviceItemCount;
            DeviceFirst = Math.Max(0, Math.Min(DeviceFirst, count - 1));
            for (var p = DeviceFirst; p < Math.Min(DeviceFirst + AdapterView.DeviceRowsShown, count); p++)
            {
                var type = _adapter.GetItemViewType(p);
                var holder = _adapter.OnCreateViewHolder(this, type);
                holder.DevicePosition = p;
                holder.ItemViewType = type;
                _adapter.OnBindViewHolder(holder, p);
                _holders.Add(holder);
            }
            DeviceSetRows(_holders.Select(h => h.ItemView).ToList());
            var range = _holders.Count == 0 ? (-1, -1) : (DeviceFirst, DeviceFirst + _holders.Count - 1);
            var changed = range != _range;
            _range = range;
            return changed;
        }

        internal void DeviceScroll(int position)
        {
            var count = DeviceItemCount;
            if (position < 0 || position >= Math.Max(1, count)) throw new InvalidOperationException($"no row {position} (there are {count})");
            var dy = (position - DeviceFirst) * RowHeight;
            DeviceFirst = position;
            Rebuild();
            Scrolled(0, dy);
        }

        void Scrolled(int dx, int dy) { foreach (var l in _scrollListeners.ToArray()) l.OnScrolled(this, dx, dy); }

        internal ViewHolder DeviceHolder(int position)
        {
            DeviceLayout();
            return FindViewHolderForAdapterPosition(position) ?? throw new InvalidOperationException($"row {position} is not on screen (scroll to it)");
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> DeviceViews = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public void NotifyDataSetChanged() { foreach (var v in DeviceViews.ToArray()) v.DeviceInvalidate(); }
            /// <summary>
            /// The inserted range is ignored, and every attached view is rebuilt just as for
            /// NotifyDataSetChanged.
            /// </summary>
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int DevicePosition = -1;

            public ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentException("itemView may not be null"); }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }
            public int ItemViewType { get; internal set; }
            public int AdapterPosition => DevicePosition;
            public int LayoutPosition => DevicePosition;
            public int Position => DevicePosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView DeviceView;
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// The reverseLayout argument is ignored, so rows are never laid out in reverse as
        /// Android's LinearLayoutManager does when it is true.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

        public int Orientation { get; set; }
        public int FindFirstVisibleItemPosition() => DeviceView == null || DeviceView.ChildCount == 0 ? -1 : DeviceView.DeviceFirst;
        public int FindLastVisibleItemPosition() => DeviceView == null || DeviceView.ChildCount == 0 ? -1 : DeviceView.DeviceFirst + DeviceView.ChildCount - 1;
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SearchView : LinearLayout
    {
        IOnQueryTextListener _listener;
        EventHandler<QueryTextChangeEventArgs> _change;
        EventHandler<QueryTextSubmitEventArgs> _submit;

        public SearchView(Context context) : base(context) { FocusableInTouchMode = true; }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { FocusableInTouchMode = true; }

        public string Query { get; private set; } = "";
        public string QueryHint { get; set; }

        public void SetOnQueryTextListener(IOnQueryTextListener listener) { _listener = listener; _change = null; _submit = null; }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange { add { _listener = null; _change += value; } remove => _change -= value; }
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit { add { _listener = null; _submit += value; } remove => _submit -= value; }

        public void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            if (_listener != null) _listener.OnQueryTextChange(Query);
            else _change?.Invoke(this, new QueryTextChangeEventArgs(true, Query));
            // The submit runs even for an empty query, whereas Android's SearchView submits only
            // when the query has text.
            if (submit) DeviceSubmit();
        }

        internal void DeviceSubmit()
        {
            if (_listener != null) _listener.OnQueryTextSubmit(Query);
            else _submit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
        }

        public interface IOnQueryTextListener
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class TextInputEditText : AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class NavigationView : FrameLayout
    {
        readonly List<View> _headers = new List<View>();
        IOnNavigationItemSelectedListener _listener;
        EventHandler<NavigationItemSelectedEventArgs> _selected;

        public NavigationView(Context context) : base(context) { Menu = new Phone.MenuImpl(context); }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { Menu = new Phone.MenuImpl(context); }

        public IMenu Menu { get; }
        public int HeaderCount => _headers.Count;

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        public View InflateHeaderView(int res)
        {
            var header = LayoutInflater.From(Context).Inflate(res, this, false);
            AddView(header);
            _headers.Add(header);
            return header;
        }

        public View GetHeaderView(int index) => index >= 0 && index < _headers.Count ? _headers[index] : null;

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) { _listener = listener; _selected = null; }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected { add { _listener = null; _selected += value; } remove => _selected -= value; }

        internal void DeviceSelect(IMenuItem item)
        {
            if (_listener != null) _listener.OnNavigationItemSelected(item);
            else _selected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));
        }

        public interface IOnNavigationItemSelectedListener { bool OnNavigationItemSelected(IMenuItem menuItem); }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }

    public sealed class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        readonly string _text;

        Snackbar(string text) { _text = text ?? ""; }

        /// <summary>
        /// The view and duration are ignored, and Show prints the text at once, with no action,
        /// dismissal or callbacks as Android's Snackbar has.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);
        public void Show() => Phone.Device.Print("snackbar: " + _text.Trim().Replace("\n", " "));
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        internal bool DeviceOpen;

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The gravity is ignored and one flag stands for the whole layout, whereas Android tracks
        /// each drawer by its gravity and calls drawer listeners as it opens and closes.
        /// </summary>
        public void OpenDrawer(int gravity) => DeviceOpen = true;
        public void OpenDrawer(Android.Views.View drawerView) => DeviceOpen = true;
        public void CloseDrawer(int gravity) => DeviceOpen = false;
        public void CloseDrawers() => DeviceOpen = false;
        public bool IsDrawerOpen(int drawerGravity) => DeviceOpen;
    }

    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Nothing scrolls and the result is always true, whereas Android scrolls to the edge and
        /// reports whether it moved.
        /// </summary>
        public bool FullScroll(int direction) => true;
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Refreshing { get; set; }
        public event EventHandler Refresh;

        /// <summary>
        /// The ids are only looked up, so a missing color throws, and no colors are applied to any
        /// spinner.
        /// </summary>
        public void SetColorScheme(params int[] colorResIds) { foreach (var id in colorResIds) Phone.ResourceTable.GetColor(id); }

        internal void DeviceRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        readonly List<IOnPageChangeListener> _pageChangeListeners = new List<IOnPageChangeListener>();

        /// <summary>
        /// Setting the current item is a plain property set, and no page change listener is called,
        /// unlike Android's ViewPager, which calls OnPageSelected when the item changes.
        /// </summary>
        public int CurrentItem { get; set; }
        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _pageChangeListeners.Add(listener);

        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
            public virtual void OnPageScrollStateChanged(int state) { }
        }
    }
}
