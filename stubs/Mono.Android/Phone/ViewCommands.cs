// Stand-in for the phone's touch screen and keys: typed commands that tap, type, check, pick and scroll as a user does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Phone
{
    public static class ViewCommands
    {
        public static bool Execute(Activity top, string verb, string[] args)
        {
            switch (verb)
            {
                case "tap": Tap(Find(top, args)); break;
                case "longtap": Enabled(Find(top, args)).PerformLongClick(); break;
                case "type": Type(Find(top, args), string.Join(" ", args.Skip(1))); break;
                case "key": Key(Find(top, args), args.ElementAtOrDefault(1)); break;
                case "check":
                    var check = Find(top, args) as CompoundButton ?? throw new InvalidOperationException(args[0] + " is not a switch, radio button or check box");
                    Enabled(check).PerformClick();
                    break;
                case "item":
                    var n = Number(args, 1);
                    switch (Enabled(Find(top, args)))
                    {
                        case ExpandableListView e: e.DeviceClickGroup(n); break;
                        case AutoCompleteTextView a: a.DeviceComplete(n); break;
                        case ListView l: l.DeviceClickRow(n); break;
                        case RecyclerView r: r.DeviceHolder(n).ItemView.PerformClick(); break;
                        default: throw new InvalidOperationException(args[0] + " is not a list");
                    }
                    break;
                case "child":
                    (Find(top, args) as ExpandableListView ?? throw new InvalidOperationException(args[0] + " is not an expandable list"))
                        .DeviceClickChild(Number(args, 1), Number(args, 2));
                    break;
                case "scroll":
                    switch (Find(top, args))
                    {
                        case AdapterView l: l.DeviceScroll(Number(args, 1)); break;
                        case RecyclerView r: r.DeviceScroll(Number(args, 1)); break;
                        default: throw new InvalidOperationException(args[0] + " is not a list");
                    }
                    break;
                case "refresh":
                    (Find(top, args) as SwipeRefreshLayout ?? throw new InvalidOperationException(args[0] + " cannot be pulled to refresh")).DeviceRefresh();
                    break;
                case "value":
                    (Find(top, args) as NumberPicker ?? throw new InvalidOperationException(args[0] + " is not a number picker")).DeviceSetValue(Number(args, 1));
                    break;
                case "pick":
                    var list = Dialogs.Current as AlertDialog;
                    var item = Number(args, 0);
                    if (list?.DeviceItems == null || item < 0 || item >= list.DeviceItems.Length) throw new InvalidOperationException("nothing to pick");
                    list.DeviceClick(item);
                    break;
                case "button":
                    var which = Array.IndexOf(new[] { "positive", "negative", "neutral" }, args.ElementAtOrDefault(0)) is var w && w >= 0 ? -1 - w
                        : throw new InvalidOperationException("button positive, negative or neutral");
                    if (!(Dialogs.Current is AlertDialog alert) || !alert.DeviceButtons.ContainsKey(which))
                        throw new InvalidOperationException($"no {args[0]} button");
                    alert.DeviceClick(which);
                    break;
                case "date":
                    var picker = Dialogs.Current as DatePickerDialog ?? throw new InvalidOperationException("no date picker shows");
                    if (!DateTime.TryParseExact(args.ElementAtOrDefault(0), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        throw new InvalidOperationException("date YYYY-MM-DD");
                    picker.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
                    picker.DeviceClick(-1);
                    break;
                case "menu": Menu(top, args.ElementAtOrDefault(0)); break;
                case "home":
                    if (!(top is AppCompatActivity app && app.SupportActionBar?.DisplayHomeAsUpEnabled == true)) throw new InvalidOperationException("no home button");
                    // Home reaches the activity as a freshly made item with Android's home id,
                    // passed straight to OnOptionsItemSelected. This happens only while the action
                    // bar shows its up button.
                    top.OnOptionsItemSelected(new MenuItemImpl(Android.Resource.Id.Home, "home"));
                    break;
                default: return false;
            }
            return true;
        }

        internal static string ButtonName(int which) => which == -1 ? "positive" : which == -2 ? "negative" : "neutral";

        // Where views are looked for: the dialog that shows, the activity's content (with its drawer), the toolbar.
        internal static IEnumerable<View> Roots(Activity top, bool withDialog = true)
        {
            if (withDialog && Dialogs.Current?.DeviceContent is View d) yield return d;
            if (top.DeviceContentView != null) yield return top.DeviceContentView;
            if (top.DeviceToolbar != null && top.DeviceToolbar.DeviceRoot != top.DeviceContentView) yield return top.DeviceToolbar;
        }

        static View Find(Activity top, string[] args)
        {
            var name = args.ElementAtOrDefault(0) ?? throw new InvalidOperationException("which view?");
            var id = ResourceTable.Id("id", name);
            if (id == 0) throw new InvalidOperationException("no such id: " + name);
            View hidden = null;
            foreach (var root in Roots(top))
            {
                root.DeviceLayout();
                var found = Search(root, id, true, ref hidden);
                if (found != null) return found;
            }
            throw new InvalidOperationException(hidden != null ? name + " is not shown" : "no " + name + " on the screen");
        }

        static View Search(View v, int id, bool shown, ref View hidden)
        {
            shown &= v.Visibility == ViewStates.Visible;
            if (v.Id == id) { if (shown) return v; hidden ??= v; }
            foreach (var kid in v.DeviceChildren.ToList())
            {
                var found = Search(kid, id, shown, ref hidden);
                if (found != null) return found;
            }
            return null;
        }

        static IEnumerable<View> All(View v) => new[] { v }.Concat(v.DeviceChildren.ToList().SelectMany(All));

        static View Enabled(View v) => v.Enabled ? v : throw new InvalidOperationException(ResourceTable.Name(v.Id) + " is disabled");

        static int Number(string[] args, int i) =>
            int.TryParse(args.ElementAtOrDefault(i), out var n) ? n : throw new InvalidOperationException("a number is needed");

        // A tap: the touch listener hears down and up; unless it takes them, the view takes focus (fields) and is clicked.
        static void Tap(View v)
        {
            Enabled(v);
            // The motion events carry only an action and no position. The click comes from
            // PerformClick, not from the view's own touch handling as on a device.
            if (v.DeviceTouch(new MotionEvent(MotionEventActions.Down)) | v.DeviceTouch(new MotionEvent(MotionEventActions.Up))) return;
            if (v.FocusableInTouchMode && !v.IsFocused) v.RequestFocus();
            v.PerformClick();
        }

        static void Type(View v, string text)
        {
            Enabled(v);
            if (v is SearchView search) { search.RequestFocus(); search.SetQuery(text, false); return; }
            var field = v as EditText ?? throw new InvalidOperationException(ResourceTable.Name(v.Id) + " is not a text field");
            field.RequestFocus();
            // The whole text is replaced at once, with no key events. On a device, a user's typing
            // adds characters one by one to what the field holds.
            field.Text = text;
        }

        static void Key(View v, string key)
        {
            if (key != "enter") throw new InvalidOperationException("key ID enter");
            Enabled(v);
            if (v is SearchView search) { search.DeviceSubmit(); return; }
            v.RequestFocus();
            v.DeviceKey(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
            v.DeviceKey(new KeyEvent(KeyEventActions.Up, Keycode.Enter));
        }

        static void Menu(Activity top, string name)
        {
            var id = name == null ? 0 : ResourceTable.Id("id", name);
            if (id == 0) throw new InvalidOperationException("no such id: " + name);
            var option = (top.DeviceOptionsMenu as MenuImpl)?.Items.Find(i => i.ItemId == id && i.IsVisible);
            if (option != null)
            {
                if (!option.IsEnabled) throw new InvalidOperationException(name + " is disabled");
                top.OnOptionsItemSelected(option);
                return;
            }
            foreach (var nav in Roots(top).SelectMany(All).OfType<NavigationView>())
                if (nav.Menu.FindItem(id) is MenuItemImpl item && item.IsVisible)
                {
                    if (!item.IsEnabled) throw new InvalidOperationException(name + " is disabled");
                    nav.DeviceSelect(item);
                    return;
                }
            throw new InvalidOperationException("no menu item " + name);
        }
    }
}
