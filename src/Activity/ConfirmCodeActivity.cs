/*
 * Runs the screen where the user types a verification code for the client and debitor ids passed
 * in the launching intent, and can ask for a new code. LoadSyncElements finds the views, routes
 * both clickable views to this activity's OnClick, then reads the ids and leaves the screen if
 * either is missing. Each server call shows a blocking progress dialog, runs on a worker thread
 * through Task.Run, and returns its outcome to the UI thread as a toast. A confirmed code restarts
 * at LoginActivity with the task stack cleared. Every way back hides the soft keyboard first.
 */
using Android.App;
using RalmeFen.Activity.Supers;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Views.InputMethods;
using Shared.Responces;
using DalleVia.Models.Database;
using DalleVia.WebService;
using System.Linq;
using System.Threading.Tasks;
using Shared.Requests;
using Toast = Android.Widget.Toast;

namespace RalmeFen.Activity
{
    [Android.App.Activity(Theme = "@style/MyCustomTheme", Label = "RalmeFen", Icon = "@drawable/icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,WindowSoftInputMode = SoftInput.AdjustPan)]
    public class ConfirmCodeActivity : ReturnActivity, View.IOnClickListener
    {
        private AppCompatTextView _sendNewCode;
        private AppCompatButton _confirmButton;
        /// <summary>
        /// Holds -1 when the intent lacks the "client_id" extra, and InitData then leaves the
        /// screen; the same holds for _debitorId.
        /// </summary>
        private int             _clientId;
        private int             _debitorId;
        private InputWithCleverKeyboard _txtParam;

        protected override int ResourceId => Resource.Layout.ConfirmCodeActivityLayout;
        protected override string TitleBar => "Проверочный код";

        protected override void LoadSyncElements()
        {
            // InitListener calls methods on the fields InitControls fills, so the two must run in
            // this order.
            base.LoadSyncElements();
            // Keeps the keyboard closed when the screen opens, even though the code field is
            // present.
            Window.SetSoftInputMode( SoftInput.StateHidden );
            InitControls();
            InitListener();
            InitData();
        }

        private void InitControls()
        {
            _sendNewCode = FindViewById< AppCompatTextView >( Resource.Id.appCompatTextView24 );
            _txtParam = FindViewById< InputWithCleverKeyboard >( Resource.Id.txtParamConfirm );
            _confirmButton = FindViewById< AppCompatButton >( Resource.Id.btnConfrim );
        }

        private void InitListener()
        {
            _sendNewCode.SetOnClickListener( this );
            _confirmButton.SetOnClickListener( this );
        }

        /// <summary>
        /// Both ids must be present; -1 is the default used to tell that an extra was not supplied.
        /// </summary>
        private void InitData()
        {
            if ( Intent == null )
            {
                // The return matters because the Intent reads below would fail on a null Intent.
                OnBackPressed();
                return;
            }

            _clientId = Intent.GetIntExtra( "client_id", -1 );
            _debitorId = Intent.GetIntExtra( "debitor_id", -1 );

            if ( _clientId == -1 || _debitorId == -1 )
            {
                OnBackPressed();
            }
        }

        /// <summary>
        /// The method is async void because the listener interface cannot await it; the view id
        /// picks the action, and any other id is ignored.
        /// </summary>
        public async void OnClick( View v )
        {
            switch ( v.Id )
            {
                case Resource.Id.btnConfrim:
                    await SendConfirmCode();
                    break;
                case Resource.Id.appCompatTextView24:
                    await SendNewConfirmCode();
                    break;
            }
        }

        public static void HideKeyboard( Android.App.Activity activity )
        {
            InputMethodManager imm = ( InputMethodManager ) activity.GetSystemService( Context.InputMethodService );
            // When nothing has focus, a new View stands in so the call below has an object to ask
            // for a window token.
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
        /// Picks one toast from the reply. A non-blank server Message wins. Otherwise, on a reply
        /// without Error, validation messages are joined. Anything else shows a generic support
        /// message.
        /// </summary>
        private async Task SendNewConfirmCode()
        {
            ProgressDialog progressDialog = ProgressDialog.Show( this, "", "Пожалуйста, подождите...", true );
            await Task.Run( () =>
            {
                var result = WSRequestServices.ConfirmRepeatPassword( new ConfirmRepeatRequest() { ClientId = _clientId, DebitorId = _debitorId }, true );
                RunOnUiThread( () =>
                {
                    if ( result.Response != null && !string.IsNullOrWhiteSpace( result.Response.Message ) )
                    {
                        Toast.MakeText( this, result.Response.Message, ToastLength.Short ).Show();
                        return;
                    }
                    if ( result.Error == null && result.Response != null )
                    {
                        if ( result.Response.Validate?.Count > 0 )
                        {
                            // Flattens every validation list into one string with a space after
                            // each entry. For example, {"a": ["x", "y"], "b": ["z"]} becomes "x y
                            // z ", in the dictionary's key order.
                            string message = result.Response.Validate.Keys.Aggregate(
                                string.Empty,
                                ( errorsText, validKey ) => result.Response.Validate[ validKey ].Aggregate( errorsText, ( text, validError ) => text + validError + " " ) );

                            RunOnUiThread( () =>
                            {
                                Toast = Toast.MakeText( this, message, ToastLength.Long );
                                Toast.Show();
                            } );
                            return;
                        }
                    }

                    Toast.MakeText( this, "Неизвестная ошибка. Сообщите, пожалуйста в поддержку", ToastLength.Short ).Show();
                } );
            } );
            // Runs after the worker task finishes, so the dialog stays up for the whole server
            // round trip.
            progressDialog.Dismiss();
        }

        private async Task SendConfirmCode()
        {
            // A blank code is rejected here with a toast and never reaches the server.
            if ( string.IsNullOrWhiteSpace( _txtParam.Text ) || string.IsNullOrEmpty( _txtParam.Text ) )
            {
                Toast.MakeText( this, "Проверочный код введен неправильно", ToastLength.Short ).Show();
                return;
            }

            ProgressDialog progressDialog = ProgressDialog.Show( this, "", "Пожалуйста, подождите...", true );
            await Task.Run( () =>
            {
                (StatusMessageResponse Response, Error Error) result = WSRequestServices.ConfirmPassword( new ConfirmRegistryRequest
                                                                                                         {
                                                                                                             ConfirmCode = _txtParam.Text,
                                                                                                             ClientId = _clientId,
                                                                                                             DebitorId = _debitorId
                                                                                                         }, true );

                RunOnUiThread( () =>
                               {
                                   // Success needs a reply with Status true, no Error, and a null
                                   // Validate map; an empty but non-null map does not count.
                                   if ( result.Response != null && result.Response.Status && result.Error == null && result.Response.Validate == null )
                                   {
                                       Toast.MakeText( this, "Регистрация подтверждена успешно", ToastLength.Short ).Show();
                                       Intent intent = new Intent( this, typeof( LoginActivity ) );
                                       // ClearTask together with NewTask empties the back stack,
                                       // so back from LoginActivity cannot return to this screen.
                                       intent.SetFlags( ActivityFlags.ClearTask | ActivityFlags.NewTask );
                                       StartActivity( intent );
                                       return;
                                   }

                                   // When there is no transport error, validation messages are
                                   // joined the same way as in SendNewConfirmCode.
                                   if ( result.Error == null )
                                   {
                                       if ( result.Response?.Validate?.Count > 0 )
                                       {
                                           string message = result.Response.Validate.Keys.Aggregate( string.Empty,
                                                                                                     ( errorsText, validKey )
                                                                                                         => result.Response.Validate[ validKey ].Aggregate( errorsText, ( text, validError ) => text + validError + " " ) );

                                           RunOnUiThread( () =>
                                                          {
                                                              Toast = Toast.MakeText( this, message, ToastLength.Long );
                                                              Toast.Show();
                                                          } );

                                           return;
                                       }
                                   }

                                   // Covers a reply with Status false and no validations, a null
                                   // reply, or any Error.
                                   Toast.MakeText( this, "Ошибка проверочный код неверен", ToastLength.Short ).Show();
                               } );
            } );
            progressDialog.Dismiss();
        }
    }
}
