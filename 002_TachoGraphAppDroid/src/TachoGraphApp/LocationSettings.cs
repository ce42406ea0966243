/*
 * Registers the Android ILocationSettings for the Xamarin.Forms DependencyService. It reports
 * whether the GPS provider is enabled and walks the user toward enabling location. If
 * fine-location permission is granted but GPS is off, a dialog offers the system location
 * settings. Without permission, it shows either an explanation dialog that requests permission
 * again, or the request itself. Cancelling either dialog clears App.GpsLocation, turns off the GPS
 * preference and raises App.GenericEventHandler. The LocationManager is fetched on demand from the
 * current activity.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using System;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using static TachoGraphApp.Localisation.TranslateExtension;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.LocationSettings))]
namespace TachoGraphApp
{
    public class LocationSettings : ILocationSettings
    {
        /// <summary>
        /// Passed with each permission request; the activity's permission-result callback receives
        /// this same code.
        /// </summary>
        private const int RequestCode = 25;
        private static string[] required_permissions = { Manifest.Permission.AccessFineLocation };
        LocationManager locationManager;

        public LocationSettings()
        {
            InitManager();
        }

        public void InitManager()
        {
            // The manager is fetched only while still null, so IsGpsEnabled retries until a
            // manager is obtained.
            if (locationManager == null)
            {
                locationManager = (LocationManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.LocationService);
            }
        }

        public bool IsGpsEnabled()
        {
            InitManager();
            // With no manager, GPS is reported as disabled.
            if (locationManager == null)
            {
                return false;
            }
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        public void OpenLocationSetting()
        {
            try
            {
                if (ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.Activity,
                        Manifest.Permission.AccessFineLocation) == Permission.Granted)
                {
                    if (!IsGpsEnabled())
                    {
                        ShowGPSDisabledAlertdialog();
                    }
                }
                else
                {
                    // Android returns true here after an earlier denial without "don't ask again",
                    // so an explanation comes first. On a first request, or after a permanent
                    // denial, the request goes straight out.
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(CrossCurrentActivity.Current.Activity, Manifest.Permission.AccessFineLocation))
                    {
                        ShowPermissionDisabledAlertdialog();
                    }
                    else
                    {
                        ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity, required_permissions, RequestCode);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the caller gets no dialog and no error.
                ConsoleManager.WriteLine($"{e}");
            }
        }

        private static void ShowPermissionDisabledAlertdialog()
        {
            var finalAlert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            // Not cancelable, so the user must pick one of the two buttons.
            finalAlert.SetCancelable(false);
            finalAlert.SetTitle(TranslateExtension.ProvideValue("location_permission_denied_title"));
            finalAlert.SetMessage(TranslateExtension.ProvideValue("location_permission_denied_msg"));
            finalAlert.SetNegativeButton(TranslateExtension.ProvideValue("cancel"), (c, ev) =>
            {
                // Declining treats location as unavailable for the rest of the app and signals
                // that through the app's generic event.
                App.GpsLocation = null;
                PreferencesUtil.IsGPSDataEnabled = false;
                App.GenericEventHandler(Xamarin.Forms.Application.Current, null);

            });
            finalAlert.SetPositiveButton(TranslateExtension.ProvideValue("ok"), (c, ev) =>
            {
                // The request is posted to the main looper 500 ms later, so it runs on the UI
                // thread after the dialog has closed.
                var handler2 = new Handler(CrossCurrentActivity.Current.Activity.MainLooper);
                handler2.PostDelayed(() =>
               {
                   ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity, required_permissions, RequestCode);
               }, 500);
            });
            finalAlert.Create().Show();
        }
        static void ShowGPSDisabledAlertdialog()
        {
            // GPS data is cleared as soon as this dialog appears, before the user chooses, and
            // again on cancel.
            App.GpsLocation = null;
            PreferencesUtil.IsGPSDataEnabled = false;
            // Declared ahead of the builder so the OK handler can capture it. It is assigned
            // before the dialog is shown, so any click sees the created dialog.
            Android.App.AlertDialog alert = null;
            var builder = new Android.App.AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            builder.SetCancelable(false);
            builder.SetTitle(TranslateExtension.ProvideValue("location_disabled_title"));
            builder.SetMessage(TranslateExtension.ProvideValue("location_disabled_msg"));
            builder.SetNegativeButton(TranslateExtension.ProvideValue("cancel"), (c, ev) =>
            {
                App.GpsLocation = null;
                PreferencesUtil.IsGPSDataEnabled = false;
                App.GenericEventHandler(Xamarin.Forms.Application.Current, null);
            });
            builder.SetPositiveButton(TranslateExtension.ProvideValue("ok"), (c, ev) =>
            {
                var handler = new Handler(CrossCurrentActivity.Current.Activity.MainLooper);
                handler.PostDelayed(() =>
                {
                    try
                    {
                        Intent callGPSSettingIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                        // NewTask is required because the activity is started from the application
                        // context rather than an activity.
                        callGPSSettingIntent.SetFlags(ActivityFlags.NewTask);
                        CrossCurrentActivity.Current.AppContext.StartActivity(callGPSSettingIntent);
                    }
                    catch (Exception e)
                    {
                        ConsoleManager.WriteLine($"{e}");
                    }
                    finally
                    {
                        // The dialog is dismissed whether or not the settings screen could be
                        // opened.
                        alert?.Dismiss();
                    }
                }, 1000);
            });
            alert = builder.Create();
            alert.Show();
        }

    }
}
