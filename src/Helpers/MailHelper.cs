/*
 * Starts a plain-text send intent with the address as the recipient. Without a chooser, Android
 * picks the handling app or asks the user.
 */
using Android.Content;

namespace RalmeFen.Helpers
{
    public static class MailHelper
    {
        public static void Send(Context context, string email)
        {
            Intent emailIntent = new Intent(Intent.ActionSend);
            emailIntent.SetType("text/plain");
            emailIntent.PutExtra(Intent.ExtraEmail, new string[] { email });
            context.StartActivity(emailIntent);
        }

    }
}
