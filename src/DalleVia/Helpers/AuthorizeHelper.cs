/*
 * Tracks the signed-in account only through the LocalUser rows of the store that CommonDb.GetDb
 * picks: a stored user means logged in, and its Token is the current token. Login replaces any
 * stored users with the new one. LogOut first asks the server to drop this device's push
 * registration, then deletes users and debitor data.
 */
using System.Linq;
using DalleVia.Models;
using DalleVia.Models.Database;
using DalleVia.WebService;

namespace DalleVia.Helpers
{
    public static class AuthorizeHelper
    {
        public static bool IsLogin()
        {
            var currentDb = CommonDb.GetDb();
            var localUser = currentDb.GetItem();
            return localUser != null;
        }

        public static LocalUser GetCurrentUser()
        {
            var currentDb = CommonDb.GetDb();
            return currentDb.GetItem();
        }

        public static string GetCurrentToken()
        {
            var user = GetCurrentUser();
            return user?.Token;
        }

        public static ServerAnswer CheckCurrentUser()
        {
            var user = GetCurrentUser();
            // No stored user maps to TokenExpired; the token value itself is not checked here.
            return user != null ? ServerAnswer.Success : ServerAnswer.TokenExpired;
        }

        public static async void Login(LocalUser localUser)
        {
            var currentDb = CommonDb.GetDb();
            var users = currentDb.GetItems().ToList();
            // Deleting every existing row first leaves at most one user, so GetItem returns the
            // one just saved.
            foreach (var user in users)
                currentDb.DeleteItem(user.Id);

            currentDb.SaveItem(localUser);
        }

        public static void LogOut(int device = 0)
        {
            UnregistrPushes(device);
            ClearUserData();
        }

        public static void UnregistrPushes(int device)
        {
            var db = CommonDb.GetDb();
            var pushId = db.GetItemPush()?.PushId;
            // Skipped when no PushIdModel row exists or its PushId is empty; the stored push row
            // itself is left in place.
            if (!string.IsNullOrEmpty(pushId))
            {
                WSRequestServices.UnregistrPushes(Shared.DalleViaContext.DeviceId, device, pushId);
            }
        }

        public static void ClearUserData()
        {
            var currentDb = CommonDb.GetDb();
            var users = currentDb.GetItems().ToList();
            foreach (var user in users)
                currentDb.DeleteItem(user.Id);

            currentDb.DeleteCurrentDebitor();
            currentDb.DeleteDebitors();

        }
    }
}
