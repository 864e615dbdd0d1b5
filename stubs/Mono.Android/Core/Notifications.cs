// Stand-in for Android.App notifications (Notification, Channel, Manager, PendingIntent) and Support's NotificationCompat: kept and printed.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
    public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    [System.Flags]
    public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }

    [System.Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728 }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text, ChannelId;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        internal readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        internal readonly List<(int id, Notification notification)> Shown = new List<(int, Notification)>();

        public static NotificationManager FromContext(Context context) => Instance;

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        /// <summary>
        /// Replacing an earlier notification with the same id works as on Android, but the tag is
        /// not supported and each notice is also printed through Phone.Device.Print.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            Shown.RemoveAll(n => n.id == id);
            Shown.Add((id, notification));
            Phone.Device.Print($"notification: {notification.Title} | {notification.Text}");
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }

        /// <summary>
        /// The context, request code and flags are ignored and a new object is always returned. On
        /// Android, NoCreate can give null and a matching pending intent can be reused.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification _n = new Android.App.Notification();

            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            /// <summary>
            /// Priority, icons and defaults are accepted and dropped. Build returns the same
            /// Notification every time, where Android's builder makes a new one.
            /// </summary>
            public Builder SetPriority(int priority) => this;
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetDefaults(int defaults) => this;
            public Android.App.Notification Build() => _n;
        }
    }
}
