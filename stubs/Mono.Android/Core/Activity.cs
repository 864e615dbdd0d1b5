// Stand-in for Android.App.Activity (Mono.Android): lifecycle driven by Phone.Device, content view, options menu, results.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : ContextWrapper
    {
        internal Activity DeviceCaller;
        internal int DeviceRequestCode = -1;
        internal Result DeviceResultCode = Result.Canceled;
        internal Intent DeviceResultData;
        internal bool DeviceCreated, DeviceStarted, DeviceResumed, DeviceWasStopped;
        internal readonly List<(int requestCode, Result resultCode, Intent data)> DevicePendingResults = new List<(int, Result, Intent)>();
        bool _menuPosted;
        Window _window;
        string _title;

        public View DeviceContentView;
        public IMenu DeviceOptionsMenu;
        public Android.Support.V7.Widget.Toolbar DeviceToolbar;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }

        public string Title
        {
            get => _title ?? ActivityAttribute.Of(GetType())?.Label ?? Phone.Device.App?.GetName().Name;
            set => _title = value;
        }

        public Window Window => _window ??= new Window(this);
        public IWindowManager WindowManager => Window.WindowManager;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => DeviceContentView?.FindFocus();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>
        /// OnCreate always receives null here, unlike Android, which passes the saved state Bundle
        /// when an activity is recreated.
        /// </summary>
        internal void DeviceCreate() => OnCreate(null);
        internal void DeviceStart() => OnStart();
        internal void DeviceRestart() => OnRestart();
        internal void DeviceResume() => OnResume();
        internal void DevicePause() => OnPause();
        internal void DeviceStop() => OnStop();
        internal void DeviceDestroy() => OnDestroy();
        internal void DeviceNewIntent(Intent intent) => OnNewIntent(intent);
        internal void DeviceResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public void InvalidateOptionsMenu()
        {
            if (_menuPosted) return;
            _menuPosted = true;
            Phone.UiThread.Post(() =>
            {
                _menuPosted = false;
                if (DeviceCreated && !IsDestroyed) DeviceBuildMenu();
            });
        }

        internal void DeviceBuildMenu()
        {
            var menu = new Phone.MenuImpl(this);
            DeviceOptionsMenu = menu;
            if (OnCreateOptionsMenu(menu)) OnPrepareOptionsMenu(menu);
        }

        public virtual void SetContentView(int layoutResId) => SetContentView(LayoutInflater.From(this).Inflate(layoutResId, null));

        public virtual void SetContentView(View view) => DeviceContentView = view;

        public T FindViewById<T>(int id) where T : View => DeviceContentView?.FindViewById<T>(id);

        public View FindViewById(int id) => DeviceContentView?.FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Phone.UiThread.IsCurrent) action();
            else Phone.UiThread.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Device.StartActivity(this, intent, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            DeviceResultCode = resultCode;
            DeviceResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Phone.Device.Settle();
        }

        public void FinishAffinity() => Phone.Device.FinishAffinity(this);

        /// <summary>
        /// Does nothing in this stub, unlike Android, which applies the given enter and exit
        /// animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
    }
}
