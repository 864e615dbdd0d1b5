/*
 * Picks the local store by Android version: LocalDbAndroid from API 24 (N), otherwise LocalDb.
 */
using Android.OS;
using Shared.Models;
using RalmeFen.Models;

namespace DalleVia.Models.Database
{
    public static class CommonDb
    {
        public static ILocalDb GetDb()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.N ? LocalDbAndroid.Instance : LocalDb.Instance;
        }
    }
}
