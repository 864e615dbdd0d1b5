// Stand-in for Android.App's dialogs and fragments, Android.Content.IDialogInterface (Mono.Android) and the Support library's
// BottomSheetDialog: a dialog shows on top of its activity, one at a time, and says so ("dialog: <title or kind>").
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        FrameLayout _frame;
        View _pending;
        bool _created;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        internal bool DeviceHidden { get; private set; }
        internal string DeviceTitle { get; set; }
        internal bool DeviceCancelable { get; private set; } = true;
        internal View DeviceContent => _frame;
        internal virtual string DeviceKind => GetType().Name;

        public void SetTitle(string title) => DeviceTitle = title;
        public void SetCancelable(bool flag) => DeviceCancelable = flag;
        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        public void SetContentView(View view)
        {
            if (_created) Attach(view);
            else _pending = view;
        }

        void Attach(View view)
        {
            _frame ??= new FrameLayout(Context);
            _frame.RemoveAllViews();
            if (view != null) _frame.AddView(view);
        }

        /// <summary>
        /// Before the first Show this gives null, because the frame that holds the content view is
        /// built only then. Android's Dialog installs the content as soon as SetContentView is
        /// called, so its views can be found before the dialog shows.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => _frame?.FindViewById<T>(id);

        public void Show()
        {
            DeviceHidden = false;
            if (IsShowing) return;
            if (!_created) { _created = true; Attach(_pending); _pending = null; }
            IsShowing = true;
            Phone.Dialogs.Shown(this);
            Phone.Device.Print("dialog: " + (string.IsNullOrEmpty(DeviceTitle) ? DeviceKind : DeviceTitle));
        }

        public void Hide() => DeviceHidden = true;

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Phone.Dialogs.Dismissed(this);
        }

        /// <summary>
        /// This stub only dismisses here. Android's Cancel first sends the dialog's cancel message
        /// to its cancel listener and then dismisses.
        /// </summary>
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        internal string DeviceMessage;
        internal string[] DeviceItems;
        internal EventHandler<DialogClickEventArgs> DeviceItemsHandler;
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> DeviceButtons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));

        protected AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) => DeviceMessage = message;

        // A button (-1 positive, -2 negative, -3 neutral) or an item (its index): the listener runs, then the dialog goes.
        internal void DeviceClick(int which)
        {
            var handler = which >= 0 ? DeviceItemsHandler : DeviceButtons[which].handler;
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title, _message;
            View _view;
            string[] _items;
            EventHandler<DialogClickEventArgs> _itemsHandler;
            bool _cancelable = true;
            readonly Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> _buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { _context = context; }

            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetView(View view) { _view = view; return this; }
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _items = items; _itemsHandler = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons[-1] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons[-2] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons[-3] = (text, handler); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context) { DeviceMessage = _message, DeviceItems = _items, DeviceItemsHandler = _itemsHandler };
                dialog.SetTitle(_title);
                dialog.SetCancelable(_cancelable);
                foreach (var b in _buttons) dialog.DeviceButtons[b.Key] = b.Value;
                if (_view != null) dialog.SetContentView(_view);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; }

        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false);

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetCancelable(false); // as Android's static show: Back does not take it away
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            // In this stub the button labels are fixed text. Android takes them from the system's
            // localized string resources.
            DeviceButtons[-1] = ("ОК", (s, e) => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            DeviceButtons[-2] = ("Отмена", null);
        }

        public DatePicker DatePicker { get; }

        public interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
    }
}

namespace Android.Support.Design.Widget
{
    public class BottomSheetDialog : Android.App.Dialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
    }
}

namespace Phone
{
    public static class Dialogs
    {
        static readonly List<Android.App.Dialog> _shown = new List<Android.App.Dialog>();

        internal static void Shown(Android.App.Dialog d) { lock (_shown) { _shown.Remove(d); _shown.Add(d); } }
        internal static void Dismissed(Android.App.Dialog d) { lock (_shown) _shown.Remove(d); }

        static bool Alive(Android.App.Dialog d) => !(d.Context is Android.App.Activity a) || !(a.IsFinishing || a.IsDestroyed);

        // The dialog that shows: the last one shown over the top activity and not dismissed or hidden.
        public static Android.App.Dialog Current
        {
            get
            {
                var top = Device.Top;
                lock (_shown) return _shown.LastOrDefault(d => !d.DeviceHidden && Alive(d) && (!(d.Context is Android.App.Activity a) || a == top));
            }
        }

        public static bool ProgressShowing { get { lock (_shown) return _shown.Any(d => d is Android.App.ProgressDialog && !d.DeviceHidden && Alive(d)); } }

        // The Back key while a dialog shows: a cancelable dialog goes, the activity hears nothing.
        public static bool Back()
        {
            var d = Current;
            if (d == null) return false;
            if (d.DeviceCancelable) d.Cancel();
            return true;
        }
    }
}
