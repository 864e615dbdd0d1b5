/*
 * Runs the cargo cost calculator form: origin and destination city autocompletes, service
 * switches, a cash-on-delivery sum, and links to the cargo parameter and service pickers. The
 * synchronous load reads the saved CalculatorModel, cargo parameters and chosen services from
 * LocalDb, wires the handlers and fills the controls. The asynchronous load gets cities (cached
 * locally as a KladrModel) and regions, and SetDatasAfterLoad binds them to both autocompletes.
 * Before opening another screen the form state is written back to LocalDb. Apply validates every
 * input, checks the insurance choice for high declared values, and opens the result screen with
 * both city codes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Text;
using Android.Views;
using Android.Widget;
using RestSharp;
using Shared.Models;
using Shared.Models.Calculator;
using Shared.Models.Calculator.LocalDbModels;
using Shared.Models.Common;
using Service = Shared.Models.Common.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using DalleVia;
using DalleVia.Helpers;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.Helpers;
using Exception = System.Exception;
using Orientation = Android.Widget.Orientation;
using Newtonsoft.Json;
using DalleVia.Models.Database;

namespace RalmeFen.Activity
{
    /// <summary>
    /// Locks the screen to portrait and keeps the soft keyboard hidden on entry. The overrides
    /// below give the base class its layout, title and loader flag.
    /// </summary>
    [Android.App.Activity(Label = "RalmeFen", Icon = "@drawable/icon", Theme = "@style/MyCustomTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class CalculatorActivity : BurgerActivity
    {
        /// <summary>
        /// _from and _to are matched against CalculatorCity titles. The matched cities go into
        /// _fromCity and _toCity, which stay null until a title matches: exactly after loading, or
        /// ignoring case on apply.
        /// </summary>
        private AutocompleteWithCleverKeyboard _from;
        private AutocompleteWithCleverKeyboard _to;
        private InputWithCleverKeyboard _summ;
        private TextView _parameters;
        private TextView _services;
        /// <summary>
        /// Error banner shown when apply fails validation. It is hidden again when either city
        /// field gets text or when apply succeeds.
        /// </summary>
        private TextView _invalidate;

        private Switch _isTakeAway;
        private Switch _isDelivery;
        private Switch _isCod;
        /// <summary>
        /// Forced on and locked when the stored declared value parses to 50000 or more. Both
        /// follow-on screens receive its state as "1" or "0".
        /// </summary>
        private Switch _haveDocs;

        private Button _apply;
        private ImageButton _summImageButton;
        private ScrollView _scroll;

        /// <summary>
        /// Last saved form snapshot from LocalDb. A new snapshot replaces it each time the user
        /// opens the parameters, services or result screen, and clearing the form sets it to null.
        /// </summary>
        private CalculatorModel _calculator;
        /// <summary>
        /// Read once at load. Apply cannot continue while it is null.
        /// </summary>
        private CargoParametersModel _cargoParameters;
        /// <summary>
        /// Built from cities and regions in LoadAsyncElements. Until then it is null, and the city
        /// text handlers return early.
        /// </summary>
        private List<CalculatorCity> _calculatorCities;

        private Shared.Models.Common.City _fromCity;
        private Shared.Models.Common.City _toCity;

        private ImageButton _fromClearBtn;
        private ImageButton _toClearBtn;

        /// <summary>
        /// Services deserialized from the saved OptionsJson. Only entries with Checked set appear
        /// in the services label.
        /// </summary>
        private List<Service> _parseServices;

        /// <summary>
        /// The sum field's KeyPress handler switches this between 0 and 1, so only every other
        /// non-Back key event is passed on to OnKeyDown.
        /// </summary>
        private int _keyPressHelper = 0;

        protected override int ResourceId => Resource.Layout.activity_calculator_form;

        protected override string TitleBar => "Калькулятор";

        protected override bool IsShowLoader => true;

        /// <summary>
        /// The saved records are read first so the controls set up below can start from stored
        /// values. SetSaveData then copies the full snapshot in at the end.
        /// </summary>
        protected override void LoadSyncElements()
        {
            base.LoadSyncElements(); 
            
            _calculator = LocalDb.GetCalculator();
            _cargoParameters = LocalDb.GetCargoParameters();
            
            var save_services = LocalDb.GetSaveServices();
            // A missing record or an empty OptionsJson gives an empty list rather than null, so
            // the LINQ over _parseServices in SetSaveData works on first launch.
            _parseServices = string.IsNullOrEmpty(save_services?.OptionsJson) ? new List<Service>() : JsonConvert.DeserializeObject<List<Service>>(save_services.OptionsJson);

            _from = FindViewById<AutocompleteWithCleverKeyboard>(Resource.Id.activity_calculator_input_from);
            _from.TextChanged += OnFromTextViewChange;
            _from.ItemClick += (sender, args) => { KeyboardHelper.HideKeyboard(this); };
            // Suggestions appear after one typed character.
            _from.Threshold = 1;
            _from.IsBackground = false;

            _to = FindViewById<AutocompleteWithCleverKeyboard>(Resource.Id.activity_calculator_input_to);
            _to.TextChanged += OnToTextViewChange;
            _to.IsBackground = false;
            _to.ItemClick += (sender, args) => { KeyboardHelper.HideKeyboard(this); };
            _to.Threshold = 1;

            _scroll = FindViewById<ScrollView>(Resource.Id.scroll_calculator_align);
            _parameters = FindViewById<TextView>(Resource.Id.activity_calculator_input_parameters);
            _parameters.Click += OnParametersClick;

            _services = FindViewById<TextView>(Resource.Id.activity_calculator_input_services);
            _services.Click += OnServicesClick;
            
            _invalidate = FindViewById<TextView>(Resource.Id.activity_calculator_invalidate);
            _invalidate.Visibility = ViewStates.Gone; 
            
            _isTakeAway = FindViewById<Switch>(Resource.Id.activity_calculator_input_is_take_away_in_city);
            // Each switch change rebuilds the options menu, so the clear action follows
            // MayDeleteSomething.
            _isTakeAway.CheckedChange += (sender, args) => { InvalidateOptionsMenu(); };
            
            _isCod = FindViewById<Switch>(Resource.Id.activity_calculator_input_is_cod);
            // Set before the CheckedChange handler is attached, so this first value does not run
            // OnIsCodChange.
            _isCod.Checked = _calculator?.IsCod ?? false;
            _isCod.CheckedChange += OnIsCodChange;
            
            _summ = FindViewById<InputWithCleverKeyboard>(Resource.Id.activity_calculator_input_summ);
            // The sum can only be edited while cash on delivery is on.
            _summ.Enabled = _isCod.Checked;
            _summ.IsBackground = false;
            // Enter hides the keyboard and stops. For any other non-Back key, when the counter is
            // 0 the event goes to OnKeyDown and the counter becomes 1; the next such event only
            // sets it back to 0.
            _summ.KeyPress += (sender, args) =>
            {
                var editText = sender as EditText;
                if (args.KeyCode == Keycode.Enter)
                {
                    KeyboardHelper.HideKeyboard(this);
                    return;
                }

                if (args.KeyCode != Keycode.Back)
                {
                    if (_keyPressHelper == 0)
                    {
                        editText?.OnKeyDown(args.KeyCode, args.Event);
                        _keyPressHelper++;
                    }
                    else
                        _keyPressHelper--;
                }
            };

            _summ.TextChanged += (sender, args) =>
            {
                // Typing turns back to grey a hint that a failed apply made red. The clear button
                // shows only while the sum has text.
                _summ.SetHintTextColor(Color.Gray);
                _summImageButton.Visibility = string.IsNullOrEmpty(_summ.Text) ? ViewStates.Gone : ViewStates.Visible;
            };
            _summImageButton = FindViewById<ImageButton>(Resource.Id.activity_calculator_input_summ_image_button);
            _summImageButton.Click += (sender, args) =>
            {
                _summ.Text = string.Empty;
            };
            // Without cash on delivery, any restored sum text is dropped.
            if (!_isCod.Checked)
                _summ.Text = string.Empty;

            _isDelivery = FindViewById<Switch>(Resource.Id.activity_calculator_input_is_delivery_in_city);
            _isDelivery.CheckedChange += (sender, args) =>
            {
                InvalidateOptionsMenu();
            };
            
            _apply = FindViewById<Button>(Resource.Id.activity_calculator_apply_btn);
            _apply.Click += OnApplyBtnClick;

            _fromClearBtn = FindViewById<ImageButton>(Resource.Id.activity_calculator_input_from_clear);
            _fromClearBtn.Click += OnFromClearImageButtonClick;

            _toClearBtn = FindViewById<ImageButton>(Resource.Id.activity_calculator_input_to_clear);
            _toClearBtn.Click += OnToClearImageButtonClick;

            _fromClearBtn.Visibility = string.IsNullOrEmpty(_from.Text) ? ViewStates.Gone : ViewStates.Visible;
            _toClearBtn.Visibility = string.IsNullOrEmpty(_to.Text) ? ViewStates.Gone : ViewStates.Visible;

            // A second TextChanged handler for each city field. Unlike OnFromTextViewChange it
            // also runs before cities are loaded, so the clear button and the menu stay in step
            // with the text.
            _from.TextChanged += (sender, args) =>
            {
                _fromClearBtn.Visibility = string.IsNullOrEmpty(_from.Text) ? ViewStates.Gone : ViewStates.Visible;
                InvalidateOptionsMenu();
            };
            _to.TextChanged += (sender, args) =>
            {
                _toClearBtn.Visibility = string.IsNullOrEmpty(_to.Text) ? ViewStates.Gone : ViewStates.Visible;
                InvalidateOptionsMenu();
            };

            _haveDocs = FindViewById<Switch>(Resource.Id.activity_calculator_have_docs);
            if (_cargoParameters != null)
            {
                // Example: a stored Value of "60000" parses to 60000, so documents are forced on.
                // A value of "49999" or text that does not parse leaves the switch to the user.
                var result = decimal.TryParse(_cargoParameters?.Value, out var value);
                if (result && value >= 50000)
                {
                    _haveDocs.Checked = true;
                    _haveDocs.Enabled = false;
                }
            }

            SetSaveData();
        }

        /// <summary>
        /// Turning cash on delivery off also empties the sum, so a sum is never saved while IsCod
        /// is false.
        /// </summary>
        private void OnIsCodChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                _summ.Enabled = true;
            }
            else
            {
                _summ.Enabled = false;
                _summ.Text = string.Empty;
            }

            InvalidateOptionsMenu();
        }
        /// <summary>
        /// Clearing the text also drops the matched city, so apply must match a new title.
        /// </summary>
        private void OnFromClearImageButtonClick(object sender, EventArgs e)
        {
            _from.Text = string.Empty; 
            _fromCity = null;
            InvalidateOptionsMenu();
        }

        private void OnToClearImageButtonClick(object sender, EventArgs e)
        {
            _to.Text = string.Empty;
            _toCity = null;
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Cities come from the local cache when it has them, otherwise from the web service, and a
        /// fresh result is then cached. Regions are requested on every load. Both requests get the
        /// anonymous flag when no user is logged in, and any error from either goes to
        /// TryShowError.
        /// </summary>
        protected override void LoadAsyncElements()
        {
            base.LoadAsyncElements();

            var localKLadr = LocalDb.GetKladr();
            var currentUser = AuthorizeHelper.GetCurrentUser();
            var citiesList = new List<Shared.Models.Common.City>();
            if (localKLadr != null) citiesList = JsonConvert.DeserializeObject<List<Shared.Models.Common.City>>(localKLadr.CitiesJson);
            else
            {
                var citiesResp = WSRequestServices.GetCities(currentUser == null);
                TryShowError(citiesResp.Item2);
                if (citiesResp.Item1 != null)
                {
                    citiesList = citiesResp.Item1;
                    // Only a successful response is cached. A failed one leaves citiesList empty
                    // and nothing is stored, so the next load asks the service again.
                    LocalDb.SaveItem(new KladrModel { CitiesJson = JsonConvert.SerializeObject(citiesResp.Item1) });
                }
            }

            var isByMobile = currentUser == null;
            var regionsResult = WSRequestServices.GetRegions(isByMobile);
            TryShowError(regionsResult.Item2);
            var regions = regionsResult.Item1;

            // _calculatorCities is set only when both lists exist. Otherwise it stays null, and
            // SetDatasAfterLoad leaves the autocompletes without an adapter.
            if (citiesList != null && regions != null)
            {
                _calculatorCities = CalculatorCity.Define(citiesList, regions);
            }
        }

        protected override void SetDatasAfterLoad()
        {
            base.SetDatasAfterLoad();

            if (_calculatorCities == null)
                return;

            // Both fields share one adapter of city titles. City text that SetSaveData restored is
            // matched here by exact, case-sensitive title.
            var adapter = new ArrayAdapter<string>(this, Resource.Layout.autoCompleteItem, _calculatorCities.Select(c => c.Title).ToArray());
            _from.Adapter = adapter;
            _to.Adapter = adapter;
            _fromCity = _calculatorCities.FirstOrDefault(c => c.Title == _from.Text)?.City;
            _toCity = _calculatorCities.FirstOrDefault(c => c.Title == _to.Text)?.City;
        }

        /// <summary>
        /// Copies the saved snapshot into the controls, then updates the clear-button visibility,
        /// the parameters colour, the services label and the parameters summary. SetValidate runs
        /// before each city text is set, to reset its tint and focus.
        /// </summary>
        private void SetSaveData()
        {
            if (_calculator != null)
            {
                if (!string.IsNullOrEmpty(_calculator.From))
                {
                    SetValidate(_from);
                    _from.Text = _calculator.From;
                }

                if (!string.IsNullOrEmpty(_calculator.To))
                {
                    SetValidate(_to);
                    _to.Text = _calculator.To;
                }
                _summ.Text = _calculator.Summ;
                _isTakeAway.Checked = _calculator.IsTakeAwayInCity;
                _isCod.Checked = _calculator.IsCod;
                _isDelivery.Checked = _calculator.IsDeliveryInCity;

            }

            _fromClearBtn.Visibility = !string.IsNullOrEmpty(_from.Text) ? ViewStates.Visible : ViewStates.Gone;
            _toClearBtn.Visibility = !string.IsNullOrEmpty(_to.Text) ? ViewStates.Visible : ViewStates.Gone;
            _summImageButton.Visibility = string.IsNullOrEmpty(_summ.Text) ? ViewStates.Gone : ViewStates.Visible;

            if (_cargoParameters != null)
            {
                // The parameters label turns black only when all seven parameter fields are
                // filled.
                SetParametersValidations();
            }

            var selectedServices = _parseServices.Where(c => c.Checked).ToList();
            // Example: checked services with names A and B show as "A, B". With none checked, the
            // default prompt is shown.
            _services.Text = selectedServices.Any() ? string.Join(", ", selectedServices.Select(w => w.Name)) : "Выбрать";

            var cargoP = LocalDb.GetCargoParameters();
            // The summary reads fresh from LocalDb. For example, Amount "2", Weigth "150" and
            // Value "5000" show as "2 м3 | 150 кг | 5000 ₽".
            _parameters.Text = cargoP == null ? $"Объем, вес, объявленная стоимость" : $"{cargoP.Amount} м3 | {cargoP.Weigth} кг | {cargoP.Value} ₽";
            
            InvalidateOptionsMenu();
        }

        private void OnServicesClick(object sender, EventArgs e)
        {
            try
            {
                // The snapshot is saved only when at least one city field or switch is set, so an
                // untouched form does not create a stored calculator record.
                if (!string.IsNullOrEmpty(_from.Text) || !string.IsNullOrEmpty(_to.Text) || _isCod.Checked ||
                    _isDelivery.Checked || _isTakeAway.Checked)
                {
                    _calculator = new CalculatorModel
                    {
                        From = _from.Text,
                        To = _to.Text,
                        IsCod = _isCod.Checked,
                        IsDeliveryInCity = _isDelivery.Checked,
                        IsTakeAwayInCity = _isTakeAway.Checked,
                        Summ = _summ.Text
                    };

                    LocalDb.SaveItem(_calculator);
                }

                var servicesActivity = new Intent(this, typeof(ServicesActivity));
                // The documents flag is passed as the string "1" or "0", the same way the result
                // screen gets it.
                servicesActivity.PutExtra("haveDoc", _haveDocs.Checked ? "1" : "0");
                StartActivity(servicesActivity);
            }
            catch (Exception)
            {
            }

            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Does nothing until cities are loaded. Typing hides the error banner and SetValidate
        /// resets the field's tint, then the menu is rebuilt.
        /// </summary>
        private void OnFromTextViewChange(object sender, TextChangedEventArgs e)
        {
            if (_calculatorCities == null)
                return;

            if (!string.IsNullOrEmpty(_from.Text))
            {
                _invalidate.Visibility = ViewStates.Gone;
                _fromClearBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                _fromClearBtn.Visibility = ViewStates.Gone;
            }

            SetValidate(_from);
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Mirrors OnFromTextViewChange for the destination field and its clear button.
        /// </summary>
        private void OnToTextViewChange(object sender, TextChangedEventArgs e)
        {
            if (_calculatorCities == null)
                return;

            if (!string.IsNullOrEmpty(_to.Text))
            {
                _invalidate.Visibility = ViewStates.Gone;
                _toClearBtn.Visibility = ViewStates.Visible;
            }
            else
            {
                _toClearBtn.Visibility = ViewStates.Gone;
            }

            SetValidate(_to);
            InvalidateOptionsMenu();
        }

        private void OnApplyBtnClick(object sender, EventArgs e)
        {
            var result = true;
            try
            {
                // The snapshot is saved before validation, so the input is stored even if apply
                // fails.
                _calculator = new CalculatorModel
                {
                    From = _from.Text,
                    To = _to.Text,
                    IsCod = _isCod.Checked,
                    IsDeliveryInCity = _isDelivery.Checked,
                    IsTakeAwayInCity = _isTakeAway.Checked,
                    Summ = _summ.Text,
                };

                LocalDb.SaveItem(_calculator);

                // Matching ignores case here, unlike the exact match in SetDatasAfterLoad. Text
                // typed in a different case still finds its city.
                _fromCity = _calculatorCities?.FirstOrDefault(c => string.Equals(c.Title, _from.Text, StringComparison.CurrentCultureIgnoreCase))?.City;
                _toCity = _calculatorCities?.FirstOrDefault(c => string.Equals(c.Title, _to.Text, StringComparison.CurrentCultureIgnoreCase))?.City;

                // Each failed check marks its own control and sets result to false instead of
                // returning. This way every error shows at once.
                if (_fromCity == null)
                {
                    SetError(_from);
                    result = false;
                }
                if (_toCity == null)
                {
                    SetError(_to);
                    result = false;
                }
                if (_cargoParameters == null)
                {
                    SetError(_parameters);
                    result = false;
                }

                if (_isCod.Checked && string.IsNullOrEmpty(_summ.Text))
                {
                    _summ.SetHintTextColor(Color.Red);
                    result = false;
                }

                // CheckValidate also requires every cargo parameter field. A partly filled
                // parameter set fails here without turning _parameters red.
                if (!CheckValidate() || _calculator == null || _calculator.IsCod && string.IsNullOrEmpty(_calculator.Summ))
                    result = false;

                if (!result)
                {
                    _invalidate.Visibility = ViewStates.Visible;
                    return;
                }

                ServicesModel save_services = LocalDb.GetSaveServices();
                // Insurance is required from a declared value of 10000. For example, "15000" needs
                // a saved services record whose insurer name, ignoring case, is not the default
                // placeholder. A value that does not parse skips this check.
                var hasDeclaredValue = double.TryParse(_cargoParameters.Value, out var declaredValue);
                if (hasDeclaredValue && declaredValue >= 10000)
                {
                    if (save_services == null || save_services.InsuranceCompanyName?.ToLower() == "страховая компания")
                    {
                        Toast.MakeText(this, "Выберите страхового агента", ToastLength.Long).Show();
                        return;
                    }
                }

                var calculatorResultActivity = new Intent(this, typeof(CalculatorResultActivity));
                calculatorResultActivity.PutExtra("code_from", _fromCity.Code);
                calculatorResultActivity.PutExtra("code_to", _toCity.Code);
                calculatorResultActivity.PutExtra("haveDoc", _haveDocs.Checked ? "1" : "0");
                // ClearTop closes the activities above an existing result screen in the task
                // instead of stacking another one on top.
                calculatorResultActivity.SetFlags(ActivityFlags.ClearTop);

                _invalidate.Visibility = ViewStates.Gone;
                StartActivity(calculatorResultActivity);
            }
            catch (Exception)
            {
                // Any exception thrown in the try block ends up as this generic toast.
                Toast.MakeText(this, "Некоторые поля заполнены неправильно", ToastLength.Short).Show();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The clear action is inflated only when MayDeleteSomething is true. The handlers call
            // InvalidateOptionsMenu so this check runs again.
            if (MayDeleteSomething())
                MenuInflater.Inflate(Resource.Menu.basket_clear_action, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        private bool MayDeleteSomething()
        {
            // True if any control holds input or any of the three records exists in LocalDb. These
            // LocalDb reads run on every menu rebuild.
            return
                !string.IsNullOrEmpty(_from.Text) || !string.IsNullOrEmpty(_to.Text) ||
                _isDelivery.Checked || _isTakeAway.Checked || _isCod.Checked ||
                !string.IsNullOrEmpty(_summ.Text) || LocalDb.GetCargoParameters() != null ||
                LocalDb.GetCalculator() != null || LocalDb.GetSaveServices() != null;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    KeyboardHelper.HideKeyboard(this);
                    // The home button opens the navigation drawer from the left, after hiding the
                    // keyboard.
                    MDrawerLayout.OpenDrawer((int)GravityFlags.Left);
                    return true;
                case Resource.Id.basket_clear_activity_action:
                    // Clear deletes the stored filter first, then resets the form and the stored
                    // calculator.
                    LocalDb.DeleteFilter();
                    ClearCalculator();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Resets every control, deletes the saved calculator, drops the cargo parameters and
        /// services held in memory, and empties both keys of the CargoType shared preferences.
        /// Setting _isCod to false also runs OnIsCodChange.
        /// </summary>
        private void ClearCalculator()
        {
            LocalDb.DeleteCalculator();
            _from.Text = string.Empty;
            _to.Text = string.Empty;
            _isDelivery.Checked = false;
            _isTakeAway.Checked = false;
            _isCod.Checked = false;
            _summ.Text = string.Empty;
            _services.Text = "Выбрать";
            _cargoParameters = null;
            _calculator = null;
            _parseServices = null;
            _parameters.Text = $"Объем, вес, объявленная стоимость";
            _haveDocs.Checked = false;
            var preferences = Android.App.Application.Context.GetSharedPreferences("CargoType", FileCreationMode.Private);
            var editor = preferences.Edit();
            editor.PutString("cargoType", "");
            editor.PutString("cargoTypeName", "");
            // Commit writes the emptied cargo type keys synchronously before the menu is rebuilt.
            editor.Commit();
            InvalidateOptionsMenu();
        }

        private void OnParametersClick(object sender, EventArgs e)
        {
            try
            {
                // Saves the current snapshot before the parameters screen opens, so LocalDb holds
                // the current input. Any exception is ignored, and in that case the screen does
                // not open.
                _calculator = new CalculatorModel
                {
                    From = _from.Text,
                    To = _to.Text,
                    IsCod = _isCod.Checked,
                    IsDeliveryInCity = _isDelivery.Checked,
                    IsTakeAwayInCity = _isTakeAway.Checked,
                    Summ = _summ.Text
                };

                LocalDb.SaveItem(_calculator);

                StartActivity(new Intent(this, typeof(CargoParametersActivity)));
            }
            catch (Exception)
            {
            }
        }

        private void SetError(EditText editText)
        {
            SetStyleForTextForAutoComplete(editText, Color.Red);
        }

        /// <summary>
        /// The background is wrapped with DrawableCompat so the tint also works on older API
        /// levels. The wrapped drawable is then set as the new background.
        /// </summary>
        private void SetStyleForTextForAutoComplete(EditText editText, int color)
        {
            var wrappedDrawable = DrawableCompat.Wrap(editText.Background);
            DrawableCompat.SetTint(wrappedDrawable, color);
            editText.Background = wrappedDrawable;
        }

        /// <summary>
        /// Resets an autocomplete to its neutral grey state. While the tint is applied,
        /// FocusableInTouchMode is turned off. RequestFocus runs between setting
        /// FocusWithoutKeyboard to true and back to false, and the hint is then cleared.
        /// </summary>
        private void SetValidate(AutocompleteWithCleverKeyboard editText)
        {
            editText.FocusWithoutKeyboard = true;
            editText.FocusableInTouchMode = false;
            SetStyleForTextForAutoComplete(editText, Color.Gray);
            editText.FocusableInTouchMode = true;
            editText.RequestFocus();
            editText.FocusWithoutKeyboard = false;
            editText.Hint = string.Empty;
            editText.SetHintTextColor(Color.Gray);
        }
        /// <summary>
        /// Labels such as _parameters show errors as red text instead of a tinted background. _from
        /// and _to use the EditText overload because their type is more derived.
        /// </summary>
        private void SetError(TextView textView)
        {
            textView.SetTextColor(Color.Red);
        }

        private bool CheckValidate()
        {
            // Requires both city texts and complete parameters. Whether a city matches is checked
            // separately in OnApplyBtnClick.
            return !string.IsNullOrEmpty(_to.Text) && !string.IsNullOrEmpty(_from.Text) && CheckParameters();
        }

        private bool CheckParameters()
        {
            // The null-conditional on the first field returns false for a null _cargoParameters
            // before any other field is read.
            return !string.IsNullOrEmpty(_cargoParameters?.Amount) &&
                    !string.IsNullOrEmpty(_cargoParameters.Value) && !string.IsNullOrEmpty(_cargoParameters.Heigth) &&
                    !string.IsNullOrEmpty(_cargoParameters.Length) && !string.IsNullOrEmpty(_cargoParameters.Quantity) &&
                    !string.IsNullOrEmpty(_cargoParameters.Width) && !string.IsNullOrEmpty(_cargoParameters.Weigth);
        }

        private void SetParametersValidations()
        {
            // Only ever sets the colour to black. A red colour from a failed apply stays until
            // this runs with complete parameters.
            if (CheckParameters())
            {
                _parameters.SetTextColor(Color.Black);
            }
        }
    }

}
