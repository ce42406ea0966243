/*
 * Tracks the device position with the Android location service and publishes each fix to
 * App.GpsLocation as a TGLocation stamped with DateTime.Now. InitLocation runs either directly or
 * through DoInBackground when the task is executed. It fills in a last known fix, trying GPS first
 * and then network, and then schedules update requests for both providers on the main looper. The
 * provider callbacks share the locationManager field and the PreferencesUtil.IsGPSDataEnabled
 * flag. When GPS is disabled, the location is cleared and a single dialog offers to open the
 * location settings. InitLocation must run before StartLocationService or StopLocationService,
 * because both do nothing while locationManager is null.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Plugin.CurrentActivity;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using AlertDialog = Android.App.AlertDialog;
using Application = Xamarin.Forms.Application;

namespace TachoGraphApp.Droid.DependencyImplement.Location
{
    /// <summary>
    /// TG location manager.
    /// </summary>
    public class TGLocationManager : AsyncTask, ILocationListener
    {
        /// <summary>
        /// Passed to RequestLocationUpdates as the minimum interval in milliseconds (5 s) and the
        /// minimum distance in metres for each provider's updates.
        /// </summary>
        const long MIN_TIME = 5000;
        const float MIN_DIST = 300;

        /// <summary>
        /// Supplies the location system service and the main looper used for all posted work.
        /// </summary>
        Context context;
        /// <summary>
        /// Created lazily in InitLocation and reused on later calls; while it is null, starting or
        /// stopping updates has no effect.
        /// </summary>
        LocationManager locationManager;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="T:TachoGraphApp.Droid.DependencyImplement.Location.TGLocationManager"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public TGLocationManager(Context context)
        {
            this.context = context;
        }

        /// <summary>Initializes location tracking on a background thread.</summary>
        /// <returns>Always null.</returns>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // Runs on the AsyncTask worker thread; update registration is still posted to the main
            // looper by StartLocationService.
            InitLocation();
            return null;
        }

        /// <summary>
        /// Inits the location.
        /// </summary>
        public void InitLocation()
        {
            //Get our location manager
            if (locationManager == null)
            {
                locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
            }
            Android.Locations.Location location = locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
            if (location == null)
            {
                // Network is consulted only when GPS has no cached fix.
                location = locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
            }
            if (location != null)
            {
                // The timestamp is the time of this call, so a cached fix carries the time it was
                // read, not the time it was taken.
                App.GpsLocation = new TGLocation(location.Accuracy, location.Altitude, location.Longitude, location.Latitude, 0, location.Speed, DateTime.Now);
                ConsoleManager.WriteLine("Last Location: " + App.GpsLocation.ToString());
            }
            // Updates are requested even when neither provider had a cached fix.
            StartLocationService();
        }

        /// <summary>
        /// Starts the location service.
        /// </summary>
        void StartLocationService()
        {
            // Registration runs 500 ms later on the main looper. Without a looper argument,
            // RequestLocationUpdates delivers callbacks on the calling thread's looper, and an
            // AsyncTask worker thread has none.
            new Handler(context.MainLooper).PostDelayed(delegate
            {
                try
                {
                    if (locationManager != null)
                    {
                        // Both providers share this listener, so the most recent fix from either
                        // one overwrites App.GpsLocation.
                        locationManager.RequestLocationUpdates(LocationManager.GpsProvider, MIN_TIME, MIN_DIST, this);
                        locationManager.RequestLocationUpdates(LocationManager.NetworkProvider, MIN_TIME, MIN_DIST, this);
                    }
                }
                catch (Exception ex)
                {
                    // Failures such as a SecurityException when permission is missing are only
                    // logged, so tracking simply does not start.
                    ConsoleManager.WriteLine($"{ex}");
                }
            }, 500);
        }

        /// <summary>
        /// Stops the location service.
        /// </summary>
        public void StopLocationService()
        {
            if (locationManager != null)
            {
                // Because one listener serves both providers, this single call removes both
                // registrations.
                locationManager.RemoveUpdates(this);
            }
        }

        /// <summary>
        /// Raises the location changed event.
        /// </summary>
        /// <param name="location">Location.</param>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            if (location != null)
            {
                // A fix from either provider, including network, sets the flag to true.
                PreferencesUtil.IsGPSDataEnabled = true;
                App.GpsLocation = new TGLocation(location.Accuracy, location.Altitude, location.Longitude, location.Latitude, 0, location.Speed, DateTime.Now);
                ConsoleManager.WriteLine("Location: " + App.GpsLocation.ToString());
            }

            // Cancellation is checked only when a callback arrives, so cancelling the task stops
            // updates at the next location change.
            if (IsCancelled)
            {
                StopLocationService();
                return;
            }
        }

        /// <summary>
        /// Raises the provider disabled event.
        /// </summary>
        /// <param name="provider">Provider.</param>
        public void OnProviderDisabled(string provider)
        {
            ConsoleManager.WriteLine("Location Provider Disabled: Provider: " + provider);
            // The location is cleared whichever provider is disabled, before the GPS-specific
            // handling below.
            App.GpsLocation = null;
            if (string.IsNullOrWhiteSpace(provider))
            {
                return;
            }
            if (provider.ToLower() == "gps")
            {
                // If GPS reports enabled again by the time this runs, updates are re-registered
                // instead of prompting.
                if (locationManager.IsProviderEnabled(LocationManager.GpsProvider))
                {
                    PreferencesUtil.IsGPSDataEnabled = true;
                    StartLocationService();
                }
                else
                {
                    // The flag is cleared before the dialog is shown, so repeated disable
                    // callbacks produce only one dialog until a fix or an enable event sets the
                    // flag to true again.
                    if (!PreferencesUtil.IsGPSDataEnabled)
                    {
                        return;
                    }
                    PreferencesUtil.IsGPSDataEnabled = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Declared before the builder so that the OK callback can dismiss the
                        // dialog that is assigned after Create.
                        AlertDialog alert = null;
                        var builder = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
                        builder.SetCancelable(false);
                        builder.SetTitle(TranslateExtension.ProvideValue("location_disabled_title"));
                        builder.SetMessage(TranslateExtension.ProvideValue("location_disabled_msg"));
                        builder.SetNegativeButton(TranslateExtension.ProvideValue("cancel"), (c, ev) =>
                        {
                            App.GpsLocation = null;
                            PreferencesUtil.IsGPSDataEnabled = false;
                            // Notifies subscribers of App.GenericEventHandler, with the current
                            // application as sender and null arguments.
                            App.GenericEventHandler.Invoke(Application.Current, null);
                        });
                        builder.SetPositiveButton(TranslateExtension.ProvideValue("ok"), (c, ev) =>
                        {
                            Handler handle = new Handler(context.MainLooper);
                            // The settings screen opens one second after OK is tapped; the finally
                            // block dismisses the dialog whether or not the activity starts.
                            handle.PostDelayed(delegate
                            {
                                try
                                {
                                    CrossCurrentActivity.Current.Activity.StartActivity(
                                                       new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                                }
                                catch (Exception exception)
                                {
                                    ConsoleManager.WriteLine($"{exception}");
                                }
                                finally
                                {
                                    alert?.Dismiss();
                                }
                            }, 1000);
                        });
                        alert = builder.Create();
                        alert.Show();
                    });
                }
            }
        }
     
        /// <summary>
        /// Raises the provider enabled event.
        /// </summary>
        /// <param name="provider">Provider.</param>
        public void OnProviderEnabled(string provider)
        {
            ConsoleManager.WriteLine("Location Provider Enabled: Provider: " + provider);
            // Matching is exact and case-sensitive, unlike the lower-cased check when a provider
            // is disabled. Enabling the network provider leaves the flag alone but still
            // re-registers updates.
            if (provider == "gps")
            {
                PreferencesUtil.IsGPSDataEnabled = true;
            }
            StartLocationService();
        }

        /// <summary>
        /// Raises the status changed event.
        /// </summary>
        /// <param name="provider">Provider.</param>
        /// <param name="status">Status.</param>
        /// <param name="extras">Extras.</param>
        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            ConsoleManager.WriteLine("Location Status Changed: Provider: " + provider + ", Status: " + status.ToString());
        }
    }
}
