/*
 * Collects and submits a delivery request for one order: a date, an optional range of hours and a
 * message. The order arrives as JSON in the OrderIntentId extra. The destination terminal is found
 * among locally stored terminals by city code, and its weekly schedule is fetched so that the hour
 * pickers offer only hours inside that day's working time. Picking a date clears both hours
 * through the OnClearTimes event. Either accept button validates the form, sends it off the UI
 * thread with both buttons disabled and a loader shown, and closes the screen on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Shared.Models.Common;
using Shared.Models.Geography;
using Shared.Models.Order;
using DalleVia.Helpers;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Extensions;
using Terminal = Shared.Models.Common.Terminal;

namespace RalmeFen.Activity.DeliveryForm
{
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", NoHistory = true)]
    public class CommonDeliveryFormActivity : ReturnActivity
    {
        /// <summary>
        /// Intent extra key under which callers put the order serialized as JSON.
        /// </summary>
        public const string OrderIntentId = "OrderIntentId";

        private OrderAnswer _order;

        private EditText _editTextForMessage;
        private ImageButton _acceptButtonInToolbar;
        private Button _acceptButtonInBottom;

        /// <summary>
        /// The date picked in the dialog; null until one is chosen. Hour options depend on it.
        /// </summary>
        private DateTime? _selectedDate;
        /// <summary>
        /// The hours are whole hours 0 to 23 taken from TimeOption.Value; null means no hour is
        /// chosen.
        /// </summary>
        private int? _selectedTimeFrom;
        private int? _selectedTimeTo;

        /// <summary>
        /// Filled by DefineSchedules. DefineTimeOptions looks up the entry for one weekday by
        /// Schedule.Day.
        /// </summary>
        private List<Schedule> _schedules;

        protected override int ResourceId => Resource.Layout.activity_deliveryForm;
        protected override string TitleBar => null;
        protected override bool IsShowLoader => true;
        /// <summary>
        /// The base class defaults to GetDelivery; each subclass overrides it to choose the request
        /// type sent in the form.
        /// </summary>
        protected virtual DeliveryFormType DeliveryFormType => DeliveryFormType.GetDelivery;
        private string _message => _editTextForMessage.Text;

        //=========================================================================
        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            // The order must be present and valid JSON before the UI is built, because
            // DefineSchedules and TrySendForm both read it.
            _order = JsonConvert.DeserializeObject<OrderAnswer>(Intent.GetStringExtra(OrderIntentId));

            InitializeUserInterface();
        }

        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();
            DefineSchedules();
        }

        private void DefineSchedules()
        {
            List<Shared.Models.Common.Terminal> terminals = new List<Shared.Models.Common.Terminal>();

            try
            {
                // Terminals are stored as one JSON string. If reading or parsing fails, the list
                // stays empty, so the lookup below finds nothing and the screen closes.
                string terminalsString = LocalDb.GetTerminals()?.TerminalJson;
                terminals = JsonConvert.DeserializeObject<List<Shared.Models.Common.Terminal>>(terminalsString);

                // Terminals without a city are dropped here, which lets the lookup below read
                // t.City.Code directly.
                terminals = terminals.Where(c => c.City != null).OrderBy(t => t.City.Name).ToList();
            }
            catch (Exception e)
            { }

            // Matches on the order's destination city code. With no match, or no destination, a
            // toast is shown and the screen is closed.
            Terminal selectedTerminal = terminals.FirstOrDefault(t => t.City.Code == _order.To?.Code);

            if (selectedTerminal == null)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, $"Не удалось найти адрес.", ToastLength.Short).Show();
                    Finish();
                });
                return;
            }

            var currentUser = AuthorizeHelper.GetCurrentUser();
            var addressId = selectedTerminal.Id.ToString();
            // The first argument is true when AuthorizeHelper reports no current user. The address
            // id is the matched terminal's id.
            var schedulesPacket = WSRequestServices.GetAddressSchedule(currentUser == null, addressId);
            var schedules = schedulesPacket.result;

            // Without a schedule, _schedules is left unset and the screen closes after the toast.
            if (schedules == null)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, $"Не удалось найти график работы.", ToastLength.Short).Show();
                    Finish();
                });

                return;
            }

            _schedules = schedules;
        }

        private void InitializeUserInterface()
        {
            InitEditTextForDate();
            InitEditTextForTimeFrom();
            InitEditTextForTimeTo();
            InitEditTextForMessage();

            // The field keeps the EditText returned by this second call.
            _editTextForMessage = InitEditTextForMessage();
            _acceptButtonInToolbar = InitAcceptButtonInToolbar();
            _acceptButtonInBottom = InitAcceptButtonInBottom();
        }

        private ImageButton InitAcceptButtonInToolbar()
        {
            ImageButton button = FindViewById<ImageButton>(Resource.Id.acceptButtonInToolbar);
            button.Click += (object sender, EventArgs args) => { OnAcceptButtonClicked(); };

            return button;
        }

        private Button InitAcceptButtonInBottom()
        {
            Button button = FindViewById<Button>(Resource.Id.acceptButtonInBottom);
            button.Click += (object sender, EventArgs args) => { OnAcceptButtonClicked(); };

            return button;
        }
        
        /// <summary>
        /// The toolbar and bottom buttons both lead here. They are disabled before sending and
        /// enabled again afterwards, so a second tap cannot start another request while one is
        /// running.
        /// </summary>
        private void OnAcceptButtonClicked()
        {
            TrySendFormAsync(
                atStart: () =>
                {
                    BlockUI();
                    ShowLoaderInMainThread();
                },
                atEnd: () =>
                {
                    DissmissLoaderInMainThread();
                    UnblockUI();
                });
        }

        private void BlockUI()
        {
            _acceptButtonInToolbar.Enabled = false;
            _acceptButtonInBottom.Enabled = false;
        }

        private void UnblockUI()
        {
            _acceptButtonInToolbar.Enabled = true;
            _acceptButtonInBottom.Enabled = true;
        }

        /// <summary>
        /// Returns the hours the user may pick on the selected date, or null after a toast when
        /// none can be offered. Example: a Wednesday schedule of "09:00" to "18:00" keeps hours 9
        /// through 18 inclusive, which is ten options. A weekday with no schedule entry keeps all
        /// 24.
        /// </summary>
        private List<TimeOption> DefineTimeOptions()
        {
            if (!_selectedDate.HasValue)
            {
                Toast.MakeText(this, $"Выберите дату.", ToastLength.Short).Show();
                return null;
            }

            var options = GetTimeOptionList();

            // The DayOfWeek cast runs from Sunday as 0 to Saturday as 6, and Schedule.Day is
            // compared on that scale.
            int dayOfWeek = (int)_selectedDate.Value.DayOfWeek;

            Schedule borders = _schedules.FirstOrDefault(s => s.Day == dayOfWeek);
            if (borders == null)
                return options;

            if (borders.Freeday == 1)
            {
                Toast.MakeText(this, $"Выбранная дата является не рабочим днём.", ToastLength.Short).Show();
                return null;
            }

            // Only the hour before the first colon is kept, so minutes are ignored. A null From or
            // To gives null, TryParse fails, and the error branch below runs.
            string timeFromOriginal = borders.From?.Split(":")[0];
            string timeToOriginal = borders.To?.Split(":")[0];

            bool isTimeFromParsed = int.TryParse(timeFromOriginal, out int workTimeFrom);
            bool isTimeToParsed = int.TryParse(timeToOriginal, out int workTimeTo);

            if (isTimeFromParsed && isTimeToParsed)
            {
                options = options.Where(o => o.Value >= workTimeFrom && o.Value <= workTimeTo).ToList();
            }
            else
            {
                Toast.MakeText(this, $"Не удалось определить график работы для выбранной даты.", ToastLength.Short).Show();
                return null;
            }

            return options;
        }

        private EditText InitEditTextForMessage()
        {
            return FindViewById<EditText>(Resource.Id.EditTextForMessage);
        }

        private EditText InitEditTextForTimeFrom()
        {
            EditText editText = FindViewById<EditText>(Resource.Id.OptionsToTime_EditText_From);
            ImageButton clearButton = FindViewById<ImageButton>(Resource.Id.EditText_TimeFrom_Clear);

            editText.Click += (object sender, EventArgs args) =>
            {
                // Options are recomputed on every tap, so they always follow the currently
                // selected date.
                var options = DefineTimeOptions();
                if (options == null)
                    return;

                this.ShowItemsDialog(
                    title: "Время С:",
                    items: options,
                    onItemSelected: (selectedOption) =>
                    {
                        editText.Text = selectedOption.Title;
                        _selectedTimeFrom = selectedOption.Value;
                        clearButton.Visibility = ViewStates.Visible;
                    }
                );

                this.InvalidateOptionsMenu();
            };

            clearButton.Click += (object sender, EventArgs args) => { ClearTimeFrom(editText, clearButton); };

            // Added once at setup, so every later date change clears this field as well.
            OnClearTimes += () => { ClearTimeFrom(editText, clearButton); };

            return editText;
        }

        private EditText InitEditTextForTimeTo()
        {
            EditText editText = FindViewById<EditText>(Resource.Id.OptionsToTime_EditText_To);
            ImageButton clearButton = FindViewById<ImageButton>(Resource.Id.EditText_TimeTo_Clear);

            editText.Click += (object sender, EventArgs args) =>
            {
                var options = DefineTimeOptions();
                if (options == null)
                    return;

                this.ShowItemsDialog(
                    title: "Время По:",
                    items: options,
                    onItemSelected: (selectedOption) =>
                    {
                        editText.Text = selectedOption.Title;
                        _selectedTimeTo = selectedOption.Value;
                        clearButton.Visibility = ViewStates.Visible;
                    }
                );

                this.InvalidateOptionsMenu();
            };

            clearButton.Click += (object sender, EventArgs args) => { ClearTimeTo(editText, clearButton); };

            OnClearTimes += () => { ClearTimeTo(editText, clearButton); };

            return editText;
        }

        private EditText InitEditTextForDate()
        {
            EditText editText = FindViewById<EditText>(Resource.Id.OptionsToDate_EditText);

            editText.Click += (object sender, EventArgs args) =>
            {
                this.ShowDatePicker(
                    onDateSelected: (selectedDate) =>
                    {
                        editText.Text = $"{selectedDate:dd.MM.yyyy}";
                        _selectedDate = selectedDate;

                        // A new date can have different working hours, so both chosen hours are
                        // cleared.
                        ClearTimes();
                    },
                    activeDate: _selectedDate ?? DateTime.Now
                );
            };

            return editText;
        }

        /// <summary>
        /// Each time field adds its own clear handler in its Init method, and ClearTimes fires them
        /// all.
        /// </summary>
        private event Action OnClearTimes;

        private void ClearTimes()
        {
            OnClearTimes?.Invoke();
        }

        private void ClearTimeFrom(EditText editText, ImageButton clearButton)
        {
            OnClearTime(editText, clearButton);
            _selectedTimeFrom = null;
        }

        private void ClearTimeTo(EditText editText, ImageButton clearButton)
        {
            OnClearTime(editText, clearButton);
            _selectedTimeTo = null;
        }

        /// <summary>
        /// Shared reset for either time field: it empties the text and hides the clear button. The
        /// callers also null the matching hour.
        /// </summary>
        private Action<EditText, ImageButton> OnClearTime =
            delegate(EditText editText, ImageButton clearButton)
            {
                editText.Text = string.Empty;
                clearButton.Visibility = ViewStates.Gone;
            };

        /// <summary>
        /// Builds 24 entries, "00:00" to "23:00", each with Value equal to its hour.
        /// </summary>
        private List<TimeOption> GetTimeOptionList()
        {
            List<TimeOption> options = new List<TimeOption>();

            for (int i = 0; i < 24; i++)
            {
                options.Add(new TimeOption
                {
                    Title = $"{i:00}:00",
                    Value = i
                });
            }

            return options;
        }

        /// <summary>
        /// atStart runs on the UI thread before sending. atEnd runs once TrySendForm returns,
        /// including its early returns on an invalid form or a failed response, so the buttons come
        /// back in those cases too.
        /// </summary>
        private async void TrySendFormAsync(Action atStart, Action atEnd)
        {
            RunOnUiThread(() => { atStart?.Invoke(); });

            await TrySendForm();
            atEnd?.Invoke();
        }

        private async Task TrySendForm()
        {
            // The form is built from the selections as they are when the button is tapped, with
            // the message read from the text field.
            Shared.Models.Common.DeliveryForm form = Shared.Models.Common.DeliveryForm.Create(f =>
            {
                f.Type = DeliveryFormType;
                f.Cargo_Number = _order.Total.Cargo_number;
                f.Date = _selectedDate;
                f.Time_From = _selectedTimeFrom;
                f.Time_To = _selectedTimeTo;
                f.Message = _message;
            });

            (bool isFormValid, string formError) = form.IsValid();
            // IsValid returns a flag and a message, and the message is shown as it is.
            if (!isFormValid)
            {
                Toast.MakeText(this, formError, ToastLength.Short).Show();
                return;
            }

            // Send runs on the thread pool, and awaiting it lets the toasts below follow the
            // result.
            DeliveryFormResponse response = await Task.Run(() => form.Send());
            if (!response.Status)
            {
                // The server's message is shown when it has one; otherwise a generic retry message
                // is shown.
                Toast.MakeText(this, response.Message ?? $"Произошла ошибка попробуйте позднее.", ToastLength.Short).Show();
                return;
            }

            AfterFormSuccessfullySended();
        }

        private void AfterFormSuccessfullySended()
        {
            Toast.MakeText(this, $"Заявка отправлена. Ожидайте звонка специалиста для уточнения деталей.", ToastLength.Short)
                .Show();

            // Closes the screen after the success toast.
            Finish();
        }
    }

    /// <summary>
    /// Item for the hour dialog: Title is the label shown, and Value is the hour from 0 to 23.
    /// </summary>
    class TimeOption : Extensions.ITitle
    {
        public string Title { get; set; }
        public int Value { get; set; }
    }
}
