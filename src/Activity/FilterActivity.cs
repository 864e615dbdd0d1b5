/*
 * Lets the user build an order filter from a date range, preset period buttons, status toggles and
 * payment toggles, then stores it and opens the current orders screen. On load, the stored filter
 * from LocalDb is painted onto the views by SetDataByFilter; an empty FilterModel stands in when
 * none is stored. Toggle buttons keep no separate state: whether a button is on is read back from
 * its text color, which SetBtnChecked sets. Nearly every change calls InvalidateOptionsMenu, so
 * OnCreateOptionsMenu re-checks MayDeleteSomething and shows or hides the delete action. Apply
 * builds a fresh FilterModel from the views and saves it.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Shared.Models.Order;
using RalmeFen.Activity.Fragments;
using RalmeFen.Activity.Supers;
using RalmeFen.Helpers;
using Shared.Helpers;


namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme",
        Label = "RalmeFen",
        Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class FilterActivity : ReturnActivity
    {
        /// <summary>
        /// Holds the model loaded at start, then the one built in OnApplyBtnClick; while the user
        /// edits, the views hold the filter, not this field.
        /// </summary>
        private FilterModel _filter;

        /// <summary>
        /// Date fields hold text in the ru-RU short date format; empty text means no bound on that
        /// side.
        /// </summary>
        private EditText _dateBegin;
        private EditText _dateEnd;

        /// <summary>
        /// Preset period buttons. At most one is checked, because a click first unchecks all three
        /// through SetClearPeriod and SetDataByFilter never checks any.
        /// </summary>
        private Button _week;
        private Button _month;
        private Button _quarter;

        private Button _statusReady;
        private Button _statusCanceled;
        private Button _statusAccepted;
        private Button _statusSend;
        private Button _statusArrived;
        private Button _statusIssued;

        private Button _paymentPaid;
        private Button _paymentNotPaid;

        private Button _apply;

        private ImageButton _dateBeginClearBtn;
        private ImageButton _dateEndClearBtn;

        protected override int ResourceId => Resource.Layout.filter_order;
        protected override string TitleBar => $"Фильтр заказов";

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
         
            SetColorToolBar();

            // A null from GetFilter means no saved filter, so SetDataByFilter sets no dates and
            // checks no buttons.
            _filter = LocalDb.GetFilter() ?? new FilterModel();

            // The label next to each date field opens the same picker; DateSelect_OnClick tells a
            // label from a field by its text.
            FindViewById<TextView>(Resource.Id.date_str1).Click += DateSelect_OnClick;
            _dateBegin = FindViewById<EditText>(Resource.Id.date_begin);
            _dateBegin.Click += DateSelect_OnClick;
            // InputTypes.Null stops keyboard editing, so the text comes only from the date picker,
            // a period button or a clear button.
            _dateBegin.InputType = InputTypes.Null;
            FindViewById<TextView>(Resource.Id.date_str2).Click += DateSelect_OnClick;
            _dateEnd = FindViewById<EditText>(Resource.Id.date_end);
            _dateEnd.Click += DateSelect_OnClick;
            _dateEnd.InputType = InputTypes.Null;

            _dateBeginClearBtn = FindViewById<ImageButton>(Resource.Id.dateB_clear);
            _dateBeginClearBtn.Click += (sender, args) =>
            {
                // Clearing a date also unchecks any period button, since the range no longer
                // matches a preset, and hides this clear button.
                _dateBegin.Text = string.Empty;
                SetClearButtons();
                SetClearPeriod();
                InvalidateOptionsMenu();
            };

            _dateEndClearBtn = FindViewById<ImageButton>(Resource.Id.dateE_clear);
            _dateEndClearBtn.Click += (sender, args) =>
            {
                _dateEnd.Text = string.Empty;
                SetClearButtons();
                SetClearPeriod();
                InvalidateOptionsMenu();
            };

            _week = FindViewById<Button>(Resource.Id.week);
            _week.Click += OnPeriodBtnClick;
            _month = FindViewById<Button>(Resource.Id.month);
            _month.Click += OnPeriodBtnClick;
            _quarter = FindViewById<Button>(Resource.Id.quarter);
            _quarter.Click += OnPeriodBtnClick;

            _statusReady = FindViewById<Button>(Resource.Id.ready);
            _statusReady.Click += OnStatusBtnClick;
            _statusCanceled = FindViewById<Button>(Resource.Id.canceled);
            _statusCanceled.Click += OnStatusBtnClick;
            _statusAccepted = FindViewById<Button>(Resource.Id.accepted);
            _statusAccepted.Click += OnStatusBtnClick;
            _statusSend = FindViewById<Button>(Resource.Id.send);
            _statusSend.Click += OnStatusBtnClick;
            _statusArrived = FindViewById<Button>(Resource.Id.arrived);
            _statusArrived.Click += OnStatusBtnClick;
            _statusIssued = FindViewById<Button>(Resource.Id.issued);
            _statusIssued.Click += OnStatusBtnClick;

            _paymentPaid = FindViewById<Button>(Resource.Id.paid);
            _paymentPaid.Click += OnPaymentBtnClick;
            _paymentNotPaid = FindViewById<Button>(Resource.Id.not_paid);
            _paymentNotPaid.Click += OnPaymentBtnClick;

            _apply = FindViewById<Button>(Resource.Id.apply);
            _apply.Click += OnApplyBtnClick;

            // Runs last because it needs every view field above to be assigned.
            SetDataByFilter(_filter);
        }


        /// <summary>
        /// Handles clicks on both date fields and their labels. A view whose text is "До" writes
        /// into the end field, one whose text is "От" writes into the begin field, and any other
        /// view (the fields themselves) gets the date in its own text.
        /// </summary>
        private void DateSelect_OnClick(object sender, EventArgs e)
        {
            var date = sender as TextView;
            if (date != null)
            {
                var frag = DatePickerFragment.NewInstance(time =>
                {
                    if (date.Text == "До")
                    {
                        _dateEnd.Text = time.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));
                    }
                    else if (date.Text == "От")
                    {
                        _dateBegin.Text = time.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));
                    }
                    else
                    {
                        date.Text = time.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));
                    }
                    // A picked date no longer matches a preset period, so the period buttons are
                    // unchecked.
                    SetClearButtons();
                    SetClearPeriod();
                    InvalidateOptionsMenu();
                });
                // The picker opens on the date already in the target field, or on today when that
                // field is empty.
                var defDate = date.Text == "До" 
                    ? _dateEnd.Text 
                    : date.Text == "От" ? _dateBegin.Text : date.Text;
                var defTime = !string.IsNullOrEmpty(defDate)
                    ? DateHelper.GetDateTime(defDate)
                    : DateTime.Now;
                // DatePickerDialog takes a zero-based month, so a date in March (Month 3) is
                // passed as 2. frag is the dialog's date-set listener and runs the callback above.
                var dialog = new DatePickerDialog(this, frag, defTime.Year,
                    defTime.Month - 1, defTime.Day);

                // The dialog is not cancelable, so it closes only through its own buttons.
                dialog.SetCancelable(false);
                dialog.Show();
            }

            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Each clear button is shown only while its date field has text.
        /// </summary>
        private void SetClearButtons()
        {
            _dateBeginClearBtn.Visibility = string.IsNullOrEmpty(_dateBegin.Text)
                ? ViewStates.Gone
                : ViewStates.Visible;
            _dateEndClearBtn.Visibility = string.IsNullOrEmpty(_dateEnd.Text)
                ? ViewStates.Gone
                : ViewStates.Visible;
        }


        /// <summary>
        /// Payment and status buttons are independent toggles: a click flips only the clicked
        /// button, so several or none may be checked.
        /// </summary>
        private void OnPaymentBtnClick(object sender, EventArgs e)
        {
            var btn = sender as Button;
            SetBtnChecked(btn,!CheckButton(btn));
            InvalidateOptionsMenu();
        }

        private void OnStatusBtnClick(object sender, EventArgs e)
        {
            var btn = sender as Button;
            SetBtnChecked(btn, !CheckButton(btn));
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Clicking the checked period button turns it off and empties both dates. Otherwise the
        /// range ends now and begins 7 days, 1 month or 3 months earlier. AddMonths clamps to the
        /// shorter month, so day 31 stepped back one month into a 30-day month gives day 30.
        /// </summary>
        private void OnPeriodBtnClick(object sender, EventArgs e)
        {
            var btn = sender as Button;
            var timeEnd = DateTime.Now;
            var timeBegin = DateTime.Now;
            var isChecked = CheckButton(btn);

            if (isChecked)
            {
                SetClearPeriod();
                _dateBegin.Text = string.Empty;
                _dateEnd.Text = string.Empty;
                SetClearButtons();
                InvalidateOptionsMenu();
                return;
            }

            if (btn == _week)
            {
                timeBegin = timeEnd.AddDays(-7);
            }
            else if (btn == _month)
            {
                timeBegin = timeEnd.AddMonths(-1);
            }
            else if (btn == _quarter)
            {
                timeBegin = timeEnd.AddMonths(-3);
            }

            // All three are unchecked before btn is checked, so only one preset stays highlighted.
            SetClearPeriod();
            SetBtnChecked(btn, true);

            // Both ends carry the current time of day, but format "d" shows only the date.
            _dateBegin.Text = timeBegin.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));
            _dateEnd.Text = timeEnd.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));

            SetClearButtons();
            InvalidateOptionsMenu();
        }

        private void SetClearPeriod()
        {
            SetBtnChecked(_week,false);
            SetBtnChecked(_month, false);
            SetBtnChecked(_quarter, false);
        }

        /// <summary>
        /// The delete action is added only when something is set; changes call
        /// InvalidateOptionsMenu so this check runs again.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (MayDeleteSomething())
            {
                MenuInflater.Inflate(Resource.Menu.menu_filter_notification, menu);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Up/home closes the screen without storing any changes that were not applied.
                case Android.Resource.Id.Home:
                    Finish();
                    OverridePendingTransition(Resource.Animation.abc_slide_in_top, Resource.Animation.abc_slide_out_bottom);
                    return true;
                case Resource.Id.action_delete:
                    // Removes the stored filter and resets every view, so the stored state and the
                    // screen agree.
                    LocalDb.DeleteFilter();
                    SetEmptinessFilter();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Unchecks and empties every control directly and hides both clear buttons without calling
        /// SetClearButtons, then refreshes the menu so the delete action disappears.
        /// </summary>
        private void SetEmptinessFilter()
        {
            _dateBegin.Text = string.Empty;
            _dateEnd.Text = string.Empty;

            SetBtnChecked(_week, false);
            SetBtnChecked(_month, false);
            SetBtnChecked(_quarter, false);

            SetBtnChecked(_statusReady, false);
            SetBtnChecked(_statusAccepted, false);
            SetBtnChecked(_statusArrived, false);
            SetBtnChecked(_statusCanceled, false);
            SetBtnChecked(_statusIssued, false);
            SetBtnChecked(_statusSend, false);

            SetBtnChecked(_paymentPaid, false);
            SetBtnChecked(_paymentNotPaid, false);

            _dateEndClearBtn.Visibility = ViewStates.Gone;
            _dateBeginClearBtn.Visibility = ViewStates.Gone;

            InvalidateOptionsMenu();
        }

        /// <summary>
        /// True when any date is set or any status or payment toggle is on. Period buttons are not
        /// read here, but a checked period always comes with both dates filled, so the dates cover
        /// it.
        /// </summary>
        private bool MayDeleteSomething()
        {
            return !string.IsNullOrEmpty(_dateBegin.Text) ||
                !string.IsNullOrEmpty(_dateEnd.Text) ||
                CheckButton(_statusReady) ||
                CheckButton(_statusReady) ||
                CheckButton(_statusAccepted) ||
                CheckButton(_statusArrived) ||
                CheckButton(_statusCanceled) ||
                CheckButton(_statusIssued) ||
                CheckButton(_statusSend) ||
                CheckButton(_paymentPaid) ||
                CheckButton(_paymentNotPaid);
        }

        /// <summary>
        /// Builds a new FilterModel from the button states, then parses the date texts. Any
        /// exception thrown before SaveItem leaves the stored filter unchanged; the catch shows a
        /// toast saying some fields are filled in wrong.
        /// </summary>
        private void OnApplyBtnClick(object sender, EventArgs e)
        {
            try
            {
                _filter = new FilterModel
                {
                    IsPaymentPaid = CheckButton(_paymentPaid),
                    IsPaymentNotPaid = CheckButton(_paymentNotPaid),
                    IsStatusReady = CheckButton(_statusReady),
                    IsStatusCanceled = CheckButton(_statusCanceled),
                    IsStatusAccepted = CheckButton(_statusAccepted),
                    IsStatusSend = CheckButton(_statusSend),
                    IsStatusArrived = CheckButton(_statusArrived),
                    IsStatusIssued = CheckButton(_statusIssued)
                };

                if (!string.IsNullOrEmpty(_dateBegin.Text))
                {
                    // A date left empty is not set on the new model, so that side of the range has
                    // no bound.
                    _filter.DateBegin = DateHelper.GetDateTime(_dateBegin.Text);
                }

                if (!string.IsNullOrEmpty(_dateEnd.Text))
                {
                    _filter.DateEnd = DateHelper.GetDateTime(_dateEnd.Text);
                }

                LocalDb.SaveItem(_filter);

                var intent = new Intent(this, typeof(CurrentOrdersActivity));
                // ClearTop finishes every screen above an existing CurrentOrdersActivity in the
                // back stack, this one included.
                intent.SetFlags(ActivityFlags.ClearTop);

                StartActivity(intent);
            }
            catch (Exception)
            {
                Toast.MakeText(this, "Некоторые поля заполнены неправильно", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// A button counts as checked when its text color equals the checked color that
        /// SetBtnChecked applies; any other color, such as a layout default, reads as unchecked.
        /// </summary>
        private bool CheckButton(Button btn)
        {
            return btn.CurrentTextColor == Color.Rgb(51, 73, 139);
        }

        /// <summary>
        /// Background and text color change together. The text color is the state that CheckButton
        /// reads, so both methods must use the same color value.
        /// </summary>
        private void SetBtnChecked(Button btn,bool isChecked)
        {
            if (isChecked)
            {
                btn.SetBackgroundResource(Resource.Drawable.period_btn_checked);
                btn.SetTextColor(Color.Rgb(51, 73, 139));
            }
            else
            {
                btn.SetBackgroundResource(Resource.Drawable.period_btn);
                btn.SetTextColor(Color.Rgb(153, 153, 153));
            }
        }

        /// <summary>
        /// Only turns views on: false flags and null dates leave the views as they are, so it
        /// relies on them starting empty and unchecked. Period buttons are never restored; only the
        /// dates they produced are.
        /// </summary>
        private void SetDataByFilter(FilterModel filterModel)
        {
            if (filterModel.DateBegin != null)
            {
                _dateBegin.Text = filterModel.DateBegin.Value.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));
            }

            if (filterModel.DateEnd != null)
            {
                _dateEnd.Text = filterModel.DateEnd.Value.ToString("d", CultureInfo.CreateSpecificCulture("ru-RU"));
            }

            if (filterModel.IsStatusReady)
            {
                SetBtnChecked(_statusReady, true);
            }

            if (filterModel.IsStatusCanceled)
            {
                SetBtnChecked(_statusCanceled, true);
            }

            if (filterModel.IsStatusAccepted)
            {
                SetBtnChecked(_statusAccepted,true);
            }

            if (filterModel.IsStatusSend)
            {
                SetBtnChecked(_statusSend,true);
            }

            if (filterModel.IsStatusArrived)
            {
                SetBtnChecked(_statusArrived,true);
            }

            if (filterModel.IsStatusIssued)
            {
                SetBtnChecked(_statusIssued,true);
            }

            if (filterModel.IsPaymentPaid)
            {
                SetBtnChecked(_paymentPaid,true);
            }

            if (filterModel.IsPaymentNotPaid)
            {
                SetBtnChecked(_paymentNotPaid,true);
            }

            // Shows the clear buttons for restored dates and lets the menu offer delete when
            // anything was restored.
            SetClearButtons();
            InvalidateOptionsMenu();
        }
    }
}
