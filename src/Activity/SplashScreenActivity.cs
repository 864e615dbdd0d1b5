/*
 * Acts as the launcher screen and leaves no history entry. LoadSyncElements creates the
 * notification channel, writes a default cargo type to preferences, starts App Center, fades in
 * the logo and text, and sets up Firebase and the device id. LoadAsyncElements downloads cities,
 * regions, city geography and addresses, joins them into terminal records, and caches them, plus
 * debtors for a signed-in user, in the local database. Navigation waits only for the text fade:
 * OnAnimationEnd opens the orders or login screen depending on the stored user check.
 */
using Android.App;
using Android.OS;
using Android.Animation;
using System;
using System.Linq;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DalleVia;
using RalmeFen.Activity.Supers;
using Firebase.Iid;
using Firebase;
using DalleVia.Helpers;
using System.Threading.Tasks;
using RestSharp;
using WebService = DalleVia.WebService;
using Android.Content.PM;
using Android.Content;
using Shared.Models;
using System.Collections.Generic;
using Shared.Models.Common;
using DalleVia.Models.Database;
using Newtonsoft.Json;
using Shared.Models.Geography;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreenActivity : BaseActivity, Animator.IAnimatorListener
    {
        protected override int ResourceId { get => Resource.Layout.activity_splashscreen; }
        protected override string TitleBar => "";
        protected override int? ResourceBar { get; }

        /// <summary>
        /// Channel id registered by CreateNotificationChannel; being internal static, other code in
        /// the app can post to the same channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "dallevia_notification_channel";

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();

            CreateNotificationChannel();

            // Every launch overwrites the stored cargo type with a fixed default code and name,
            // and commits it synchronously.
            ISharedPreferences preferences = Application.Context.GetSharedPreferences("CargoType", FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutString("cargoType", "03");
            editor.PutString("cargoTypeName", "Без особых условий");
            editor.Commit();

            try
            {
                AppCenter.Start(ConnectionString.GetApiKeyAppCenter(),
                    typeof(Analytics), typeof(Crashes));
                var logo = FindViewById<ImageView>(Resource.Id.logo);
                var text = FindViewById<TextView>(Resource.Id.text);
                logo.Alpha = 0;
                text.Alpha = 0;
                logo.Animate().Alpha(1f).SetDuration(2000).Start();
                // Both fades last 2000 ms, but only the text animation has this activity as its
                // listener, so its end is what triggers navigation.
                text.Animate().Alpha(1f).SetDuration(2000).SetListener(this).Start();

                FirebaseOptions options = new FirebaseOptions.Builder()
                     .SetApplicationId("YOUR_FIREBASE_APPLICATION_ID")
                     .Build();
                FirebaseApp.InitializeApp(this, options, "com.ralronia.valmevex");
                // The device's Android ID is stored in the shared context.
                Shared.DalleViaContext.DeviceId = Android.Provider.Settings.Secure.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                Console.WriteLine("InstanceID token: " + FirebaseInstanceId.Instance.Token);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Runs the downloads on the thread pool. An absent stored user makes every request use the
        /// client variant.
        /// </summary>
        protected override async void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            var user = AuthorizeHelper.GetCurrentUser();
            await Task.Run(() =>
            {
                var forClient = user == null;
                var (cities, _)= WebService.WSRequestServices.GetCities(forClient);

                if (cities != null)
                {
                    LocalDb.SaveItem(new KladrModel()
                    {
                        CitiesJson = JsonConvert.SerializeObject(cities)
                    });
                }

                var (regions,_) = WebService.WSRequestServices.GetRegions(forClient);

                var (geographyList, _) = WebService.WSRequestServices.GetGeographyCity(forClient);
                Dictionary<int, City> dicCity = new Dictionary<int, City>();
                // Maps each geography id to the city whose code equals its Kladr city code. The
                // first entry for an id wins, and entries with no matching city are skipped.
                foreach (var cityGeography in geographyList ?? new List<CityGeography>())
                {
                    if (!dicCity.ContainsKey(cityGeography.Id))
                    {
                        var city = cities?.FirstOrDefault(w => w.Code == cityGeography.Kladr_city_code);
                        if (city != null)
                            dicCity.Add(cityGeography.Id, city);
                    }
                }
                var (addresses, _) = WebService.WSRequestServices.GetAddresses(forClient);
                
                // Terminals are built only when both addresses and regions arrived. A terminal's
                // city is null when its geography id is unmapped, and its region is matched on
                // both region code and country code.
                if (addresses != null && regions != null)
                {
                    var terminals = addresses.Select(c => new Terminal
                    {
                        Address = c.Value,
                        City = dicCity.ContainsKey(c.Geography_city_id) ? dicCity[c.Geography_city_id] : null,
                        GeographyId = c.Geography_city_id,
                        Id = c.Id
                    }).ToList();

                    terminals.ForEach(c => c.Region = regions?.FirstOrDefault(reg => reg.Code == c.City?.Region_code && reg.Country_code == c.City?.Country_code));
                   
                    LocalDb.SaveItem(new TerminalModel
                    {
                        TerminalJson = JsonConvert.SerializeObject(terminals)
                    });
                }

                // Debtors are fetched and cached, with the save time, only when a user is stored.
                if (user != null)
                {
                    var debitors = Shared.Helpers.DebitorsHelper.GetDebitors();
                    LocalDb.SaveItem(new DebitorsModel
                    {
                        ListAsJsonString = JsonConvert.SerializeObject(debitors),
                        SaveTime = DateTime.Now
                    });
                }
            });
        }

        /// <summary>
        /// A Success result from the stored user check opens current orders; any other result opens
        /// the login screen. Finish then closes the splash.
        /// </summary>
        public void OnAnimationEnd(Animator animation)
        {
            var result = AuthorizeHelper.CheckCurrentUser();
            StartActivity(result == DalleVia.Helpers.ServerAnswer.Success ? typeof(CurrentOrdersActivity) : typeof(LoginActivity));
            Finish();
        }

        public void OnAnimationCancel(Animator animation)
        {
            
        }

        public void OnAnimationRepeat(Animator animation)
        {
            
        }

        public void OnAnimationStart(Animator animation)
        {
            
        }

        /// <summary>
        /// Notification channels exist only from API 26 (Oreo), so on earlier versions this only
        /// logs the token and returns.
        /// </summary>
        private void CreateNotificationChannel()
        {
            Console.WriteLine($"TOKEN => " + FirebaseInstanceId.Instance.Token);

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            // Max importance is applied to the channel used for push messages.
            var channel = new NotificationChannel(CHANNEL_ID, "Уведомления для Example Cargo", NotificationImportance.Max)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
