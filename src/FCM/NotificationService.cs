/*
 * Registers the device's Firebase token with the server and keeps the last registered token in the
 * local database, so that a changed token can be unregistered first. UnregisterNotHub deletes the
 * Firebase instance id and clears the stored tokens. Both methods run their blocking work inside
 * Task.Run. Registration also reports the token to crash analytics and resolves to true only when
 * the server call returns true.
 */
using Android.Content;
using Android.Gms.Extensions;
using Android.Support.V4.App;
using Firebase.Iid;
using Microsoft.AppCenter.Crashes;
using Shared;
using Shared.Models;
using Shared.Models.Notification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalleVia.Models.Database;
using DalleVia.WebService;
using static Android.Support.V4.App.NotificationCompat;

namespace RalmeFen.FCM
{
    public static class NotificationService
    {
        public static async Task<bool> RegisterNotHub()
        {
            ILocalDb localDb = CommonDb.GetDb();
            var firebaseToken = FirebaseInstanceId.Instance.Token;

            // The cached Token can be empty before Firebase has issued one, so the id is requested
            // asynchronously; a failure is only written to the console and leaves the token empty.
            if (string.IsNullOrEmpty(firebaseToken))
            {
                try
                {
                    var tokenResult = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
                    firebaseToken = tokenResult?.Token;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            // The token is split into a 75-character head and the rest, sent as two separate
            // crash-report properties.
            var token1 = firebaseToken?.Substring(0, 75);
            var token2 = firebaseToken?.Substring(75);

            if (!string.IsNullOrEmpty(firebaseToken))
            {
                var ex = new NullReferenceException();

                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "token1", token1 ?? "" },
                    { "token2", token2 ?? "" }
                });

                return await Task.Run(() =>
               {
                   try
                   {
                       var pushIdModel = localDb.GetItemPush();
                       var lastPushId = pushIdModel?.PushId;

                       // Only a stored token that differs from the current one is unregistered; a
                       // first registration, with nothing stored, skips this step.
                       if (!string.IsNullOrEmpty(lastPushId) && lastPushId != firebaseToken)
                       {
                           WSRequestServices.UnregistrPushes(DalleViaContext.DeviceId, 0, lastPushId);
                       }

                       // Deleting everything before saving means at most one push id stays stored.
                       localDb.DeleteAllPushIdModel();
                       localDb.SaveItem(new PushIdModel() { PushId = firebaseToken });

                       return WSRequestServices.RegistrPushes(DalleViaContext.DeviceId, 0, firebaseToken);
                   }
                   catch (Exception e)
                   {
                       Console.WriteLine(e);
                       // Any local-database or server exception yields false instead of faulting
                       // the task.
                       return false;
                   }
               });
            }
            else
            {
                var ex = new NullReferenceException();
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "token", "NullOrEmpty" }
                });
            }


            return false;
        }

        public static async Task UnregisterNotHub(int os, Context context)
        {
            ILocalDb localDb = CommonDb.GetDb();
            FirebaseInstanceId instanceId = FirebaseInstanceId.Instance;
            var firebaseToken = instanceId.Token;

            if (!(string.IsNullOrEmpty(firebaseToken)))
            {
                // Nothing is deleted unless the local database returns an item from GetItem.
                if (CommonDb.GetDb().GetItem() != null)
                {
                    await Task.Run(() =>
                   {
                       try
                       {
                           // DeleteInstanceId blocks on a network call, which is why it runs
                           // inside Task.Run; the stored ids are cleared only if it does not
                           // throw.
                           instanceId.DeleteInstanceId();
                           localDb.DeleteAllPushIdModel();
                       }
                       catch (Exception e)
                       {
                           Console.WriteLine(e);
                       }
                   });
                }
            }
        }
    }
}
