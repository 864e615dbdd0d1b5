// Stand-in for the phone's display: the `screen` command prints the top activity, its menu, the views that show and the dialog on top.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Phone
{
    public static class Screen
    {
        public static void Print(Activity top)
        {
            var lines = new List<string>();
            var title = top.DeviceToolbar?.Title ?? top.Title;
            lines.Add($"screen: {top.GetType().Name}" + (string.IsNullOrEmpty(title) ? "" : " " + Quote(title)));
            if (top.DeviceOptionsMenu is MenuImpl menu) Items(menu, "  menu ", lines);
            foreach (var root in ViewCommands.Roots(top, false))
            {
                root.DeviceLayout();
                Tree(root, 1, lines);
            }
            if (Dialogs.Current is Dialog d)
            {
                lines.Add($"dialog on top: {d.DeviceKind}" + (string.IsNullOrEmpty(d.DeviceTitle) ? "" : " " + Quote(d.DeviceTitle)));
                if (d is AlertDialog a)
                {
                    if (!string.IsNullOrEmpty(a.DeviceMessage)) lines.Add("  message " + Quote(a.DeviceMessage));
                    for (var i = 0; a.DeviceItems != null && i < a.DeviceItems.Length; i++) lines.Add($"  [{i}] {Quote(a.DeviceItems[i])}");
                    if (a is DatePickerDialog p) lines.Add($"  date {p.DatePicker.Year:0000}-{p.DatePicker.Month + 1:00}-{p.DatePicker.DayOfMonth:00}");
                    foreach (var b in a.DeviceButtons) lines.Add($"  button {ViewCommands.ButtonName(b.Key)} {Quote(b.Value.text)}");
                }
                if (d.DeviceContent != null) { d.DeviceContent.DeviceLayout(); Tree(d.DeviceContent, 1, lines); }
            }
            foreach (var line in lines) Device.Print(line);
        }

        static void Items(MenuImpl menu, string prefix, List<string> lines)
        {
            foreach (var i in menu.Items.Where(i => i.IsVisible))
                lines.Add(prefix + (ResourceTable.Name(i.ItemId) ?? "#" + i.ItemId) + " " + Quote(i.Title) + (i.IsEnabled ? "" : " (off)"));
        }

        static void Tree(View v, int depth, List<string> lines)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var pad = new string(' ', depth * 2);
            if (!Plain(v)) { lines.Add(pad + Describe(v)); depth++; pad += "  "; }
            var kids = v.DeviceChildren.ToList();
            if (v is DrawerLayout drawer && !drawer.DeviceOpen) kids = kids.Take(1).ToList();
            for (var i = 0; i < kids.Count; i++)
            {
                var label = v is AdapterView list && i < list.DeviceLabels.Count ? list.DeviceLabels[i]
                    : v is RecyclerView r && i < r.DeviceHolders.Count ? r.DeviceHolders[i].AdapterPosition.ToString() : null;
                if (label == null) { Tree(kids[i], depth, lines); continue; }
                lines.Add($"{pad}[{label}]");
                Tree(kids[i], depth + 1, lines);
            }
            if (v is NavigationView nav) Items((MenuImpl)nav.Menu, pad + "item ", lines);
            if (v is AutoCompleteTextView auto)
            {
                var s = auto.DeviceSuggestions;
                for (var i = 0; i < s.Count && i < AdapterView.DeviceRowsShown; i++) lines.Add($"{pad}[{i}] {Quote(s[i]?.ToString())}");
            }
        }

        static readonly System.Type[] _plain = { typeof(View), typeof(LinearLayout), typeof(FrameLayout), typeof(RelativeLayout),
            typeof(ScrollView), typeof(NestedScrollView), typeof(CardView), typeof(AbsoluteLayout) };

        // Layout containers and dividers without an id print nothing themselves; their children show one level up.
        static bool Plain(View v) => v.Id == 0 && !v.DeviceHasClick && _plain.Contains(v.GetType());

        static string Describe(View v)
        {
            var parts = new List<string>();
            if (v.Id != 0) parts.Add(ResourceTable.Name(v.Id) ?? "#" + v.Id);
            parts.Add(v.GetType().Name);
            switch (v)
            {
                case TextView t when t.Text.Length > 0: parts.Add(Quote(t.Text)); break;
                case TextView t when !string.IsNullOrEmpty(t.Hint): parts.Add("hint " + Quote(t.Hint)); break;
                case SearchView s: parts.Add(s.Query.Length > 0 ? Quote(s.Query) : "hint " + Quote(s.QueryHint ?? "")); break;
                case Toolbar bar when !string.IsNullOrEmpty(bar.Title): parts.Add(Quote(bar.Title)); break;
                case NumberPicker n: parts.Add($"{Quote(n.DeviceShown)} (value {n.Value} of {n.MinValue}..{n.MaxValue})"); break;
                case WebView w when w.Url != null: parts.Add(w.Url); break;
                case ImageView i when i.DeviceImage != 0: parts.Add("@drawable/" + (ResourceTable.Name(i.DeviceImage) ?? "#" + i.DeviceImage)); break;
            }
            if (v is CompoundButton c) parts.Add(c.Checked ? "[x]" : "[ ]");
            if (!v.Enabled) parts.Add("(off)");
            if (v.Selected && v is Button) parts.Add("(selected)");
            if (v.IsFocused) parts.Add("(focus)");
            if (v is SwipeRefreshLayout sr && sr.Refreshing) parts.Add("(refreshing)");
            if (v is DrawerLayout d && d.DeviceOpen) parts.Add("(open)");
            return string.Join(" ", parts);
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
    }
}
