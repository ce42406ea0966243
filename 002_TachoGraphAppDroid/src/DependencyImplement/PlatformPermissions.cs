/*
 * Registers a Xamarin.Forms dependency that answers the shared app's permission queries on
 * Android. Each app permission maps to one or more Android manifest permissions, and it counts as
 * granted only when every one of them is granted. A request skips what is already granted and
 * shows Android's dialog once for the rest. It then polls the status every 200 ms until all asked
 * permissions are granted or about a minute has passed, and returns the status of each requested
 * permission. The generic overloads find the app permission from the BasePermission class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using TachoGraphApp.Droid.DependencyImplement;
using TachoGraphApp.PlatformPermissions;
using Xamarin.Forms;

[assembly: Dependency(typeof(PlatformPermissions))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    /// <summary>
    /// The app's permissions as Android runtime permissions: checked with ContextCompat, asked for
    /// with ActivityCompat; a request is answered once Android has recorded the driver's choice.
    /// </summary>
    public class PlatformPermissions : IPlatformPermissions
    {
        /// <summary>
        /// Tags the single request made in RequestPermissionsAsync; the outcome is read afterwards
        /// by polling Status.
        /// </summary>
        private const int RequestCode = 26;

        static string[] AndroidPermissions(TGPlatformPermissionEnum permission)
        {
            switch (permission)
            {
                case TGPlatformPermissionEnum.Location:
                case TGPlatformPermissionEnum.LocationAlways:
                case TGPlatformPermissionEnum.LocationWhenInUse:
                    // All three location kinds ask for both fine and coarse location, so they
                    // always share one status.
                    return new[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };
                case TGPlatformPermissionEnum.Storage:
                    return new[] { Manifest.Permission.WriteExternalStorage };
                case TGPlatformPermissionEnum.Camera:
                    return new[] { Manifest.Permission.Camera };
                default:
                    // An unmapped value gives no Android permission; Status then reports it
                    // Granted, because All over an empty array is true.
                    return new string[0];
            }
        }

        static TGPlatformPermissionStatus Status(TGPlatformPermissionEnum permission)
        {
            var context = CrossCurrentActivity.Current.AppContext;
            return AndroidPermissions(permission).All(p => ContextCompat.CheckSelfPermission(context, p) == Permission.Granted)
                ? TGPlatformPermissionStatus.Granted : TGPlatformPermissionStatus.Denied;
        }

        public Task<TGPlatformPermissionStatus> CheckPermissionStatusAsync(TGPlatformPermissionEnum permission)
        {
            return Task.FromResult(Status(permission));
        }

        public async Task<Dictionary<TGPlatformPermissionEnum, TGPlatformPermissionStatus>> RequestPermissionsAsync(params TGPlatformPermissionEnum[] permissions)
        {
            var asked = permissions.Where(p => Status(p) != TGPlatformPermissionStatus.Granted).ToArray();
            var activity = CrossCurrentActivity.Current.Activity;
            if (asked.Length > 0 && activity != null)
            {
                // Location and LocationAlways map to the same two strings, and Distinct sends them
                // only once.
                ActivityCompat.RequestPermissions(activity, asked.SelectMany(AndroidPermissions).Distinct().ToArray(), RequestCode);
                // The driver answers Android's dialog; the grants are seen here once recorded.
                for (int wait = 0; wait < 300 && asked.Any(p => Status(p) != TGPlatformPermissionStatus.Granted); wait++)
                {
                    // Up to 300 waits of 200 ms, about 60 seconds. A refusal leaves the status
                    // Denied, so the loop runs to that limit, while granting everything ends it
                    // early.
                    await Task.Delay(200);
                }
            }
            // Distinct avoids ToDictionary's duplicate-key exception when a permission is passed
            // twice, as in (Camera, Camera).
            return permissions.Distinct().ToDictionary(p => p, Status);
        }

        public Task<TGPlatformPermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            return CheckPermissionStatusAsync(PermissionOf<T>());
        }

        public async Task<TGPlatformPermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            var permission = PermissionOf<T>();
            return (await RequestPermissionsAsync(permission))[permission];
        }

        /// <summary>
        /// The app's permission that a BasePermission class stands for (LocationPermission is
        /// Location, ...).
        /// </summary>
        static TGPlatformPermissionEnum PermissionOf<T>()
        {
            // LocationPermission becomes Location; a name that matches no enum member gives
            // Unknown, which Status reports as Granted.
            var name = typeof(T).Name.Replace("Permission", string.Empty);
            return System.Enum.TryParse(name, out TGPlatformPermissionEnum permission) ? permission : TGPlatformPermissionEnum.Unknown;
        }
    }
}
