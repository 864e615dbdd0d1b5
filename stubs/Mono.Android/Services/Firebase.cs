// Stand-in for Firebase (FirebaseApp, Firebase.Iid, Firebase.Messaging) and the Play services Task it answers with: a 152-character token kept for the data folder.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Firebase
{
    public sealed class FirebaseOptions : Java.Lang.Object
    {
        internal string ApplicationId;

        public sealed class Builder : Java.Lang.Object
        {
            readonly FirebaseOptions _options = new FirebaseOptions();
            public Builder SetApplicationId(string applicationId) { _options.ApplicationId = applicationId; return this; }
            public FirebaseOptions Build() => _options;
        }
    }

    public sealed class FirebaseApp : Java.Lang.Object
    {
        /// <summary>
        /// Every call ignores its arguments and returns a new app, whereas Firebase keeps one app
        /// per name and throws when a name is initialized twice.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options, string name) => new FirebaseApp();
    }
}

namespace Firebase.Iid
{
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        const string Key = "token";

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        static Android.Content.ISharedPreferences Store => Phone.SharedPreferences.Get("com.google.android.gms.appid");

        public string Token
        {
            get
            {
                var token = Store.GetString(Key, null);
                // The token is made locally from a hash of the data folder's full path and kept in
                // preferences, so it stays the same for that folder, whereas Firebase gets its
                // token from Google's servers.
                if (token == null) Store.Edit().PutString(Key, token = Make(System.IO.Path.GetFullPath(Phone.Device.DataDir))).Commit();
                return token;
            }
        }

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.Task(new InstanceIdResult(Token));

        public void DeleteInstanceId() => DeviceRenew();

        internal static string DeviceRenew()
        {
            var token = Make(Guid.NewGuid().ToString());
            Store.Edit().PutString(Key, token).Commit();
            return token;
        }

        static string Make(string seed)
        {
            var sb = new StringBuilder();
            for (var i = 0; sb.Length < 160; i++)
                sb.Append(Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(seed + "#" + i))).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
            var s = sb.ToString();
            return s.Substring(0, 22) + ":APA91b" + s.Substring(22, 123);
        }
    }

    public interface IInstanceIdResult
    {
        string Token { get; }
    }

    sealed class InstanceIdResult : Java.Lang.Object, IInstanceIdResult
    {
        internal InstanceIdResult(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        internal RemoteMessage(Notification notification, IDictionary<string, string> data) { _notification = notification; Data = data; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result) { Result = result; }
        public Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : class
            => System.Threading.Tasks.Task.FromResult(task.Result as TResult);
    }
}
