/*
 * Handles incoming push messages. It takes the title and body from the notification payload, or
 * from data keys if there is none, and posts a local notification that opens the current orders
 * screen. It then reports receipt to a webhook URL when the message carries one.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Firebase.Messaging;
using System;
using RalmeFen.Activity;
using Android;
using DalleVia.WebService;

namespace RalmeFen.FCM
{
    [Service(Enabled = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            RemoteMessage.Notification messageNotification = message.GetNotification();

            var title = "";
            var text = "";

            // A notification payload takes priority. Data-only messages carry "title" and "body"
            // keys, and TryGetValue leaves the variable null when a key is missing.
            if (messageNotification != null)
            {
                text = messageNotification.Body;
                title = messageNotification.Title;
            }
            else
            {
                message.Data.TryGetValue("title", out title);
                message.Data.TryGetValue("body", out text);
            }

            SendNotification(title, text);

            message.Data.TryGetValue("webhookUrl", out string webhookUrl);

            // Only messages whose data holds a non-blank webhookUrl trigger the receipt report,
            // and only after the local notification has been posted.
            if (!string.IsNullOrWhiteSpace(webhookUrl))
            {
                WSRequestServices.TrySendAboutPushReceived(webhookUrl);
            }
        }

        private void SendNotification(string messageTitle, string messageBody)
        {
            // A random id means a new notification usually does not replace an earlier one.
            Random random = new Random(DateTime.Now.Millisecond);
            int notificationId = random.Next();
            var intent = new Intent(this, typeof(CurrentOrdersActivity));
            // ClearTop closes any activities above an existing CurrentOrdersActivity.
            intent.AddFlags(ActivityFlags.ClearTop);

            // OneShot lets this pending intent be used only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0 /* Request code */, intent, PendingIntentFlags.OneShot);

            // The channel id must match a channel that has already been created, or Android 8 and
            // later will not show the notification.
            var notificationBuilder = new NotificationCompat.Builder(this, SplashScreenActivity.CHANNEL_ID)
                .SetContentTitle(messageTitle)
                .SetContentText(messageBody)
                .SetPriority((int)NotificationPriority.Default)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetSmallIcon(Resource.Drawable.white_logo_small)
                .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.white_logo))
                .SetDefaults((int)NotificationDefaults.All);

            var notificationManager = NotificationManager.FromContext(this);

            if (notificationManager != null)
            {
                notificationManager.Notify(notificationId, notificationBuilder.Build());
            }
        }
    }
}
