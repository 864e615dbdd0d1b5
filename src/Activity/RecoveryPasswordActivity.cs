/*
 * Runs the password-reset screen, where the user names the account either by phone number with a
 * country dial code or by login/email text. On start it finds the views, wires clicks, sets phone
 * mode as the default, and then fetches the country list from the server to show the preselected
 * country's map and code. OnClick switches between the two input modes, opens a bottom-sheet
 * country picker, applies the picked country, or sends the reset request. _countrys and
 * _indexSelectCountry are the shared state. LoadMapCountry and the picker write them, and
 * ResetPassword reads them to build the phone request. Server calls run on worker threads, and all
 * view updates and toasts go through RunOnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using RalmeFen.Activity.Supers;
using Android.Content;
using Android.Views;
using Android.Widget;
using DalleVia.WebService;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views.InputMethods;
using Shared.Models.Common;
using Shared.Responces;
using Shared.Requests;
using DalleVia.Models.Database;

namespace RalmeFen.Activity
{
    [ Android.App.Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan) ]
    public class RecoveryPasswordActivity : ReturnActivity, View.IOnClickListener
    {
        private AppCompatRadioButton _phoneCheck;
        private AppCompatRadioButton _loginCheck;
        private AppCompatButton _resetButton;
        private AppCompatTextView _phoneCheckTitle;
        private AppCompatTextView _loginCheckTitle;
        private LinearLayout _loginBlock;
        private LinearLayout _phoneBlock;
        private InputWithCleverKeyboard _txtParamEmail;
        private EditText _txtParamPhone;
        private RelativeLayout _phoneContainer;
        /// <summary>
        /// Stays null until LoadMapCountry receives a non-empty list; SelectCountry does nothing
        /// while it is null or empty.
        /// </summary>
        private List< Country > _countrys;
        /// <summary>
        /// An index into _countrys; it is set from the "RU" lookup at load and from the picker's
        /// value on close.
        /// </summary>
        private int _indexSelectCountry;
        private AppCompatImageView _imgMapCode;
        private AppCompatTextView _phoneCode;
        /// <summary>
        /// The sheet and the picker are rebuilt on each SelectCountry call; the btn_close case
        /// reads the picker that is current at that moment.
        /// </summary>
        private BottomSheetDialog _mBottomSheetDialog;
        private NumberPicker _numberPicker;
        private LinearLayout _phoneCodeSelect;

        /// <summary>
        /// Selects which of the two text fields ResetPassword checks for blank input.
        /// </summary>
        public enum TypeInput
        {
            Email,
            Phone
        }

        protected override int ResourceId => Resource.Layout.RecoveryPassActivityLayout;
        protected override string TitleBar => "Cбросить пароль";

        /// <summary>
        /// LoadMapCountry is awaited last because it writes to _imgMapCode and _phoneCode, which
        /// InitControls must have found first.
        /// </summary>
        protected override async void LoadSyncElements()
        {
            base.LoadSyncElements();
            Window.SetSoftInputMode( SoftInput.StateHidden );
            InitControls();
            InitListener();
            InitDefaultData();
            await LoadMapCountry();
        }

        private void InitControls()
        {
            _phoneCheck = FindViewById< AppCompatRadioButton >( Resource.Id.checkRecoveryPhoneClient );
            _loginCheck = FindViewById< AppCompatRadioButton >( Resource.Id.checkRecoveryLoginClient );
            _phoneCheckTitle = FindViewById< AppCompatTextView >( Resource.Id.checkRecoveryPhoneClientTitle );
            _loginCheckTitle = FindViewById< AppCompatTextView >( Resource.Id.checkRecoveryLoginClientTitle );
            _txtParamEmail = FindViewById< InputWithCleverKeyboard >( Resource.Id.txtLoginRecovery );
            _txtParamPhone = FindViewById< EditText >( Resource.Id.txtPhoneRecovery );
            _resetButton = FindViewById< AppCompatButton >( Resource.Id.btnSaveNewPasssword );
            _loginBlock = FindViewById< LinearLayout >( Resource.Id.linearLayout19 );
            _phoneBlock = FindViewById< LinearLayout >( Resource.Id.linearLayout20 );
            _phoneContainer = FindViewById< RelativeLayout >( Resource.Id.phoneContainer );
            _imgMapCode = FindViewById< AppCompatImageView >( Resource.Id.imageView3 );
            _phoneCode = FindViewById< AppCompatTextView >( Resource.Id.phoneCodeField );
            _phoneCodeSelect = FindViewById< LinearLayout >( Resource.Id.phoneCodeSelect );
        }

        private void InitListener()
        {
            _phoneCheck.SetOnClickListener( this );
            _loginCheck.SetOnClickListener( this  );
            _phoneBlock.SetOnClickListener( this ) ;
            _loginBlock.SetOnClickListener( this ) ;
            _resetButton.SetOnClickListener( this );
            _phoneCodeSelect.SetOnClickListener( this );
        }

        private void InitDefaultData()
        {
            // Puts the views in the same state as the phone branch of OnClick, so the screen opens
            // in phone mode.
            _phoneCheck.Checked = true;
            _loginCheckTitle.Enabled = false;
            _txtParamPhone.SetHint( Resource.String.SignUpActivity_Phone );
            _txtParamPhone.InputType = InputTypes.ClassPhone;
            _txtParamEmail.Visibility = ViewStates.Gone;
            Type = TypeInput.Phone;
        }

        /// <summary>
        /// Only the validation in ResetPassword uses this; the request fields are chosen by the
        /// radio buttons' Checked states.
        /// </summary>
        private TypeInput Type { get; set; }


        public async void OnClick( View v )
        {
            switch (v.Id)
            {
                // The radio button and the row around it both switch to phone mode, and each
                // switch clears the field for the mode being entered.
                case Resource.Id.checkRecoveryPhoneClient:
                case Resource.Id.linearLayout20:
                    Type = TypeInput.Phone;
                    _phoneContainer.Visibility = ViewStates.Visible;
                    _txtParamEmail.Visibility = ViewStates.Gone;
                    _txtParamPhone.SetText( "", TextView.BufferType.Normal );
                    _phoneCheck.Checked = true;
                    _loginCheck.Checked = false;
                    _phoneCheckTitle.Enabled = true;
                    _loginCheckTitle.Enabled = false;
                    _txtParamPhone.SetHint( Resource.String.SignUpActivity_Phone );
                    _txtParamPhone.InputType = InputTypes.ClassPhone;
                    break;
                // Email mode hides the whole phone container, dial-code selector included, and
                // gives the email field an email-address input type.
                case Resource.Id.checkRecoveryLoginClient:
                case Resource.Id.linearLayout19:
                    Type = TypeInput.Email;
                    _phoneContainer.Visibility = ViewStates.Gone;
                    _txtParamEmail.Visibility = ViewStates.Visible;
                    _txtParamEmail.SetText( "", TextView.BufferType.Normal );
                    _phoneCheck.Checked = false;
                    _loginCheck.Checked = true;
                    _phoneCheckTitle.Enabled = false;
                    _loginCheckTitle.Enabled = true;
                    _txtParamEmail.SetHint( Resource.String.RecoveryPasswordActivity_EmailTips );
                    _txtParamEmail.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                    break;
                case Resource.Id.btnSaveNewPasssword:
                    await ResetPassword();
                    break;
                case Resource.Id.phoneCodeSelect:
                    SelectCountry();
                    break;
                // The picker's Value is the index of the chosen country, because SelectCountry
                // fills it from _countrys in list order over the range 0..Count-1. Storing it in
                // _indexSelectCountry makes the next request send that country's dial code and
                // makes the picker reopen on it.
                case Resource.Id.btn_close:
                    int selectValueIndex = _indexSelectCountry = _numberPicker.Value;
                    Country country = _countrys[selectValueIndex];
                    _imgMapCode.SetImageResource( GetResourceIdMapCountry( country ) );
                    _phoneCode.Text = GetCountryPhoneCode( country );
                    _mBottomSheetDialog.Dismiss();
                    break;
            }
        }

        /// <summary>
        /// Validates the field for the current Type. The error label follows _phoneCheck, which the
        /// mode switches keep in step with Type.
        /// </summary>
        private async Task ResetPassword()
        {
            if ( ( Type == TypeInput.Email && ( String.IsNullOrEmpty( _txtParamEmail.Text ) || String.IsNullOrWhiteSpace( _txtParamEmail.Text ) ) ) ||
                 ( Type == TypeInput.Phone && ( String.IsNullOrEmpty( _txtParamPhone.Text ) || String.IsNullOrWhiteSpace( _txtParamPhone.Text ) ) ) )
            {
                // Only the input mode decides this label; the request text is never shown in it.
                String viewInput = _phoneCheck.Checked ? "Телефон" : "Логин";
                Toast.MakeText( this, $"{viewInput} введен неправильно", ToastLength.Short ).Show();
                return;
            }

            ProgressDialog progressDialog = ProgressDialog.Show( this, "", "Пожалуйста, подождите...", true );
            await Task.Run( () =>
            {
                // error stays empty on every early return, so the finally block then only closes
                // the dialog and shows no extra toast.
                String error = String.Empty;
                // Only the active mode's value is sent and the other is null. In phone mode, Code
                // is the selected country's Phone_dial_code from the server list, not the display
                // text from GetCountryPhoneCode.
                try
                {
                    (StatusMessageResponse Response, Error Error) result = WSRequestServices.ForgotPassword( new ForgoutPasswordRequest()
                                                                                                             {
                                                                                                                 Email = _loginCheck.Checked ? _txtParamEmail.Text : null,
                                                                                                                 Phone = _phoneCheck.Checked ? _txtParamPhone.Text : null,
                                                                                                                 Code = _phoneCheck.Checked ? _countrys[ _indexSelectCountry ]?.Phone_dial_code : null
                                                                                                             }, true );

                    // Closes the dialog as soon as the reply arrives, before the reply is
                    // examined.
                    RunOnUiThread( () =>
                                   {
                                       progressDialog.Hide();
                                       progressDialog.Dismiss();
                                   } );

                    // A non-blank server message is shown and the screen is left; this branch runs
                    // even when Error is set.
                    if ( result is
                        { Response:
                          {
                              Message: { } message
                          } }
                        && !String.IsNullOrEmpty( message ) && !String.IsNullOrWhiteSpace( message ) )
                    {
                        RunOnUiThread( () =>
                                       {
                                           Toast = Toast.MakeText( this, message, ToastLength.Long );
                                           Toast.Show();
                                           OnBackPressed();
                                       } );

                        return;
                    }

                    // Validation lists are joined into one string, for example {"phone": ["x"],
                    // "code": ["y", "z"]} becomes "x y z ".
                    if ( result is { Response: not null, Error: null } )
                    {
                        if ( result.Response.Validate?.Count > 0 )
                        {
                            var validate = result.Response.Validate.Keys.Aggregate( string.Empty,
                                                                             ( errorsText, validKey )
                                                                                 => result.Response.Validate[ validKey ].Aggregate( errorsText,
                                                                                                                                    ( text, validError )
                                                                                                                                        => text + validError + " " ) );

                            RunOnUiThread( () =>
                                           {
                                               Toast = Toast.MakeText( this, validate, ToastLength.Long );
                                               Toast.Show();
                                           } );

                            return;
                        }
                    }

                    // Reached when the reply has no message and no validations, including when
                    // Error is set.
                    error = "Неизвестная ошибка. Сообщите, пожалуйста в поддержку";
                }
                catch ( Exception )
                {
                    // Catches any exception thrown while building the request, calling the server,
                    // or examining the reply on the worker thread.
                    error = "Неполадки на сервере или сервер недоступен. Сообщите, пожалуйста в поддержку";
                }
                finally
                {
                    // Runs on every path, so the dialog is always closed; a toast appears only
                    // when one of the two error texts was set.
                    RunOnUiThread( () =>
                                   {
                                       progressDialog.Hide();
                                       progressDialog.Dismiss();
                                       if ( string.IsNullOrEmpty( error ) || String.IsNullOrWhiteSpace( error ) )
                                           return;
                                       Toast = Toast.MakeText( this, error, ToastLength.Long );
                                       Toast.Show();
                                   } );
                }
            } );
        }

        public static void HideKeyboard( Android.App.Activity activity )
        {
            InputMethodManager imm = ( InputMethodManager ) activity.GetSystemService( Context.InputMethodService );
            View view = activity.CurrentFocus ?? new View( activity );
            imm.HideSoftInputFromWindow( view.WindowToken, HideSoftInputFlags.None );
        }

        public override void OnBackPressed()
        {
            HideKeyboard( this );
            base.OnBackPressed();
        }

        public override void ProgrammingBackButton()
        {
            HideKeyboard( this );
            base.ProgrammingBackButton();
        }

        /// <summary>
        /// Fetches the country list under a progress dialog. A null or empty reply leaves _countrys
        /// unset and the map and code views unchanged, which also keeps the picker disabled.
        /// </summary>
        private async Task LoadMapCountry()
        {
            ProgressDialog progressDialog = ProgressDialog.Show( this, "", "Пожалуйста, подождите...", true );
            await Task.Run( () =>
                            {
                                ( List< Country > Response, Error Error ) countrys = WSRequestServices.GetCountries( true );
                                if ( countrys.Response == null || countrys.Response.Count <= 0 )
                                    return;
                                _countrys = countrys.Response;
                                // Preselects the entry whose Code is "RU" as the default country.
                                _indexSelectCountry = _countrys.FindIndex( c => c.Code == "RU" );
                                Country country = _countrys[ _indexSelectCountry ];
                                // The list lookup stays on the worker thread, and only the view
                                // writes go back to the UI thread.
                                RunOnUiThread( () =>
                                               {
                                                   _imgMapCode.SetImageResource( GetResourceIdMapCountry( country ) );
                                                   _phoneCode.SetText( GetCountryPhoneCode( country ), TextView.BufferType.Normal );
                                               } );
                            } );
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Builds a new bottom sheet each time it opens. The picker lists country names in the same
        /// order as _countrys, so a picker index is a list index. For 8 countries, the range is
        /// 0..7 and the picker starts on the current selection.
        /// </summary>
        private void SelectCountry()
        {
            if ( _countrys == null || _countrys.Count == 0 )
                return;
            _mBottomSheetDialog = new BottomSheetDialog( this );
            View view = LayoutInflater.Inflate( Resource.Layout.CountrySelect, null );
            _numberPicker = view.FindViewById< NumberPicker >( Resource.Id.picker );
            AppCompatTextView btnClose = view.FindViewById< AppCompatTextView >( Resource.Id.btn_close );
            List< String > names = _countrys.Select( c => c.Name ).ToList();

            if ( _numberPicker != null )
            {
                _numberPicker.SetDisplayedValues( names.ToArray() );
                _numberPicker.MinValue = 0;
                _numberPicker.MaxValue = _countrys.Count - 1;
                _numberPicker.Value = _indexSelectCountry;
            }

            // Routes the close tap to OnClick, whose btn_close case applies the pick and dismisses
            // the sheet.
            btnClose.SetOnClickListener( this );
            _mBottomSheetDialog.SetContentView( view );
            _mBottomSheetDialog.Show();
        }

        /// <summary>
        /// Maps a country Code to its map drawable; any code not listed returns 0.
        /// </summary>
        private int GetResourceIdMapCountry( Country country )
        {
            switch ( country.Code )
            {
                case "AB": return Resource.Drawable.hmAB;
                case "AM": return Resource.Drawable.hmAM;
                case "BY": return Resource.Drawable.hmBY;
                case "CN": return Resource.Drawable.hmCN;
                case "DE": return Resource.Drawable.hmDE;
                case "KG": return Resource.Drawable.hmKG;
                case "KZ": return Resource.Drawable.hmKZ;
                case "RU": return Resource.Drawable.hmRU;
                default:   return 0;
            }
        }

        /// <summary>
        /// Gives the dial-code text shown next to the phone field for a country Code. Unlisted
        /// codes fall back to the same text as "RU" and "KZ", and this text is only displayed,
        /// never sent.
        /// </summary>
        private String GetCountryPhoneCode( Country country )
        {
            switch ( country.Code )
            {
                case "AB": return "+840";
                case "AM": return "+374";
                case "BY": return "+375";
                case "CN": return "+86";
                case "DE": return "+49";
                case "KG": return "+996";
                case "KZ": return "+7";
                case "RU": return "+7";
                default:   return "+7";
            }
        }
    }
}
