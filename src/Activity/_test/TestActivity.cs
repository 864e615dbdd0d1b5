/*
 * Debug screen whose button calls the services endpoint and prints whether services came back
 * null. It also logs connectivity changes. Each line is written to an on-screen console with a
 * time stamp, and the view scrolls to the end.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Shared.Models.Common;
using DalleVia.WebService;
using Xamarin.Essentials;

namespace RalmeFen.Activity._test
{
    /// <summary>
    /// Locked to portrait.
    /// </summary>
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TestActivity : Supers.ReturnActivity
    {
        private TextView _console;
        private Android.Support.V4.Widget.NestedScrollView _scrollView;

        protected override int ResourceId => Resource.Layout.test_activity;
        protected override string TitleBar => "Тест";

        /// <summary>
        /// Shows the loading dialog on every LoadData, including reloads after Internet returns.
        /// </summary>
        protected override bool IsShowLoader => true;

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            _console = FindViewById<TextView>(Resource.Id.console);
            _scrollView = FindViewById<Android.Support.V4.Widget.NestedScrollView>(Resource.Id.scrollView);

            var button = FindViewById<Button>(Resource.Id.button);

            // A second subscription alongside BaseActivity's own, so each change both reloads data
            // and writes a console line.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            button.Click += delegate
            {
                MakeRequest();
            };
        }

        /// <summary>
        /// Any access other than Internet is reported as a loss.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            var access = e.NetworkAccess;
            var profiles = e.ConnectionProfiles;

            if (access == NetworkAccess.Internet)
            {
                Write($"Интернет появился");
            }
            else
            {
                Write($"Интернет исчез");
            }
        }

        protected override void OnDestroy()
        {
            // Unsubscribed before the base OnDestroy removes the base handler.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Each message goes on a new line prefixed with HH:mm:ss, and the scroll view then moves
        /// to the bottom.
        /// </summary>
        private void Write(string message)
        {
            _console.Text += "\n";
            _console.Text += $"{DateTime.Now:HH:mm:ss} > {message}";
            _scrollView.FullScroll((int)global::Android.Views.FocusSearchDirection.Down);
        }

        /// <summary>
        /// The request runs in the click handler. Any exception is shown as a short toast and
        /// written to the console.
        /// </summary>
        private void MakeRequest()
        {
            var lay = FindViewById<Android.Widget.LinearLayout>(Resource.Id.ll2);

            try
            {
                var result = WSRequestServices.GetServices();

                var services = result.services;

                if (services == null)
                {
                    Write("Ответ is null");
                }
                else
                {
                    Write("Ответ is NOT null");
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
                Write(e.Message);
                return;
            }
        }

        /// <summary>
        /// Adds no background work, so the dialog only shows and closes.
        /// </summary>
        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();
        }

        /// <summary>
        /// Nothing is applied after loading.
        /// </summary>
        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
        }
    }
}
