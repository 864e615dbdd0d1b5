/*
 * When Firebase refreshes the instance token, re-registers for push only if a user is signed in.
 */
using Android.App;
using Firebase.Iid;
using DalleVia.Helpers;

namespace RalmeFen.FCM
{
    [Service(Enabled = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            SendRegistrationToServer(refreshedToken);
        }

        public void SendRegistrationToServer(string token)
        {
            var user = AuthorizeHelper.GetCurrentUser();

            if (user != null)
            {
                // RegisterNotHub fetches the current token itself, so the token argument is not
                // used here.
                FCM.NotificationService.RegisterNotHub();
            }
        }
    }

}
