/*
 * Starts and runs the Xamarin.Forms application. The constructor loads the XAML and runs InitApp,
 * which hooks the crash logger, applies the saved theme, registers the log services, prepares the
 * list control, localisation arrays and SQLite tables, seeds reconnect defaults and subscribes to
 * reminder messages, before the splash page is shown. Connection, mode and busy flags are public
 * static members, so all code that reads them shares one copy for the life of the process. The
 * lifecycle overrides keep Is_ForeGround current, which gates reminder popups, and write a
 * PostFinalizer flag to Application.Properties. Reminders reach ShowReminderScreen either from a
 * MessagingCenter message or, on iOS, from a 30-second timer that reads the local database.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using TachoGraphApp.API;
using TachoGraphApp.AppThemes;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.PlatformPermissions;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views;
using TachoGraphApp.Views.AppSupport;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Themes;
using Application = Xamarin.Forms.Application;

namespace TachoGraphApp
{
    /// <summary>
    /// App class
    /// </summary>
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check while nothing
        /// else is attached.
        /// </summary>
        public static EventHandler GenericEventHandler = delegate { };

        public static int veiwModelNumber = 0;

        /// <summary>
        /// Raised by OnResume with a null sender; OnSleepHandler below is raised the same way by
        /// OnSleep.
        /// </summary>
        public EventHandler OnResumeHandler;

        public EventHandler OnSleepHandler;

        public static bool IsZensaVioList = false;
        #endregion

        #region Properties

        public static DTCOZensaVioLib.SLUtil.ZensaVioClient SlClient { get; set; }

        public static OnlineUserInfo UserInfo { get; set; }

        public static TGLocation GpsLocation { get; set; }

        /// <summary>
        /// Key under which IsDisconnectFromMenu is stored in Application.Properties.
        /// </summary>
        private static string IsDisconnectFromMenuKey => "IsDisconnectFromMenu";

        /// <summary>
        /// In-memory copy of the stored flag; the getter returns it when Properties cannot be read,
        /// and the setter compares against it to skip writes that change nothing.
        /// </summary>
        private static bool isDisconnectFromMenu;

        public static bool IsWarningServiceRunning { get; private set; }

        /// <summary>
        /// Reset sets both RMode and LastMode back to ReplyMode.NULL.
        /// </summary>
        public static ViewModels.ReplyMode RMode;

        public static ViewModels.ReplyMode LastMode = ViewModels.ReplyMode.NULL;

        public static ModeTapped MTapped;

        public static ViewModels.VIEW_MODEL child_model = ViewModels.VIEW_MODEL.NULL;

        public static ViewModels.Warnings.WarningServiceReceiver WarningService;



        public static int retryCount = 0;



        public static DateTime dtVDOnow;

        public static DateTime dtVDOnext;

        public static DateTime dtWarnNow;

        public static DateTime dtWarnNext;

        public static bool IsFerryBegin = true;

        public static int nextService = 0;

        public static int currService = 0;

        public static int commandStatus = 0;



        public static bool IsFirstConnect;

        public static bool IsReconnect;

        /// <summary>
        /// Gets/Sets Is Check dtco sequence is running
        /// </summary>
        public static bool IsSequenceRunning;




        /// <summary>
        /// Gets/Sets Is Zensavio list check is running
        /// </summary>
        public static bool IsSLListnerBusy;

        /// <summary>
        /// Gets/Sets Is Zensavio is in foreground
        /// </summary>
        public static bool Is_ForeGround = true;

        /// <summary>
        /// Gets/Sets Is Zensavio ringing receiver is running
        /// </summary>
        public static bool IsBglistner;

        public static bool OnStartBglistner;

        /// <summary>
        /// Gets/Sets Is Zensavio Dtco operation is running
        /// </summary>
        public static bool IsBusy;

        /// <summary>
        /// Gets/Sets Is Zensavio BT Pinger is Running
        /// </summary>
        public static bool IsPingerRunning;

        /// <summary>
        /// Gets/Sets Zensavio Last Command
        /// </summary>
        public static string lastCommand = string.Empty;

        /// <summary>
        /// Gets/Sets Zensavio Card Check triggered
        /// </summary>
        public static bool IsCardCheckRunning;

        /// <summary>
        /// Gets/Sets Zensavio Dati Progress Bar
        /// </summary>
        public static bool IsPeriodicServiceRunning;

        /// <summary>
        /// Gets/Sets card status
        /// </summary>
        public static bool cardCheck;

        /// <summary>
        /// Gets/Sets Zensavio generate Progress Bar
        /// </summary>
        public static bool IsDCUploading;

        /// <summary>
        /// Gets/Sets Zensavio blink
        /// </summary>
        public static bool Isblink;

        public static bool AskMeLater = false;

        /// <summary>
        /// Gets/Sets isContrySelected
        /// </summary>
        public static bool IsCountrySelected;

        /// <summary>
        /// Gets/Sets isDisConnect From Menu
        /// </summary>
        public static bool IsDisconnectFromMenu
        {
            // Reads from Application.Properties each time and refreshes the cached field; a
            // missing key reads as false, and if there is no Application or the read throws, the
            // last cached value is returned.
            get
            {
                try
                {
                    if (Current != null && Current.Properties != null)
                    {
                        isDisconnectFromMenu = Current.Properties.ContainsKey(IsDisconnectFromMenuKey) ? (bool)(Current.Properties)[IsDisconnectFromMenuKey] : false;
                    }
                }
                catch (Exception ex)
                {
                    return isDisconnectFromMenu;
                }
                return isDisconnectFromMenu;
            }

            // Writes only when the value differs from the cache. Example: with the cache false,
            // setting true updates both the cache and Properties; setting true again writes
            // nothing. Properties is only changed in memory here, not saved to disk.
            set
            {
                try
                {
                    if (value != isDisconnectFromMenu)
                    {
                        isDisconnectFromMenu = value;

                        if (Current != null && Current.Properties != null)
                        {
                            Current.Properties[IsDisconnectFromMenuKey] = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static int DriverStatus { get; internal set; }

        #region DTCO offline
        /// <summary>
        /// Driver Card Calibration Parameter
        /// </summary>
        public static Models.QUARIREXCounterParameters objCounterParametersStatic = new Models.QUARIREXCounterParameters();
        #endregion


        #endregion
        #region constructor
        /// <summary>
        /// Runs once per process: GPS data is switched on, and the disconnect key is seeded with
        /// false if an Application instance already exists and lacks it.
        /// </summary>
        static App()
        {
            PreferencesUtil.IsGPSDataEnabled = true;
            if (Current != null && !Current.Properties.ContainsKey(IsDisconnectFromMenuKey))
            {
                Current.Properties.Add(IsDisconnectFromMenuKey, false);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TachoGraphApp.App"/> class.
        /// </summary>
        public App()
        {
            // XAML resources must be loaded before InitApp swaps in the theme resources.
            InitializeComponent();
            InitApp();
            // Set last; InitApp applies the theme with is_resumed true, so it does not build a
            // MainPage that this line would overwrite.
            MainPage = new Splashview();
        }
        #endregion

        #region Init Method
        /// <summary>
        /// Order matters: the exception handler is attached first so later startup failures are
        /// logged, and the database tables exist before anything below can use them.
        /// </summary>
        private void InitApp()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

            new DarkThemeResources();
            new LightThemeResources();
            // Passing true changes only the resource dictionary and leaves MainPage alone during
            // startup.
            SetApplicationTheme(PreferencesUtil.AppThemeType, true);

            SimpleIoc.Default.Register<ICloudLogService, CloudLogService>();
            SimpleIoc.Default.Register<ILogService, LogService>();

            DLToolkit.Forms.Controls.FlowListView.Init();
            Localisation.ArraysReader.ReadArraysResources();
            SQLiteHelper.CreateDatebaseAndTables();

            InitDefaultReconnect();

            ReminderTimeDroid();
        }

        /// <summary>
        /// Fills in reconnect delays only when the stored string is empty or whitespace; an
        /// existing value is kept, and any exception is logged instead of stopping startup.
        /// </summary>
        private void InitDefaultReconnect()
        {
            try
            {
                // A null preference returns here and is left as it is.
                if (PreferencesUtil.ReconnectModel == null)
                {
                    return;
                }

                // For an empty string the defaults are 45 s, then 1 min, then 2 min, stored as
                // JSON in the preference.
                if (string.IsNullOrWhiteSpace(PreferencesUtil.ReconnectModel))
                {
                    var model = new ReconnectModel()
                    {
                        Reconnect_First = TimeSpan.FromSeconds(45),
                        Reconnect_Second = TimeSpan.FromMinutes(1),
                        Reconnect_Third = TimeSpan.FromMinutes(2),
                    };

                    PreferencesUtil.ReconnectModel = JsonConvert.SerializeObject(model);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Logs the exception text; the process is not kept alive by this handler.
        /// </summary>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            ConsoleManager.WriteLine("App.xaml.cs: CurrentDomain_UnhandledException: " + ex.ToString());
        }

        /// <summary>
        /// Sets the application theme on the base of ThemeType
        /// </summary>
        public static void SetApplicationTheme(TachoGraphApp.Enum.ThemeType AppTheme, bool is_resumed = false)
        {
            // Compares the current resource dictionary's type with the requested theme, so asking
            // for the theme already in use does nothing; a ThemeType other than LIGHT or DARK
            // leaves everything unchanged.
            if (AppTheme == Enum.ThemeType.LIGHT)
            {
                if (Current.Resources?.GetType() != typeof(ApplicationLightTheme))
                {
                    Current.Resources = new ApplicationLightTheme();
                    // Outside startup a theme change rebuilds the root as a new NavigationPage
                    // around MainPage, dropping the previous navigation stack.
                    if (!is_resumed)
                    {
                        Current.MainPage = new NavigationPage(new MainPage());
                    }
                }
            }
            else if (AppTheme == Enum.ThemeType.DARK)
            {
                if (Current.Resources?.GetType() != typeof(ApplicationDarkTheme))
                {
                    Current.Resources = new ApplicationDarkTheme();
                    if (!is_resumed)
                    {
                        Current.MainPage = new NavigationPage(new MainPage());
                    }
                }
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Called when when the Application starts.
        /// </summary>
        protected async override void OnStart()
        {
            ConsoleManager.WriteLine("OnStart");
            // Each start clears the client, so a new connection object has to be created later.
            SlClient = null;
            Is_ForeGround = true;
            ReminderTimeIOS();
          // The parameterless overload seeds the PostFinalizer key on first launch and otherwise
          // sets it to true and saves it.
          await PostFinalizer();
        }

        /// <summary>
        /// Called when when the Application sleeps (goes into the background.)
        /// </summary>
        protected async override void OnSleep()
        {
            // Marked as background first, so reminders arriving from now on are not shown.
            Is_ForeGround = false;
            ConsoleManager.WriteLine("OnSleep");

            Utilities.Utility.HideLoading();
            // Any loading overlay is hidden before listeners are told that the app is going to
            // sleep.
            OnSleepHandler?.Invoke(null, new EventArgs());

            // Stores true for PostFinalizer while in the background; OnResume stores false again.
            await PostFinalizer(true);
        }

        /// <summary>
        /// Called when when the Application resumed.
        /// </summary>
        protected async override void OnResume()
        {
            // Foreground is restored before the handler runs; the iOS timer call returns at once
            // if a timer is already running.
            Is_ForeGround = true;
            ConsoleManager.WriteLine("OnResume");
            ReminderTimeIOS();
            OnResumeHandler?.Invoke(null, new EventArgs());

            await PostFinalizer(false);
        }

        /// <summary>
        /// Trace: on first launch the key is missing, so false is added and the method returns
        /// without saving. On later starts the stored value is read, logged only when true, and
        /// then replaced by true and saved.
        /// </summary>
        private async Task PostFinalizer()
        {
            bool val = false;
            if (Current.Properties.ContainsKey("PostFinalizer"))
            {
            
                val = (bool)Current.Properties["PostFinalizer"];
            }
            else
            {              
                Current.Properties.Add("PostFinalizer", false)  ;
                return;
            }

            if (val)
            {
                ConsoleManager.WriteLine("Check postFinalizer" + val.ToString());
            }
            // Whether the stored value was true or false, it ends up true after this call.
            await PostFinalizer(true);
            
        }

        /// <summary>
        /// Writes nothing until the parameterless overload has created the key, so calls from
        /// OnSleep or OnResume before the first OnStart have no effect.
        /// </summary>
        private async Task PostFinalizer(bool val)
        {
            if (!Current.Properties.ContainsKey("PostFinalizer"))
            {
                return;
            }

            Current.Properties["PostFinalizer"] = val;
            // SavePropertiesAsync writes the whole Properties dictionary to storage, including
            // IsDisconnectFromMenu.
            await Current.SavePropertiesAsync();
        }

        
        #endregion

        #region Location

        // -------------------- IOS Compatibility  -------------------------------- //

        public static void CheckLocationPermission()
        {
            // Does nothing while GPS data is disabled in preferences.
            if (!PreferencesUtil.IsGPSDataEnabled)
            {
                return;
            }

            // The permission check and the settings screen are dispatched to the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Device.RuntimePlatform  == "iOS")
                {
                    // On iOS the settings screen opens only when location permission is not
                    // Granted; when it is Granted, the GPS preference is set to true.
                    TGPlatformPermissionStatus permissionStatus = await DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync<LocationPermission>().ConfigureAwait(false);
                    if (permissionStatus == TGPlatformPermissionStatus.Granted)
                    {
                        //GPS is activited
                        PreferencesUtil.IsGPSDataEnabled = true;
                    }
                    else
                    {
                        DependencyService.Get<ILocationSettings>()?.OpenLocationSetting();
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    // On Android the location settings screen opens every time GPS data is
                    // enabled, without a permission check.
                    DependencyService.Get<ILocationSettings>()?.OpenLocationSetting();
                }
            });
        }
        #endregion


        /// <summary>
        /// Called from InitApp on every platform; it listens for REMINDER_CALLBACK messages that
        /// carry a QUARIREXCounterReminder.
        /// </summary>
        public void ReminderTimeDroid()
        {
            MessagingCenter.Subscribe<QUARIREXCounterReminder>(this, "REMINDER_CALLBACK", (model) =>
            {
                try
                {
                    if (model == null)
                    {
                        return;
                    }

                    // Null or disabled reminders are dropped before anything is queued on the UI
                    // thread.
                    if (!model.IsEnabled) return;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Foreground state is checked on the UI thread at the moment the queued
                        // call runs, not when the message arrived.
                        if (Is_ForeGround)
                        {
                            ShowReminderScreen(model);
                        }
                    });
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine($"{ex}");
                }
            });
        }
        /// <summary>
        /// Process-wide guard so only one iOS reminder timer is ever started.
        /// </summary>
        private static bool isReminderTimerStarted;

        /// <summary>
        /// Starts the repeating timer only on iOS, and at most once per process.
        /// </summary>
        public void ReminderTimeIOS()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                if (isReminderTimerStarted)
                {
                    return;
                }
                isReminderTimerStarted = true;
                // Returning true keeps the timer repeating every 30 s; only the first OnStart or
                // OnResume starts it, so a single timer runs.
                Device.StartTimer(TimeSpan.FromSeconds(30), () =>
                {
                    if (Is_ForeGround)
                    {
                        CheckNShowReminder();
                    }
                    return true;
                });
            }
        }
        /// <summary>
        /// Fetches the latest stored reminder from the local database; when there is none, nothing
        /// is shown.
        /// </summary>
        private async void CheckNShowReminder()
        {
            QUARIREXCounterReminder item = await QUARIREXCounterReminderDB.GetLatestReminder().ConfigureAwait(false);
            if (item == null) return;

            ShowReminderScreen(item);
        }

        /// <summary>
        /// Shows the reminder popup modally. A reminder whose title is exactly "Label" is shown
        /// with an empty title. If RTitle is null, Equals throws and the catch logs the exception.
        /// </summary>
        private void ShowReminderScreen(QUARIREXCounterReminder model)
        {
            try
            {
                if (model.RTitle.Equals("Label"))
                {
                    model.RTitle = string.Empty;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // When modal pages are open, the popup is pushed only if the top modal is not
                    // already a ReminderSoundNotificationPopup, so repeated reminders do not
                    // stack; a null top entry pushes nothing.
                    if (Current.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        var result = Current.MainPage.Navigation.ModalStack[Current.MainPage.Navigation.ModalStack.Count - 1];

                        if (result != null)
                        {
                            if (result.GetType() != typeof(ReminderSoundNotificationPopup))
                            {
                                await Current.MainPage.Navigation.PushModalAsync(new ReminderSoundNotificationPopup(model), true).ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        // With no modal open, the popup goes straight onto the modal stack.
                        await Current.MainPage.Navigation.PushModalAsync(new ReminderSoundNotificationPopup(model), true).ConfigureAwait(false);
                    }
                });

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Clears both reply modes; MTapped is not changed, and the log line reports it as it
        /// currently is.
        /// </summary>
        public static void Reset()
        {
            RMode = ViewModels.ReplyMode.NULL;
            LastMode = ViewModels.ReplyMode.NULL;
            ConsoleManager.WriteLine($" RESET - RMode {RMode} Tapped {MTapped}");
        }

        /// <summary>
        /// Loads the user once: after UserInfo is set, later calls return at once.
        /// </summary>
        public static void GetUserInfo()
        {
            if (UserInfo != null)
            {
                return;
            }

            // The stored JSON preference is tried first; UpdateUserDetail runs on whichever source
            // produced a user.
            if (!string.IsNullOrWhiteSpace(PreferencesUtil.OnlineUserJsonStr))
            {
                UserInfo = JsonConvert.DeserializeObject<OnlineUserInfo>(PreferencesUtil.OnlineUserJsonStr);
                if (UserInfo != null)
                {
                    UserInfo.UpdateUserDetail();
                    return;
                }
            }

            // Database fallback, reached when the JSON is empty or deserialises to null; if this
            // also returns null, UserInfo stays null and the next call tries again.
            UserInfo = OnlineUserInfoDB.GetUserInfo();
            if (UserInfo != null)
            {
                UserInfo.UpdateUserDetail();
            }
        }

        /// <summary>
        /// Sends the running app version to the version-check API and offers a store update when
        /// the server reports one.
        /// </summary>
        public static async void CheckTachoGraphAppVersion()
        {
            
            
            bool is_update_available = false;
            Models.TGError error = null;

          
            var version = AppInfo.VersionString;


            // The API call runs on a thread-pool thread; the awaited result is a dictionary that
            // may hold "ERROR" (a TGError) and "MODEL" (a bool).
            var dicResult = await Task.Run(() => APIManager.CheckTachoGraphAppVersionAPI(version)).ConfigureAwait(false);
            
            if (dicResult == null)
            {
                return;
            }

            if (dicResult.ContainsKey("ERROR"))
            {
                error = dicResult["ERROR"] as Models.TGError;
            }

            // A null result, a missing "ERROR" entry, or one that is not a TGError ends the check
            // silently.
            if (error == null)
            {
                return;
            }

            // Only code 0 counts as success; any other code is ignored without a message.
            if (error.code == 0)
            {
                if (dicResult.ContainsKey("MODEL"))
                {
                    is_update_available = (bool)dicResult["MODEL"];
                }

                // A missing "MODEL" entry leaves is_update_available false, so no prompt is shown.
                if (is_update_available)
                {
                    // Shows a two-button dialog built from localised strings; true means the
                    // update button, false means ask me later.
                    bool bIsBusy = await Utilities.Utility.UserAction(TranslateExtension.ProvideValue("application_update"), TranslateExtension.ProvideValue("application_update_Message"), TranslateExtension.ProvideValue("app_update_update"), TranslateExtension.ProvideValue("askmelater")).ConfigureAwait(false);
                    if (bIsBusy)
                    {
                        AskMeLater = false;
                        // Both choices, and the case with no update, set AskMeLater to false; only
                        // the update choice opens the store page.
                        DependencyService.Get<IVersionCheck>().OpenAppInStoreAsync();
                    }
                    else
                    {
                        AskMeLater = false;
                    }

                }
                else
                {
                    AskMeLater = false;
                }
            }

        }
    }
}
