/*
 * Base screen that inflates a layout, sets up the toolbar and a fixed status bar colour, then runs
 * subclass hooks in a set order: synchronous setup, then background loading, then applying results
 * on the UI thread. LoadData runs again whenever connectivity reports Internet access. It also
 * offers a loading dialog, and helpers that turn server marker strings or Error objects into
 * toasts and store good responses in a cache.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Shared.Helpers;
using Shared.Models;
using Shared.Models.Common;
using DalleVia.Models.Database;
using Xamarin.Essentials;
using CommonDb = DalleVia.Models.Database.CommonDb;

namespace RalmeFen.Activity.Supers
{
    public abstract class BaseActivity : PermissionActivity
    {
        /// <summary>
        /// Layout passed to SetContentView before any view lookup.
        /// </summary>
        protected abstract int ResourceId { get; }
        protected abstract string TitleBar { get; }
        /// <summary>
        /// When null, the toolbar title, home indicator and up button are not set.
        /// </summary>
        protected abstract int? ResourceBar { get; }

        /// <summary>
        /// When true, LoadData shows a progress dialog and hides it 500 ms after results are
        /// applied.
        /// </summary>
        protected virtual bool IsShowLoader => false;

        /// <summary>
        /// Holds the last toast from ShowError so CheckStrAndCache can cancel it before showing a
        /// new message.
        /// </summary>
        protected Toast Toast;

        protected BottomNavigationView BottomBar;

        protected Android.Support.V7.Widget.Toolbar Toolbar;

        protected DrawerLayout MDrawerLayout;
        protected NavigationView MLeftDrawer;
        protected ILocalDb LocalDb = CommonDb.GetDb();
        private ProgressDialog _progressDialog;

        protected virtual void ShowElements() {}

        protected virtual void HideElements() {}

        /// <summary>
        /// Sealed so the order is fixed: the base call runs the permission request, the layout must
        /// exist before the toolbar and views are found, sync elements are set before the async
        /// load reads them, and the connectivity handler is added last.
        /// </summary>
        protected sealed override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(ResourceId);

            MainWorkBase();
            LoadSyncElements();
            LoadData();

            // Removed in OnDestroy so a destroyed activity no longer reloads data.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        protected override void OnDestroy()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Any access level other than Internet counts as a loss, including local or constrained
        /// access.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            var access = e.NetworkAccess;

            if (access == NetworkAccess.Internet)
            {
                OnInternetAppeared();
            }
            else
            {
                OnInternetDisappeared();
            }
        }

        protected virtual void OnInternetAppeared()
        {
            // Each time Internet access returns, a full reload runs again, loader included.
            LoadData();
        }

        protected virtual void OnInternetDisappeared()
        {

        }

        private void MainWorkBase()
        {
            Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(Toolbar);

            if (SupportActionBar != null)
            {
                if (ResourceBar != null)
                {
                    SupportActionBar.Title = TitleBar;
                    SupportActionBar.SetHomeAsUpIndicator((int) ResourceBar);
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                }
            }

            // The status bar colour is set here for every screen; subclasses may recolour it
            // later.
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(Color.ParseColor("#1355A0"));
        }

        /// <summary>
        /// LoadAsyncElements runs on a new worker thread, then SetDatasAfterLoad runs on the UI
        /// thread. The loader is dismissed from a further thread after a 500 ms sleep. Each call
        /// starts its own threads, so two quick calls can run side by side.
        /// </summary>
        public void LoadData()
        {
            if (IsShowLoader)
            {
                ShowLoaderInMainThread();
            }

            var thread = new Thread(() =>
            {
                LoadAsyncElements();

                RunOnUiThread(() =>
                {
                    SetDatasAfterLoad();

                    if (IsShowLoader)
                    {
                        var t = new Thread(() =>
                        {
                            Thread.Sleep(500);
                            DissmissLoaderInMainThread();
                        });

                        t.Start();
                    }
                });
            });

            thread.Start();
        }

        public void ShowLoaderInMainThread()
        {
            // Any earlier dialog is dismissed first, so repeated calls leave a single dialog;
            // nothing is shown while the activity is finishing.
            RunOnUiThread(() =>
            {
                if (!IsFinishing)
                {
                    _progressDialog?.Dismiss();
                    _progressDialog = ProgressDialog.Show(this, "Пожалуйста, подождите...", "Загрузка данных", true);
                }
            });
        }

        public void DissmissLoaderInMainThread()
        {
            RunOnUiThread(() =>
            {
                // Errors from hiding or dismissing the dialog are swallowed.
                try
                {
                    _progressDialog?.Hide();
                    _progressDialog?.Dismiss();
                }
                catch (Exception)
                {

                }
            });
        }

        protected virtual void SetDatasAfterLoad(){}

        protected virtual void LoadAsyncElements() {}

        protected virtual void LoadSyncElements() {}

        /// <summary>
        /// Returns true for the marker strings "Incorrect" and "NotInternet", showing a toast and
        /// caching nothing. For example "NotInternet" gives the no-connection message and true,
        /// while "[{...}]" with nameCache "menu" is stored under "menu" and gives false. A null
        /// response matches no case and is treated as data.
        /// </summary>
        protected bool CheckStrAndCache(string responceStr, string nameCache = null)
        {
            Toast?.Cancel();

            var massage = "";

            switch (responceStr)
            {
                case "Incorrect":
                    massage = "Ошибка";
                    break;
                case "NotInternet":
                    massage = "В данный момент отсутствует подключение к интернету";
                    break;
            }

            if (!string.IsNullOrEmpty(massage))
            {
                RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(this, massage, ToastLength.Long).Show();
                });
                return true;
            }

            if (nameCache != null)
            {
                CacheHelper.AddOrUpdate(nameCache,responceStr);
            }

            return false;
        }

        protected void TryShowError(Error error)
        {
            // Null is checked inside the UI-thread action, so calling with null only queues an
            // action that does nothing.
            RunOnUiThread(() =>
            {
                if (error != null)
                {
                    ShowError(error);
                }
            });
        }

        protected void ShowError(Error error)
        {
            if (error?.ErrorDescription != null)
            {
                // Stored in the Toast field so the next CheckStrAndCache call can cancel it.
                Toast = Android.Widget.Toast.MakeText(this, error.ErrorDescription, ToastLength.Long);
                Toast.Show();
            }
        }

        protected void SetTitle(string title)
        {
            // Throws if the activity has no support action bar.
            SupportActionBar.Title = title;
        }
    }
}
