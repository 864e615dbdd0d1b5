// Stand-in for Android.Support.V7.App.AppCompatActivity and ActionBar (Support library): the toolbar as action bar.
using Android.Support.V7.Widget;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        ActionBar _actionBar;

        public ActionBar SupportActionBar => _actionBar;

        public void SetSupportActionBar(Toolbar toolbar)
        {
            DeviceToolbar = toolbar;
            _actionBar = toolbar == null ? null : new ActionBar(this, toolbar);
            if (toolbar != null && string.IsNullOrEmpty(toolbar.Title)) toolbar.Title = Title;
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Android.App.Activity _activity;
        readonly Toolbar _toolbar;

        internal ActionBar(Android.App.Activity activity, Toolbar toolbar) { _activity = activity; _toolbar = toolbar; }

        public string Title
        {
            get => _toolbar.Title;
            set { _toolbar.Title = value; _activity.Title = value; }
        }

        internal int HomeAsUpIndicator { get; private set; }
        internal bool DisplayHomeAsUpEnabled { get; private set; }

        /// <summary>
        /// These two methods only record their values; nothing in this stub draws the up button,
        /// which the support library shows.
        /// </summary>
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
    }
}
