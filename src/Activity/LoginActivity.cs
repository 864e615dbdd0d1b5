/*
 * Drives the sign-in screen. LoadSyncElements finds the views, wires the focus, Enter-key and
 * click handlers, and then loads the country list so phone sign-in has a default dial code.
 * OnClick switches between phone and login modes by setting Type and showing or hiding the
 * matching inputs, and it also receives the confirm button of the country picker sheet.
 * Login_btn_Click builds a username from the chosen country and phone digits, or takes it from the
 * login field. Login then validates the input, calls the web service on a worker thread and, on
 * success, stores the user and opens the current orders screen. _countrys and _indexSelectCountry
 * are shared by loading, picking and sign-in.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using DalleVia;
using DalleVia.Helpers;
using DalleVia.Models;
using WebService = DalleVia.WebService;
using RalmeFen.Activity.Supers;
using RalmeFen.FCM;
using Android.Content;
using Android.Content.PM;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using Shared.Models.Common;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Net;
using Android.Text;
using Android.Text.Method;

namespace RalmeFen.Activity
{
    /// <summary>
    /// Portrait only. AdjustPan pans the window instead of resizing it when the soft keyboard
    /// opens, so the form layout keeps its size.
    /// </summary>
    [Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan)]
    public class LoginActivity : BaseActivity, View.IOnClickListener
    {
        private Button _login_btn, _forgetPassButton, _reg_btn;
        private InputWithCleverKeyboard _login, _password;

        private LinearLayout _findOrder, _calculator, _terminals;

        protected override int ResourceId { get => Resource.Layout.activity_login; }
        protected override string TitleBar => "";
        protected override int? ResourceBar { get; }

        LinearLayout _loginLayout, _passwordLayout;

        private LinearLayout _loginBlock, _phoneBlock;
        private RelativeLayout _phoneContainer;
        private AppCompatImageView _imgMapCode;
        private AppCompatTextView _phoneCode;
        private LinearLayout _phoneCodeSelect;
        private AppCompatRadioButton _phoneCheck, _loginCheck;
        private AppCompatTextView _loginCheckTitle, _phoneCheckTitle;
        private InputWithCleverKeyboard _txtParamPhone;
        private BottomSheetDialog _mBottomSheetDialog;
        private NumberPicker _numberPicker;
        /// <summary>
        /// LoadMapCountry fills this list. _indexSelectCountry points into it, starting at the "RU"
        /// entry and changing when the picker is confirmed. Login_btn_Click reads both to prefix
        /// the phone number.
        /// </summary>
        private List<Country> _countrys;
        private int _indexSelectCountry;
        private AppCompatTextView _privaciButton;

        /// <summary>
        /// Runs the setup in order: views and handlers first, then the phone-mode defaults, and the
        /// country download last so the screen is already usable while the list arrives.
        /// </summary>
        protected override async void LoadSyncElements()
        {
            base.LoadSyncElements();

            // Keeps the soft keyboard closed when the screen first appears.
            Window.SetSoftInputMode(SoftInput.StateHidden);

            // Writes every intent extra to the console, read as a string.
            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Console.WriteLine("Key: {0} Value: {1}", key, value);
                }
            }
            // Clears any stored user data on entry, so the login screen never starts with a
            // previous session still in place.
            AuthorizeHelper.ClearUserData();
            _loginLayout = FindViewById<LinearLayout>(Resource.Id.login_layout);
            _passwordLayout = FindViewById<LinearLayout>(Resource.Id.password_layout);

            _findOrder = FindViewById<LinearLayout>(Resource.Id.find_order);
            _findOrder.Click += OnFindOrderClick;

            _calculator = FindViewById<LinearLayout>(Resource.Id.calculator);
            _calculator.Click += OnCalculatorClick;

            _terminals = FindViewById<LinearLayout>(Resource.Id.terminals);
            _terminals.Click += (sender, args) => StartActivity(typeof(TerminalsActivity));

            _login = FindViewById<InputWithCleverKeyboard>(Resource.Id.login);
            _login.IsBackground = false;
            // The keyboard is hidden only when this field loses focus and the view focused inside
            // it is neither of the custom input types; otherwise it is shown. The surrounding
            // layout takes the main colour while the field has focus.
            _login.FocusChange += (sender, args) =>
            {
                if(sender is View v)
                {
                    if (args.HasFocus == false && (!(_login.FindFocus() is AutocompleteWithCleverKeyboard)) && (!(_login.FindFocus() is InputWithCleverKeyboard)))
                        _login.HideKeyboard(v);
                    else
                        _login.ShowKeyboard(v);
                }

                _loginLayout.SetBackgroundResource(args.HasFocus ? Resource.Color.main_color : Resource.Color.background_login);
            };
            // Enter on key-down moves focus to the password field. Xamarin's KeyPress marks events
            // as handled by default, so every other key is set back to unhandled and reaches the
            // field as normal typing.
            _login.KeyPress += (sender, e) =>
            {
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    _password.RequestFocus();
                }
                else
                {
                    e.Handled = false;
                }
            };

            _password = FindViewById<InputWithCleverKeyboard>(Resource.Id.password);
            _password.IsBackground = false;
            _password.FocusChange += (sender, args) =>
            {
                if (sender is View v)
                {
                    if (args.HasFocus == false && (!(_password.FindFocus() is AutocompleteWithCleverKeyboard)) && (!(_password.FindFocus() is InputWithCleverKeyboard)))
                        _password.HideKeyboard(v);
                    else
                        _password.ShowKeyboard(v);
                }

                _passwordLayout.SetBackgroundResource(args.HasFocus ? Resource.Color.main_color : Resource.Color.background_login);
            };
            // Enter in the password field taps the sign-in button. _login_btn is assigned a few
            // lines below, before any key can arrive, because this setup runs synchronously up to
            // the first await.
            _password.KeyPress += (sender, e) =>
            {
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    _login_btn.CallOnClick();
                }
                else
                {
                    e.Handled = false;
                }
            };

            _forgetPassButton = FindViewById<Button>(Resource.Id.forgetPass);
            _forgetPassButton.Click += ForgetPassword_btn_Click;

            _reg_btn = FindViewById<Button>(Resource.Id.reg);
            _reg_btn.Click += Reg_btn_Click;

            _login_btn = FindViewById<Button>(Resource.Id.signIn);
            _login_btn.Click += Login_btn_Click;

            // An optional "message" extra from the intent that opened this screen is shown as a
            // long toast.
            string message = Intent.GetStringExtra("message");
            if (!string.IsNullOrEmpty(message))
            {
                Toast = Toast.MakeText(this, message, ToastLength.Long);
                Toast.Show();
            }


            // new Phone login

            _loginBlock = FindViewById<LinearLayout>(Resource.Id.login_block);
            // Views for the newer phone-or-login choice. The radio buttons and their blocks switch
            // the mode, and the phone container holds the country flag, the dial code and the
            // phone field.
            _phoneBlock = FindViewById<LinearLayout>(Resource.Id.phone_block);
            _phoneContainer = FindViewById<RelativeLayout>(Resource.Id.phone_container);
            _imgMapCode = FindViewById<AppCompatImageView>(Resource.Id.ivMap);
            _phoneCode = FindViewById<AppCompatTextView>(Resource.Id.tvPhoneCode);

            _privaciButton = FindViewById<AppCompatTextView>(Resource.Id.privacy);

            _phoneCodeSelect = FindViewById<LinearLayout>(Resource.Id.phone_select_ll);
            _phoneCheck = FindViewById<AppCompatRadioButton>(Resource.Id.phone_rb);
            _loginCheck = FindViewById<AppCompatRadioButton>(Resource.Id.login_rb);
            _phoneCheckTitle = FindViewById<AppCompatTextView>(Resource.Id.phone_title);
            _loginCheckTitle = FindViewById<AppCompatTextView>(Resource.Id.login_title);
            _txtParamPhone = FindViewById<InputWithCleverKeyboard>(Resource.Id.etEnterData);

            _privaciButton.Click += Privacy_btn_Click;

            // Listeners must be attached before the defaults, because InitDefaultData only sets
            // the state and does not wire any clicks.
            InitListener();
            InitDefaultData();
            // Loads the countries without a loader dialog. On success it selects the "RU" entry
            // and shows its flag and dial code.
            await LoadMapCountry(false);
        }

        private void InitListener()
        {
            _phoneCheck.SetOnClickListener(this);
            _loginCheck.SetOnClickListener(this);
            _phoneBlock.SetOnClickListener(this);
            _loginBlock.SetOnClickListener(this);
            _phoneCodeSelect.SetOnClickListener(this);
        }

        /// <summary>
        /// The screen opens in phone mode, with the phone radio button checked and a phone-type
        /// keyboard for the input.
        /// </summary>
        private void InitDefaultData()
        {
            _phoneCheck.Checked = true;
            _loginCheckTitle.Enabled = false;

            _txtParamPhone.SetHint(Resource.String.hint_phone);
            _txtParamPhone.InputType = InputTypes.ClassPhone;

            Type = RecoveryPasswordActivity.TypeInput.Phone;
        }

        public enum TypeInput
        { 
            Email,
            Phone
        }

        /// <summary>
        /// Holds the current mode. With Phone, Login_btn_Click composes the username from the
        /// country code and the phone field; with Email, it reads the login field. The mode also
        /// picks the wording of the missing-username message in Login.
        /// </summary>
        private RecoveryPasswordActivity.TypeInput Type { get; set; }

        /// <summary>
        /// One click handler, dispatched by view id, serves the radio buttons, their blocks, the
        /// country selector row and the picker sheet's confirm button.
        /// </summary>
        public async void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.phone_rb:
                case Resource.Id.phone_block:
                    // Switching to phone clears the phone field and hides the login field. The
                    // password field is left as it is.
                    Type = RecoveryPasswordActivity.TypeInput.Phone;
                    _phoneContainer.Visibility = ViewStates.Visible;
                    _txtParamPhone.SetText("", TextView.BufferType.Normal);
                    _phoneCheck.Checked = true;
                    _loginCheck.Checked = false;
                    _phoneCheckTitle.Enabled = true;
                    _loginCheckTitle.Enabled = false;
                    _txtParamPhone.SetHint(Resource.String.hint_phone_reg);
                    _txtParamPhone.InputType = InputTypes.ClassPhone;
                    _loginLayout.Visibility = ViewStates.Gone;
                    break;
                   
                case Resource.Id.login_rb:
                case Resource.Id.login_block:
                    // Email mode only hides the phone container. The phone text is kept here and
                    // is cleared when phone mode is chosen again.
                    Type = RecoveryPasswordActivity.TypeInput.Email;
                    _phoneContainer.Visibility = ViewStates.Gone;
                    _phoneCheck.Checked = false;
                    _loginCheck.Checked = true;
                    _phoneCheckTitle.Enabled = false;
                    _loginCheckTitle.Enabled = true;
                    _loginLayout.Visibility = ViewStates.Visible;
                    break;

                case Resource.Id.phone_select_ll:
                    SelectCountry();
                    break;

                case Resource.Id.ib_close_dialog:
                    // The picker value maps directly to an index in _countrys, because
                    // SelectCountry lists the names in the same order starting at 0. For example,
                    // choosing the third name gives index 2, which is stored for sign-in and used
                    // to update the flag and dial code.
                    int index = _indexSelectCountry = _numberPicker.Value;
                    var country = _countrys[index];

                    _imgMapCode.SetImageResource(GetResourceIdMapCountry(country));
                    _phoneCode.Text = GetCountryPhoneCode(country);

                    _mBottomSheetDialog.Dismiss();
                    break;
            }
        }

        private void OnCalculatorClick(object sender, EventArgs e)
        {
            StartActivity(typeof(CalculatorActivity));
        }

        private void OnFindOrderClick(object sender, EventArgs e)
        {
            StartActivity(typeof(FindOrderActivity));
        }

        private void ForgetPassword_btn_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(RecoveryPasswordActivity));
            StartActivity(intent);
        }

        private void Reg_btn_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(RegistryActivity));
            StartActivity(intent);
        }

        private void Privacy_btn_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("https://cargo-company.example/clients/policy");
            var intent = new Intent(Intent.ActionView);
            intent.SetData(uri);
            StartActivity(intent);
        }
        /// <summary>
        /// async void so it can await a country reload before signing in.
        /// </summary>
        private async void Login_btn_Click(object sender, EventArgs e)
        {
            string username = "";
            if (Type == RecoveryPasswordActivity.TypeInput.Phone)
            {
                // If no countries are loaded yet, loading is retried once. If the list is still
                // empty, the user is told the country could not be determined and sign-in stops.
                if(_countrys == null || _countrys.Count == 0)
                {
                    await LoadMapCountry(false);
                    if (_countrys == null || _countrys.Count == 0)
                    {
                        Toast.MakeText(this, "Не удалось определить страну.", ToastLength.Short).Show();
                        return;
                    }
                }

                // The username is the lowercased country code followed by the raw phone text. For
                // example, code "KZ" and "7011234567" give "kz7011234567". The displayed dial code
                // is not part of it, and an empty phone stays empty so Login reports the missing
                // phone.
                username = string.IsNullOrEmpty(_txtParamPhone.Text) ? "" : $"{_countrys[_indexSelectCountry]?.Code?.ToLower()}{_txtParamPhone.Text}";
            }
            else
            {
                username = _login.Text;
            }
            Login(username, _password.Text);
            
        }

        /// <summary>
        /// Validates the input, then runs the blocking service call on a new thread. Every UI
        /// change from that thread goes back through RunOnUiThread.
        /// </summary>
        private void Login(string username, string password)
        {
            // Cancels a toast that is still showing, so a new message replaces it instead of
            // queueing behind it.
            Toast?.Cancel();
            string enterUsernameMessage = Type == RecoveryPasswordActivity.TypeInput.Email ? "Введите логин" : "Введите телефон";
            string message = null;
            // When both fields are empty, the message joins the mode-specific prompt ("enter
            // login" or "enter phone") with "and password".
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
            {
                message = enterUsernameMessage+ " и пароль";
            }
            else if (string.IsNullOrEmpty(username))
            {
                message = enterUsernameMessage;
            }
            else if (string.IsNullOrEmpty(password))
            {
                message = "Введите пароль";
            }

            if (!string.IsNullOrEmpty(message))
            {
                Toast = Toast.MakeText(this, message, ToastLength.Long);
                Toast.Show();
                return;
            }
            // Only the username is lowercased; the password is sent unchanged.
            username = username?.ToLower();
   
            // An indeterminate progress dialog is shown and the controls are disabled, so a second
            // sign-in cannot start while this one runs.
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Пожалуйста, подождите...", "Авторизация",true);
            SwitchEnablingElements(false);
            new System.Threading.Thread(new ThreadStart(() =>
            {
                string errorMessage = null;
                try
                {
                    LocalUser client = WebService.Services.Login(username, password);
                   
                    if (client != null)
                    {
                        // The service reports failure through the token. "1" is shown as a
                        // possible lack of internet access and "2" as a wrong login or password.
                        // Any other token counts as success, and a null client also counts as
                        // wrong credentials.
                        if (client.Token == "1")
                        {
                            errorMessage = "Ошибка! Возможно, нет доступа в интернет";
                        }
                        else if(client.Token == "2")
                        {
                            errorMessage = "Неверный логин или пароль";
                        }
                        else
                        {
                            // On success errorMessage stays null, so the finally block only closes
                            // the dialog and leaves the controls disabled while LoginSucceeded
                            // navigates away.
                            RunOnUiThread(async () => await LoginSucceeded(client));
                        }
                    }
                    else
                    {
                        errorMessage = "Неверный логин или пароль";
                    }
                }
                catch (Exception e)
                {
                    errorMessage = "Неполадки на сервере или сервер недоступен. Сообщите, пожалуйста в поддержку";
                }
                finally
                {
                    // Runs for every outcome. The dialog is always closed, but the controls are
                    // re-enabled only when there is an error to show.
                    RunOnUiThread(() =>
                    {
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Toast = Toast.MakeText(this, errorMessage, ToastLength.Long);
                            Toast.Show();
                            SwitchEnablingElements(true);
                        }
                    });
                }
            })).Start();
        }

        /// <summary>
        /// Stores the user, then registers for notifications, then opens the current orders screen.
        /// Finish removes the login screen from the back stack.
        /// </summary>
        private async Task LoginSucceeded(LocalUser client)
        {
            AuthorizeHelper.Login(client);
            await FCM.NotificationService.RegisterNotHub();

            Intent intent = new Intent(this, typeof(CurrentOrdersActivity));
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Covers only these five controls; the phone field and the mode selectors stay enabled
        /// during sign-in.
        /// </summary>
        private void SwitchEnablingElements(bool enabled)
        {
            _login_btn.Enabled = enabled;
            _forgetPassButton.Enabled = enabled;
            _reg_btn.Enabled = enabled;
            _login.Enabled = enabled;
            _password.Enabled = enabled;
        }

        /// <summary>
        /// Fetches countries on the thread pool. Only a non-empty answer replaces _countrys, so a
        /// failed fetch leaves the previous list and selection in place. The flag and code views
        /// are updated on the UI thread, and the loader dialog appears only when showLoader is
        /// true.
        /// </summary>
        private async Task LoadMapCountry(bool showLoader)
        {
            ProgressDialog progressDialog = null;
            if (showLoader)
            {
                progressDialog = ProgressDialog.Show(this, "", "Пожалуйста, подождите...", true);
            }

            await Task.Run(() =>
            {
                var (answer, _) = WebService.WSRequestServices.GetCountries(true);
                if (answer != null && answer.Count > 0)
                {
                    _countrys = answer;
                    _indexSelectCountry = _countrys.FindIndex(c => c.Code == "RU");
                    var country = _countrys[_indexSelectCountry];
                    RunOnUiThread(() =>
                    {

                        _imgMapCode.SetImageResource(GetResourceIdMapCountry(country));
                        _phoneCode.SetText(GetCountryPhoneCode(country), TextView.BufferType.Normal);
                    });
                }
            });

            if (showLoader)
            {
                progressDialog.Dismiss();
            }
        }
       
        /// <summary>
        /// Makes sure countries are loaded (this time with a loader), then builds a new bottom
        /// sheet and number picker each time it opens. Its confirm button is routed to OnClick,
        /// which reads _numberPicker and dismisses _mBottomSheetDialog.
        /// </summary>
        private async void SelectCountry()
        {
            if (_countrys == null || _countrys.Count == 0)
            {
                await LoadMapCountry(true);
                if (_countrys == null || _countrys.Count == 0)
                {
                    Toast.MakeText(this, "Не удалось загрузить страны.", ToastLength.Long).Show();
                    return;
                }
            }

            _mBottomSheetDialog = new BottomSheetDialog(this);
            View sheetView = LayoutInflater.Inflate(Resource.Layout.select_city, null);
            
            _numberPicker = sheetView.FindViewById<NumberPicker>(Resource.Id.np_city);

            var btn_ok = sheetView.FindViewById<AppCompatTextView>(Resource.Id.ib_close_dialog);
            var strList = _countrys.Select(c => c.Name).ToList();

            if(_numberPicker != null)
            {
                _numberPicker.SetDisplayedValues(strList.ToArray());
                _numberPicker.MinValue = 0;
                // The picker range is 0 to Count-1, so with 8 countries the values run from 0 to 7
                // and line up with the list indices.
                _numberPicker.MaxValue = _countrys.Count - 1;
                // The picker opens on the country currently selected.
                _numberPicker.Value = _indexSelectCountry;
            }

            btn_ok.SetOnClickListener(this);

            _mBottomSheetDialog.SetContentView(sheetView);
            _mBottomSheetDialog.Show();
        }

        /// <summary>
        /// Maps a country code to its flag drawable. An unknown code returns 0, which is not a
        /// valid resource id.
        /// </summary>
        private int GetResourceIdMapCountry(Country country)
        {
            switch (country.Code)
            {
                case "AB": // Абхазия
                    return Resource.Drawable.country_1;
                case "AM": // Армения
                    return Resource.Drawable.country_2;
                case "BY": // Беларусь
                    return Resource.Drawable.country_3;
                case "CN": // Китай
                    return Resource.Drawable.country_4;
                case "DE": // Германия
                    return Resource.Drawable.country_5;
                case "KG": // Киргизия
                    return Resource.Drawable.country_6;
                case "KZ": // Казахстан
                    return Resource.Drawable.country_7;
                case "RU": // Россия
                    return Resource.Drawable.country_8;
            }
            return 0;
        }

        /// <summary>
        /// Gives the dial code shown beside the phone field. Codes not listed fall back to "+7".
        /// The result is only displayed and never sent with the username.
        /// </summary>
        private string GetCountryPhoneCode(Country country)
        {
            switch (country.Code)
            {
                case "AB": // Абхазия
                    return "+840";
                case "AM": // Армения
                    return "+374";
                case "BY": // Беларусь
                    return "+375";
                case "CN": // Китай
                    return "+86";
                case "DE": // Германия
                    return "+49";
                case "KG": // Киргизия
                    return "+996";
                case "KZ": // Казахстан
                    return "+7";
                case "RU": // Россия
                    return "+7";
            }
            return "+7";
        }
    }
}
