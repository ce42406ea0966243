/*
 * Hosts the Forms app as the single launcher activity. OnCreate initialises the plugins and Forms
 * before LoadApplication, creates the static service connections, starts and binds the Bluetooth
 * discovery service, and subscribes to MessagingCenter messages that bind or unbind the ZensaVio
 * service. Location updates start from OnPostCreate or from the permission callback once fine
 * location is granted, and each start cancels the previous TGLocationManager task. OnResume
 * reapplies the theme and, when no client exists and an address is stored, restarts Bluetooth
 * discovery to reconnect. OnDestroy clears the client and stops the background, sync and discovery
 * services.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using View = Android.Views.View;

using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using TachoGraphApp.Droid;
using TachoGraphApp.Droid.ZensaVio;
using GalaSoft.MvvmLight.Ioc;
using Plugin.CurrentActivity;
using Plugin.LocalNotification;
using Plugin.LocalNotification.Platform.Droid;
using Rg.Plugins.Popup.Services;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Droid.DependencyImplement.Location;
using TachoGraphApp.Enum;
using TachoGraphApp.Messages;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.Services;
using TachoGraphApp.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TachoGraphApp.SyncManager;

namespace TachoGraphApp.Droid
{
    [Preserve(AllMembers = true)]
    [Activity(Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Static, so the same connection objects outlive an activity instance; they are created
        /// only while they are still null.
        /// </summary>
        public static IServiceConnection serviceConnection;
        public static IServiceConnection btServiceConnection;
        private static readonly string TAG = typeof(MainActivity).FullName;

        private TGLocationManager locMgr;
        private View root_view;

        /// <summary>
        /// Only permission results that arrive with this code drive the location start and stop
        /// logic in OnRequestPermissionsResult.
        /// </summary>
        private const int PermissionsRequestCode = 25;
        /// <summary>
        /// Inflated with no parent in each OnCreate and shared statically as the view for a custom
        /// toast.
        /// </summary>
        public static View toast_view = null;

        /// <summary>
        /// Points to the most recently created activity, because OnCreate sets it.
        /// </summary>
        internal static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The tab and toolbar layouts must be set before base.OnCreate, which uses them while
            // building the Forms layout.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(savedInstanceState);

            Instance = this;
            BackgroundAggregator.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Forms flags only take effect when set before Forms.Init.
            Forms.SetFlags(
            "CollectionView_Experimental",
            "IndicatorView_Experimental");

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Calendar.Init();

            (DependencyService.Get<IStatusBarStyleManager>() as IStatusBarStyleManager).SetStatusBarColor(UIConstants.DashbaordStatusBarColor);

            // Unhandled exceptions are only logged here; the handler does not keep the process
            // from ending.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Turns Bluetooth on without asking the user, and only when the device has an adapter
            // that is off.
            if (BluetoothAdapter.DefaultAdapter != null && !BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }

            NotificationCenter.CreateNotificationChannel();

            toast_view = (this.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.CustomToast, null);

            LoadApplication(new App());

            // Passes the launch intent so a tap on a local notification that started the app is
            // handled; it runs after LoadApplication, so App already exists.
            NotificationCenter.NotifyNotificationTapped(Intent);

            root_view = FindViewById<View>(Resource.Id.root_view);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
            }

            if (serviceConnection == null)
            {
                serviceConnection = new SLServiceConnection(this);
            }

            if (btServiceConnection == null)
            {
                btServiceConnection = new BTServiceConnection(this);
            }

            // Starting the service before binding it keeps it alive after an unbind, until
            // StopService in OnDestroy.
            var intent = new Intent(this, typeof(BTDiscoveryService));
            StartService(intent);
            // When the bind completes, BTServiceConnection registers the service's broadcast.
            BindService(intent, btServiceConnection, Bind.AutoCreate);

            SubscribeThemeSelection();
            WireUpStartSLTask();
            WireUpStopSLTask();

            InitializeLogs();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // GPS only starts here when the user has enabled it and fine location is already
            // granted; otherwise it waits for the permission result.
            if (PreferencesUtil.IsGPSDataEnabled && ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == Permission.Granted)
            {
                StartLocationUpdate();
            }
        }

        private void InitializeLogs()
        {
            SimpleIoc.Default.GetInstance<ILogService>().Initialize();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials receives every result first so its own permission requests can
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == PermissionsRequestCode && permissions != null)
            {
                // i indexes grantResults in step with permissions; matching is a case-insensitive
                // substring test, so the full name android.permission.ACCESS_FINE_LOCATION also
                // matches.
                int i = 0;
                foreach (string permission in permissions) 
                {
                    if (permission.IndexOf("ACCESS_FINE_LOCATION", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        if (grantResults[i] == Permission.Granted)
                        {
                            StartLocationUpdate();
                        }
                        else
                        {
                            // A denial turns the GPS preference off, clears the stored location
                            // and raises GenericEventHandler with null arguments so the app can
                            // react.
                            PreferencesUtil.IsGPSDataEnabled = false;
                            App.GpsLocation = null;
                            App.GenericEventHandler.Invoke(Xamarin.Forms.Application.Current, null);
                        }
                    }

                    i++;
                }
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var ex = e.ExceptionObject as Exception;
                ConsoleManager.WriteLine("App.xaml.cs: CurrentDomain_UnhandledException: " + ex);
            }
            catch (Exception exc)
            {
                // The second handler logs in case reading or formatting the exception itself
                // throws.
                ConsoleManager.WriteLine("App.xaml.cs: CurrentDomain_UnhandledException: " + exc);
            }
        }

        private void SubscribeThemeSelection()
        {
            // Unsubscribing first keeps a second call from registering a duplicate handler for
            // this activity.
            MessagingCenter.Unsubscribe<ThemeSelection>(this, "AppThemeSelection");
            MessagingCenter.Subscribe<ThemeSelection>(this, "AppThemeSelection", (obj) =>
            {
                SetApplicationTheme();
            });
        }

        private void WireUpStartSLTask()
        {
            MessagingCenter.Subscribe<ZensaVioConnectRequest>(this, "ZensaVioConnectRequest", (message) =>
            {
                if (serviceConnection == null)
                {
                    serviceConnection = new SLServiceConnection(this);
                }

                App.IsBglistner = false;
                ConsoleManager.WriteLine(" WireUpStartSLTask - ZensaVioConnectRequest");

                // The device address and PIN travel to ZensaVioService as the extras SLAddr and
                // SLPin. The service is bound, not started, so it lives while bound;
                // AdjustWithActivity ties its importance to this activity's visibility.
                Intent SLServiceIntent = new Intent(Android.App.Application.Context, typeof(ZensaVioService));

                SLServiceIntent.PutExtra("SLAddr", message.SLAddr);
                SLServiceIntent.PutExtra("SLPin", message.SLPin);

                BindService(SLServiceIntent, serviceConnection, Bind.AutoCreate | Bind.AdjustWithActivity);
            });
        }

        private void WireUpStopSLTask()
        {
            MessagingCenter.Subscribe<StopZensaVioTaskMessage>(this, "StopZensaVioTaskMessage", (message) =>
            {
                try
                {
                    if (serviceConnection != null)
                    {
                        App.IsBglistner = false;
                        ConsoleManager.WriteLine(" WireUpStopSLTask - StopZensaVioTaskMessage");

                        // After unbinding, the connection is marked not bonded; any exception,
                        // such as Android rejecting an unbind for a connection that is not bound,
                        // is swallowed.
                        UnbindService(serviceConnection);
                        (serviceConnection as SLServiceConnection).IsServiceBonded = false;
                    }
                }
                catch (Exception ex)
                {
                }
            });
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ConsoleManager.WriteLine($"OnOptionsItemSelected: {item.ItemId}");

            // For the toolbar home button, a top page whose exact type is BackButtonOverridePage
            // (subclasses fail the GetType test) and that has a custom action runs that action and
            // returns false instead of the default navigation.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                var backbuttonpage_override = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (backbuttonpage_override != null && backbuttonpage_override.GetType() == typeof(BackButtonOverridePage))
                {
                    if ((backbuttonpage_override as BackButtonOverridePage)?.CustomBackButtonAction != null)
                    {
                        (backbuttonpage_override as BackButtonOverridePage)?.CustomBackButtonAction();
                        return false;
                    }
                }

                return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        public async override void OnBackPressed()
        {
            try
            {
                // Open popups get the back press first. When none handles it, the callback runs
                // the normal back behaviour; when it returns true, the top popup is popped.
                // Exceptions from this async void method are swallowed.
                if (Rg.Plugins.Popup.Popup.SendBackPressed(() => { base.OnBackPressed(); }))
                {
                    await PopupNavigation.Instance.PopAsync();
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void SetNotificationVolumeToMax()
        {
            try
            {
                AudioManager amanager = (AudioManager)GetSystemService(AudioService);
                // Sets the notification stream to its device maximum; a failure is only printed.
                int maxVolume = amanager.GetStreamMaxVolume(Stream.Notification);
                amanager.SetStreamVolume(Stream.Notification, maxVolume, VolumeNotificationFlags.None);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            ConsoleManager.WriteLine(" MainActivity - OnResume");
            // Reapplied on every resume so AUTO mode follows a night-mode change made while the
            // app was away.
            SetApplicationTheme(true);

            // The version check runs only while AskMeLater is false; setting it makes later
            // resumes skip the check until something resets the flag.
            if (!App.AskMeLater)
            {
                App.AskMeLater = true;
                App.CheckTachoGraphAppVersion();
            }

            // An existing client means the app is still connected, so no reconnect is attempted.
            if (App.SlClient != null)
            {
                return;
            }

            // Reconnects only when the user did not disconnect from the menu and an address is
            // saved. Discovery starts only if Bluetooth is on and not already discovering, after
            // the receiver's found flag, start time and attempt count are reset.
            if (!App.IsDisconnectFromMenu && !string.IsNullOrWhiteSpace(PreferencesUtil.ZensaVioAddress))
            {
                App.IsBglistner = false;
                if (BluetoothAdapter.DefaultAdapter.IsEnabled && !BluetoothAdapter.DefaultAdapter.IsDiscovering)
                {
                    App.IsReconnect = true;
                    SLBroadcastReceiver.IsDiscovered = false;
                    SLBroadcastReceiver.startDiscoveryDate = DateTime.Now;
                    SLBroadcastReceiver.startDiscoveryCount = 0;
                    ConsoleManager.WriteLine("Start Discovery Date : " + SLBroadcastReceiver.startDiscoveryDate.ToString("MM/dd/yyyy HH:mm:ss"));
                    BluetoothAdapter.DefaultAdapter.StartDiscovery();
                }
            }
        }

        public async void StartLocationUpdate()
        {
            ConsoleManager.WriteLine("Loacton servie started");

            // Runs on the thread pool and replaces any existing TGLocationManager task: it cancels
            // the old task if it is still live, then creates and executes a new one with the
            // application context.
            await Task.Run(() =>
            {
                if (locMgr != null)
                {
                    if (!locMgr.IsCancelled)
                    {
                        locMgr.Cancel(true);
                    }

                    locMgr = null;
                }

                locMgr = new TGLocationManager(ApplicationContext);
                locMgr.Execute(null);
            });
        }

        public void StopLocationUpdate()
        {
            ConsoleManager.WriteLine("Loacton servie stopped");

            // Requires an earlier StartLocationUpdate to have created locMgr; the task is
            // cancelled but the reference is kept.
            if (!locMgr.IsCancelled)
            {
                locMgr.Cancel(true);
            }
        }

        private void SetApplicationTheme(bool is_resumed = false)
        {
            try
            {
                // Only AUTO (sync with the device) follows the system night flag. Other modes keep the stored
                // AppThemeType.
                if (PreferencesUtil.AppThemeMode == ThemeMode.AUTO)
                {
                    if ((Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes)
                    {
                        PreferencesUtil.AppThemeType = ThemeType.DARK;
                    }
                    else
                    {
                        PreferencesUtil.AppThemeType = ThemeType.LIGHT;
                    }
                }

                // is_resumed is passed through, so App can tell a resume from a theme-selection
                // message.
                App.SetApplicationTheme(PreferencesUtil.AppThemeType, is_resumed);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            // With SingleTop launch mode, a notification tap while this activity is on top arrives
            // here instead of creating a new activity.
            NotificationCenter.NotifyNotificationTapped(intent);
            base.OnNewIntent(intent);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (App.SlClient != null)
            {
                App.SlClient = null;
            }

            // Stops the background aggregator, disposes the sync manager and stops the discovery
            // service started in OnCreate; the static connection objects are left in place.
            BackgroundAggregatorService.StopBackgroundService();
            TGSyncManager.Instance.Dispose();
            var startServiceIntent = new Intent(this, typeof(BTDiscoveryService));
            StopService(startServiceIntent);
        }
    }
}
