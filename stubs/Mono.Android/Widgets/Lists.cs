// Stand-in for Android.Widget's lists and adapters (Mono.Android): ListView and ExpandableListView ask their adapters
// for the rows on screen, ten from the first shown position.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action DeviceChanged;
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => DeviceChanged?.Invoke();
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly int _resource;
        internal readonly List<object> DeviceItems;

        public ArrayAdapter(Context context, int textViewResourceId, IEnumerable<object> objects)
        {
            _context = context; _resource = textViewResourceId; DeviceItems = objects?.ToList() ?? new List<object>();
        }

        public override int Count => DeviceItems.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // In this stub a view that is not a TextView throws InvalidOperationException.
            // Android's ArrayAdapter throws IllegalStateException with the same message.
            var view = convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false);
            (view as TextView ?? throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView")).Text = DeviceItems[position]?.ToString();
            return view;
        }

        // ArrayAdapter's filter: items whose text, or one of its words, begins with the typed text (case ignored).
        internal IList<object> DeviceFilter(string prefix)
        {
            prefix = (prefix ?? "").ToLowerInvariant();
            return DeviceItems.Where(i =>
            {
                var text = (i?.ToString() ?? "").ToLowerInvariant();
                return text.StartsWith(prefix) || text.Split(' ').Any(w => w.StartsWith(prefix));
            }).ToList();
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects?.Cast<object>()) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects?.Cast<object>()) { }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action DeviceChanged;
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public void NotifyDataSetChanged() => DeviceChanged?.Invoke();
    }

    public abstract class AdapterView : ViewGroup
    {
        IOnItemClickListener _onItemClick;
        EventHandler<ItemClickEventArgs> _itemClick;
        bool _dirty, _posted;
        internal int DeviceFirst;
        internal readonly List<string> DeviceLabels = new List<string>();
        internal const int DeviceRowsShown = 10;

        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IOnItemClickListener OnItemClickListener { get => _onItemClick; set { _onItemClick = value; _itemClick = null; } }
        public event EventHandler<ItemClickEventArgs> ItemClick { add { _onItemClick = null; _itemClick += value; } remove => _itemClick -= value; }

        public bool PerformItemClick(View view, int position, long id)
        {
            if (_onItemClick != null) _onItemClick.OnItemClick(this, view, position, id);
            else if (_itemClick != null) _itemClick(this, new ItemClickEventArgs(this, view, position, id));
            else return false;
            return true;
        }

        // A layout pass follows adapter changes on the UI thread, as Android's does.
        internal void DeviceInvalidate()
        {
            _dirty = true;
            if (_posted) return;
            _posted = true;
            Phone.UiThread.Post(() => { _posted = false; DeviceLayout(); });
        }

        internal override void DeviceLayout()
        {
            if (_dirty)
            {
                _dirty = false;
                DeviceLabels.Clear();
                DeviceSetRows(DeviceRows().ToList());
                DeviceLaidOut();
            }
            base.DeviceLayout();
        }

        internal abstract IEnumerable<View> DeviceRows();
        internal abstract int DeviceRowCount { get; }
        internal virtual void DeviceLaidOut() { }

        internal void DeviceScroll(int position)
        {
            if (position < 0 || position >= Math.Max(1, DeviceRowCount)) throw new InvalidOperationException($"no row {position} (there are {DeviceRowCount})");
            DeviceFirst = position;
            _dirty = true;
            DeviceLayout();
            DeviceScrolled();
        }

        internal virtual void DeviceScrolled() { }

        internal View DeviceRow(string label)
        {
            DeviceLayout();
            var i = DeviceLabels.IndexOf(label);
            return i >= 0 ? Kids[i] : throw new InvalidOperationException($"row {label} is not on screen (scroll to it)");
        }

        public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        public AbsListView(Context context) : base(context) { }
        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public AbsListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int FirstVisiblePosition => DeviceFirst;

        public event EventHandler<ScrollEventArgs> Scroll;

        internal override void DeviceScrolled() => Scroll?.Invoke(this, new ScrollEventArgs(this, DeviceFirst, ChildCount, DeviceRowCount));

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
            }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }
    }

    public class ListView : AbsListView
    {
        IListAdapter _adapter;

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; } = 1;

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old) old.DeviceChanged -= DeviceInvalidate;
                _adapter = value;
                if (value is BaseAdapter b) b.DeviceChanged += DeviceInvalidate;
                DeviceFirst = 0;
                DeviceInvalidate();
            }
        }

        internal override int DeviceRowCount => _adapter?.Count ?? 0;

        internal override IEnumerable<View> DeviceRows()
        {
            DeviceFirst = Math.Max(0, Math.Min(DeviceFirst, DeviceRowCount - 1));
            for (var i = DeviceFirst; _adapter != null && i < Math.Min(DeviceFirst + DeviceRowsShown, _adapter.Count); i++)
            {
                DeviceLabels.Add(i.ToString());
                // In this stub each row is built afresh with a null convertView. Android passes
                // recycled rows, so adapter code that reuses convertView never runs here.
                yield return _adapter.GetView(i, null, this);
            }
        }

        // A tap on row N: the row's own click listener if it has one, else the list's item click.
        internal void DeviceClickRow(int position)
        {
            var row = DeviceRow(position.ToString());
            if (!row.CallOnClick()) PerformItemClick(row, position, _adapter.GetItemId(position));
        }
    }

    /// <summary>
    /// The inherited Adapter setter still accepts a plain list adapter in this stub. Android's
    /// ExpandableListView throws on that and takes its adapter only through SetAdapter.
    /// </summary>
    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _adapter;
        readonly HashSet<int> _expanded = new HashSet<int>();
        readonly List<(int group, int child)> _flat = new List<(int, int)>();
        IOnGroupClickListener _onGroupClick; EventHandler<GroupClickEventArgs> _groupClick;
        IOnChildClickListener _onChildClick; EventHandler<ChildClickEventArgs> _childClick;

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ExpandableListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IExpandableListAdapter ExpandableListAdapter => _adapter;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (_adapter is BaseExpandableListAdapter old) old.DeviceChanged -= DeviceInvalidate;
            _adapter = adapter;
            if (adapter is BaseExpandableListAdapter b) b.DeviceChanged += DeviceInvalidate;
            _expanded.Clear();
            DeviceFirst = 0;
            DeviceInvalidate();
        }

        public bool ExpandGroup(int groupPosition) { var r = _expanded.Add(groupPosition); DeviceInvalidate(); return r; }
        public bool CollapseGroup(int groupPosition) { var r = _expanded.Remove(groupPosition); DeviceInvalidate(); return r; }
        public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);
        /// <summary>
        /// This stub ignores both bounds. Android places the group indicator between them.
        /// </summary>
        public void SetIndicatorBounds(int left, int right) { }

        public void SetOnGroupClickListener(IOnGroupClickListener l) { _onGroupClick = l; _groupClick = null; }
        public event EventHandler<GroupClickEventArgs> GroupClick { add { _onGroupClick = null; _groupClick += value; } remove => _groupClick -= value; }
        public void SetOnChildClickListener(IOnChildClickListener l) { _onChildClick = l; _childClick = null; }
        public event EventHandler<ChildClickEventArgs> ChildClick { add { _onChildClick = null; _childClick += value; } remove => _childClick -= value; }

        internal override int DeviceRowCount
        {
            get
            {
                _flat.Clear();
                for (var g = 0; _adapter != null && g < _adapter.GroupCount; g++)
                {
                    _flat.Add((g, -1));
                    if (_expanded.Contains(g)) for (var c = 0; c < _adapter.GetChildrenCount(g); c++) _flat.Add((g, c));
                }
                return _flat.Count;
            }
        }

        internal override IEnumerable<View> DeviceRows()
        {
            DeviceFirst = Math.Max(0, Math.Min(DeviceFirst, DeviceRowCount - 1));
            foreach (var (g, c) in _flat.Skip(DeviceFirst).Take(DeviceRowsShown).ToList())
            {
                DeviceLabels.Add(c < 0 ? g.ToString() : $"{g}.{c}");
                // As in ListView, convertView is always null here. Android hands back recycled
                // group and child rows.
                yield return c < 0 ? _adapter.GetGroupView(g, _expanded.Contains(g), null, this)
                    : _adapter.GetChildView(g, c, c == _adapter.GetChildrenCount(g) - 1, null, this);
            }
        }

        internal void DeviceClickGroup(int g)
        {
            var row = DeviceRow(g.ToString());
            if (row.CallOnClick()) return;
            var id = _adapter.GetGroupId(g);
            var handled = false;
            if (_onGroupClick != null) handled = _onGroupClick.OnGroupClick(this, row, g, id);
            else if (_groupClick != null) { var e = new GroupClickEventArgs(true, this, row, g, id); _groupClick(this, e); handled = e.Handled; }
            if (!handled) { if (IsGroupExpanded(g)) CollapseGroup(g); else ExpandGroup(g); }
        }

        internal void DeviceClickChild(int g, int c)
        {
            var row = DeviceRow($"{g}.{c}");
            if (row.CallOnClick()) return;
            var id = _adapter.GetChildId(g, c);
            if (_onChildClick != null) _onChildClick.OnChildClick(this, row, g, c, id);
            else _childClick?.Invoke(this, new ChildClickEventArgs(true, this, row, g, c, id));
        }

        public interface IOnGroupClickListener { bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id); }
        public interface IOnChildClickListener { bool OnChildClick(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id); }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public long Id { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }
    }
}
