// Stand-in for Microsoft.AppCenter (AppCenter, Analytics, Crashes) and Gcm.Client: they print what they are given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Only prints the secret and service names, unlike AppCenter.Start, which configures the
        /// SDK and starts those services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) =>
            Phone.Device.Print($"appcenter: start {appSecret} {string.Join(", ", services.Select(s => s.Name))}");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Phone.Device.Print($"appcenter: error {exception.GetType().FullName}: {exception.Message}"
                + (properties == null ? "" : " {" + string.Join("; ", properties.Select(p => p.Key + "=" + p.Value)) + "}"));
    }
}

namespace Gcm.Client
{
    public static class GcmClient
    {
        public static void UnRegister(Android.Content.Context context) => Phone.Device.Print("gcm: unregister");
    }
}
