/*
 * Shows one terminal's card: address, weekly schedule, phones, emails and a button to open it on a
 * map. The city id, address id and optional title come from intent extras. LoadAsyncElements
 * fetches the address and its schedule from the web service, and SetDatasAfterLoad fills the views
 * from _address and _schedules. The click handlers for phones, emails and the map read _address as
 * well, so they do nothing useful while it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Shared.Models.Geography;
using Shared.WSSettings;
using DalleVia.Helpers;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Helpers;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme",
        Label = "RalmeFen",
        Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class TerminalsCardActivity : ReturnActivity
    {
        /// <summary>
        /// Indexed by Day % 7, so Day values 0 and 7 pick the same first entry.
        /// </summary>
        private static readonly string[] DayNames = { "Вс", "Пн", "Вт", "Ср", "Чт", "Пт", "Сб" };

        private string _cityId;
        private string _addressId;
        private Address _address;
        private List<Schedule> _schedules;

        private TextView _addressText;
        private TextView _scheduleText;
        private TextView _phonesTitle;
        private TextView _phonesText;
        private TextView _emailsTitle;
        private TextView _emailsText;
        private Button _showOnMap;

        protected override int ResourceId => Resource.Layout.terminals_card;
        protected override string TitleBar => WSString.TerminalsTitle;
        protected override bool IsShowLoader => true;

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            SetColorToolBar();

            _cityId = Intent.GetStringExtra("cityId");
            _addressId = Intent.GetStringExtra("addressId");
            var cityName = Intent.GetStringExtra("cityName");
            if (!string.IsNullOrEmpty(cityName))
            {
                SetTitle(cityName);
            }

            FindViewById<TextView>(Resource.Id.terminals_card_address_title).Text = WSString.TerminalsAddress;
            _addressText = FindViewById<TextView>(Resource.Id.terminals_card_address);
            _scheduleText = FindViewById<TextView>(Resource.Id.terminals_card_schedule);
            _phonesTitle = FindViewById<TextView>(Resource.Id.terminals_card_phones_title);
            _phonesText = FindViewById<TextView>(Resource.Id.terminals_card_phones);
            _emailsTitle = FindViewById<TextView>(Resource.Id.terminals_card_emails_title);
            _emailsText = FindViewById<TextView>(Resource.Id.terminals_card_emails);
            _showOnMap = FindViewById<Button>(Resource.Id.terminals_card_map);
            _showOnMap.Text = WSString.TerminalsShowOnMap;

            _phonesText.Click += (sender, e) => CallHelper.CallList(GetPhones(), this, StartActivity);
            _emailsText.Click += (sender, e) => SendMail();
            _showOnMap.Click += (sender, e) => ShowOnMap();
        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            // True only when no user is signed in; it is passed to each request below.
            var access = AuthorizeHelper.GetCurrentUser() == null;

            // The addresses of _cityId are searched first. Only when that request succeeded but
            // lacked the id is the unfiltered list asked for. Ids are compared as strings because
            // the extra is a string.
            var (addresses, error) = WSRequestServices.GetAddresses(access, cityGeographyCode: _cityId);
            _address = addresses?.FirstOrDefault(a => a.Id.ToString() == _addressId);
            if (_address == null && error == null)
            {
                (addresses, error) = WSRequestServices.GetAddresses(access);
                _address = addresses?.FirstOrDefault(a => a.Id.ToString() == _addressId);
            }
            // Only the error of the last address request is shown.
            TryShowError(error);

            var (schedules, scheduleError) = WSRequestServices.GetAddressSchedule(access, _addressId);
            // Rows of other addresses are dropped. A failed request leaves _schedules null, which
            // RenderSchedule treats as no rows.
            _schedules = schedules?.Where(s => s.Geography_address_id.ToString() == _addressId).ToList();
            TryShowError(scheduleError);
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();
            // Without an address, the views other than the address text keep their layout
            // defaults.
            if (_address == null)
            {
                _addressText.Text = "Не удалось загрузить данные терминала";
                return;
            }

            _addressText.Text = _address.Value;
            _scheduleText.Text = RenderSchedule();

            var phones = _address.Phone?.Where(p => !string.IsNullOrEmpty(p.Value)).ToList() ?? new List<AddressContact>();
            _phonesText.Text = string.Join("\n", phones.Select(RenderContact));
            // The title and the text are hidden together when no phone has a value.
            _phonesTitle.Visibility = _phonesText.Visibility = phones.Any() ? ViewStates.Visible : ViewStates.Gone;

            var emails = GetEmails();
            _emailsText.Text = string.Join("\n", emails);
            _emailsTitle.Visibility = _emailsText.Visibility = emails.Any() ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// With no schedule rows, the free-text _address.Schedule is shown instead. Otherwise it
        /// keeps the first row for each Day % 7 and orders them by (Day + 6) % 7, which puts Day 1
        /// first and Day 0 last. Consecutive days with equal hours are merged. Example: Days 1 to 5
        /// with 09:00:00 to 18:00:00, Day 6 with 10:00:00 to 15:00:00 and Day 0 as a free day give
        /// three lines: DayNames[1]–DayNames[5] with 09:00–18:00, DayNames[6] with 10:00–15:00, and
        /// DayNames[0] marked free.
        /// </summary>
        private string RenderSchedule()
        {
            if (_schedules == null || !_schedules.Any())
            {
                return string.IsNullOrEmpty(_address.Schedule) ? "Нет данных" : _address.Schedule;
            }

            var days = _schedules.GroupBy(s => s.Day % 7).Select(g => g.First()).OrderBy(s => (s.Day + 6) % 7).ToList();
            var lines = new List<string>();
            for (var i = 0; i < days.Count;)
            {
                var hours = RenderHours(days[i]);
                var j = i;
                // A run grows only while the next day's sort key is exactly one more, so Day 1 and
                // Day 3 with equal hours stay on two lines.
                while (j + 1 < days.Count && RenderHours(days[j + 1]) == hours && (days[j + 1].Day + 6) % 7 == (days[j].Day + 6) % 7 + 1)
                {
                    j++;
                }
                var name = i == j ? DayNames[days[i].Day % 7] : DayNames[days[i].Day % 7] + "–" + DayNames[days[j].Day % 7];
                lines.Add(name + ": " + hours);
                i = j + 1;
            }
            return string.Join("\n", lines);
        }

        private static string RenderHours(Schedule schedule)
        {
            // Freeday is checked first, so it wins when All_day is also 1.
            if (schedule.Freeday == 1) return "выходной";
            if (schedule.All_day == 1) return "круглосуточно";
            return ShortTime(schedule.From) + "–" + ShortTime(schedule.To);
        }

        private static string ShortTime(string time)
        {
            // Cuts "HH:mm:ss" to "HH:mm", for example "09:00:00" to "09:00"; null and strings of
            // five characters or fewer pass through unchanged.
            return time != null && time.Length > 5 ? time.Substring(0, 5) : time;
        }

        private static string RenderContact(AddressContact contact)
        {
            return string.IsNullOrEmpty(contact.Comment) ? contact.Value : contact.Value + " (" + contact.Comment + ")";
        }

        private List<string> GetPhones()
        {
            // Gives an empty list when the address is not loaded or has no phone values, so
            // CallHelper.CallList always receives a list.
            return _address?.Phone?.Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => p.Value).ToList() ?? new List<string>();
        }

        private List<string> GetEmails()
        {
            return _address?.Email?.Where(e => !string.IsNullOrEmpty(e.Value)).Select(e => e.Value).ToList() ?? new List<string>();
        }

        private void SendMail()
        {
            var emails = GetEmails();
            // One address is mailed at once; several open a chooser whose item index selects from
            // this same list; none does nothing.
            if (emails.Count == 1)
            {
                MailHelper.Send(this, emails[0]);
            }
            else if (emails.Count > 1)
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Выберите адрес электронной почты");
                builder.SetItems(emails.ToArray(), (sender, args) => MailHelper.Send(this, emails[args.Which]));
                builder.SetNegativeButton("Отмена", (sender, args) => { });
                builder.Show();
            }
        }

        private void ShowOnMap()
        {
            // Both coordinates must be present; the null-conditional also covers an address that
            // never loaded.
            if (_address?.Lat == null || _address.Lon == null)
            {
                Toast.MakeText(this, "Координаты терминала неизвестны", ToastLength.Short).Show();
                return;
            }
            MapHelper.Open(this, _address.Lat.Value, _address.Lon.Value, _address.Value);
        }
    }
}
