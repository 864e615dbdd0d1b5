/*
 * Base activity that, on creation, asks for external storage read and write plus any permissions a
 * subclass lists, requesting only those not yet granted. The splash screen skips this. Helpers let
 * subclasses check storage permissions later and request the missing ones.
 */
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;

namespace RalmeFen.Activity.Supers
{
    public class PermissionActivity : AppCompatActivity
    {
        /// <summary>
        /// The code passed with every permission request, which subclasses can match in the
        /// permission result callback.
        /// </summary>
        protected const int RequestCode = 9332;

        /// <summary>
        /// Subclasses return extra permissions; null means storage permissions only.
        /// </summary>
        protected virtual IList<string> Permissions
        {
            get { return null; }
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SendPermission();
        }

        //Прошу разрешения на работу с хранилищем при запуске любого окна
        private void SendPermission()
        {
            // The exact type is compared, so subclasses of the splash screen still request
            // permissions.
            if (typeof(SplashScreenActivity) == GetType())
                return;

            // The storage permissions are appended to the list the subclass returns, not to a
            // copy.
            var permissions = Permissions ?? new List<string>();

            permissions.Add(Manifest.Permission.ReadExternalStorage);
            permissions.Add(Manifest.Permission.WriteExternalStorage);

            var deninedPermissions = permissions
                .Where(w => ContextCompat.CheckSelfPermission(this, w) != Permission.Granted)
                .ToArray();

            // The request is made only when at least one permission is missing; the answer comes
            // back asynchronously.
            if (deninedPermissions.Length > 0)
            {
                ActivityCompat.RequestPermissions(this, deninedPermissions, RequestCode);
            }
        }

        protected string[] GetDeniedExternalStoragePermissions()
        {
            var permissions = new List<string>()
            {
                Manifest.Permission.ReadExternalStorage,
                Manifest.Permission.WriteExternalStorage,
            };

            return permissions
                .Where(w => ContextCompat.CheckSelfPermission(this, w) != Permission.Granted)
                .ToArray();
        }

        /// <summary>
        /// Returns true only when both storage permissions are already granted. Otherwise it starts
        /// a request and returns false, so the caller must retry after the user answers.
        /// </summary>
        protected bool CheckExternalStoragePermissions()
        {
            var deniedPermissions = GetDeniedExternalStoragePermissions();
            var hasDeniedPermissions = deniedPermissions.Length > 0;
            if (hasDeniedPermissions)
            {
                ActivityCompat.RequestPermissions(this, deniedPermissions, RequestCode);
            }

            return !hasDeniedPermissions;
        }
    }
}
