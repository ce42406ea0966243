/*
 * Drives the dashboard screen. It builds the menu tiles, turns each tile tap into a ZensaVio
 * session request or a page push, and reads K-line replies as the session listener. The shared
 * state lives on App: MTapped holds the pending tap, RMode says how the next reply is read, and
 * LastMode and veiwModelNumber record the target screen. The commands, SessionOpened and Receive
 * all read and write this state. StartFetching sends the working-state request, and Receive then
 * walks a chain of requests whose replies fill objCounterParameters and radialArcParameters. When
 * the chain ends, the values are published through UpdateQUARIREXCounterEvent, and a pending
 * counter tap opens the tabbed counter page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.ViewModels.QUARIREXCounterAlgo;
using TachoGraphApp.Views;
using TachoGraphApp.Views.AppSupport;
using TachoGraphApp.Views.DriverActivity;
using TachoGraphApp.Views.DriverCardDownload;
using TachoGraphApp.Views.Messaging;
using TachoGraphApp.Views.RemoteControl;
using TachoGraphApp.Views.Reminder;
using TachoGraphApp.Views.QUARIREXCounter;
using TachoGraphApp.Views.VehicleCheck;
using TachoGraphApp.Views.VehicleData;
using TachoGraphApp.Views.VehicleLoad;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels
{
    /// <summary>
    /// TachoGraph : QUARIREX Counter View Model
    /// </summary>
    public class QUARIREXCounterViewModel : BaseViewModel, ZensaVioListener, TachoGraphApp.UserControls.ITimePickerHandler
    {
        #region EVT
        /// <summary>
        /// Raised through OnUpdateQUARIREXCounterEvent. The constructor and the two places where
        /// the Receive fetch chain ends post it to the main thread. Subscribers get the current
        /// radial arc values and counter parameters of this instance.
        /// </summary>
        public event EventHandler<DrivingParametersEventArgs> UpdateQUARIREXCounterEvent;

        #endregion
        #region PROPERTIES

        public int Grow { get; set; }
        /// <summary>
        /// Static, so every instance of this view model shares it. The fetch chain sets it to true
        /// when it publishes values. QUARIREXCounterCommand clears it when it decides to refetch,
        /// and reads it to decide whether the cached values may open the counter page at once.
        /// </summary>
        private static bool IsRadialArcUpdated;
        /// <summary>
        /// Static latch for the daily-driving warning. It is set when the warning is shown while
        /// the driver status is 1 and S is 0. It is cleared whenever a sixteen-parameter reply
        /// carries another status, so the message appears once per such stretch instead of on every
        /// poll.
        /// </summary>
        private static bool dailyDriving;
        /// <summary>
        /// True while a background fetch runs. StartFetching sets it, but clears it again when a
        /// tap is pending, and StopFetching clears it. QUARIREXCounterCommand treats cached values
        /// as current, without the background listener, only when both this flag and
        /// IsRadialArcUpdated are true.
        /// </summary>
        bool IsFetching;

        /// <summary>
        /// Arc values handed to the counter view. The constructor seeds them from
        /// App.objCounterParametersStatic, and every sixteen-parameter reply replaces them. A
        /// sixteen-parameter or second extended reply that contains the pattern tested there resets
        /// them to fixed defaults.
        /// </summary>
        QUARIREXCounterAlgo.RadialArcParameters radialArcParameters;

        /// <summary>
        /// Counter values filled piece by piece as replies arrive in the fetch chain. When a step's
        /// reply contains that step's tested pattern, the earlier value is left in place. When the
        /// chain ends, this object is stored in App.objCounterParametersStatic.
        /// </summary>
        QUARIREXCounterParameters objCounterParameters;

        /// <summary>
        /// Set to true in CreateDashboardMenus only for online users whose privilege grants
        /// messaging. Both connection branches there first reset it to false.
        /// </summary>
        bool isMessagingVisible;
        /// <summary>
        /// Property for IsMessagingVisible
        /// </summary>
        public bool IsMessagingVisible
        {
            get
            {
                return isMessagingVisible;
            }
            set
            {
                isMessagingVisible = value;
                OnPropertyChanged(nameof(IsMessagingVisible));
            }
        }

        /// <summary>
        /// Both branches of CreateDashboardMenus set this to false, and the field is then passed to
        /// UpdateConnectTPMSVisibility at the end of that method.
        /// </summary>
        bool isTPMSVisible;
        /// <summary>
        /// Property for IsTPMSVisible
        /// </summary>
        public bool IsTPMSVisible
        {
            get
            {
                return isTPMSVisible;
            }
            set
            {
                isTPMSVisible = value;
                OnPropertyChanged(nameof(IsTPMSVisible));
            }
        }

        /// <summary>
        /// IsDailyVisible and IsWeeklyVisible are switched as a pair by DailyListCommand and
        /// WeeklyListCommand. The constructor starts with the daily list shown.
        /// </summary>
        bool _isDailyVisible;
        /// <summary>
        /// Property for IsDailyVisible
        /// </summary>
        public bool IsDailyVisible
        {
            get
            {
                return _isDailyVisible;
            }
            set
            {
                _isDailyVisible = value;
                OnPropertyChanged(nameof(IsDailyVisible));
            }
        }

        bool _isUsrImageVisible;
        /// <summary>
        /// Property for IsUsrImageVisible
        /// </summary>
        public bool IsUsrImageVisible
        {
            get
            {
                return _isUsrImageVisible;
            }
            set
            {
                _isUsrImageVisible = value;
                OnPropertyChanged(nameof(IsUsrImageVisible));
            }
        }

        bool _isWeeklyVisible;
        /// <summary>
        /// Property for IsWeeklyVisible
        /// </summary>
        public bool IsWeeklyVisible
        {
            get
            {
                return _isWeeklyVisible;
            }
            set
            {
                _isWeeklyVisible = value;
                OnPropertyChanged(nameof(IsWeeklyVisible));
            }
        }

        /// <summary>
        /// The list setters compare references only. Assigning the same list instance after
        /// changing its contents raises no change notification, so bindings refresh only when a
        /// different list is assigned.
        /// </summary>
        List<TachoGraphApp.Models.QUARIREXCounterListModel> _updateDrivingList;
        /// <summary>
        /// Property for UpdateDrivingList
        /// </summary>
        public List<TachoGraphApp.Models.QUARIREXCounterListModel> UpdateDrivingList
        {
            get
            {
                return _updateDrivingList;
            }
            set
            {
                if (_updateDrivingList != value)
                {
                    _updateDrivingList = value;
                    OnPropertyChanged(nameof(UpdateDrivingList));
                }
            }
        }

        /// <summary>
        /// Same reference-only check as the other list properties, for the rest list, whose model
        /// type is in the TachoGraphApp.Model namespace.
        /// </summary>
        List<TachoGraphApp.Model.QUARIREXRestListModel> _updateRestList;
        /// <summary>
        /// Property for UpdateRestList
        /// </summary>
        public List<TachoGraphApp.Model.QUARIREXRestListModel> UpdateRestList
        {
            get
            {
                return _updateRestList;
            }
            set
            {
                if (_updateRestList != value)
                {
                    _updateRestList = value;
                    OnPropertyChanged(nameof(UpdateRestList));
                }
            }
        }

        List<TachoGraphApp.Models.QUARIREXCounterListModel> _updateDailyList;
        /// <summary>
        /// Property for UpdateDailyList
        /// </summary>
        public List<TachoGraphApp.Models.QUARIREXCounterListModel> UpdateDailyList
        {
            get
            {
                return _updateDailyList;
            }
            set
            {
                if (_updateDailyList != value)
                {
                    _updateDailyList = value;
                    OnPropertyChanged(nameof(UpdateDailyList));
                }
            }
        }

        List<TachoGraphApp.Models.QUARIREXCounterListModel> _updateWeeklyList;
        /// <summary>
        /// Property for UpdateWeeklyList
        /// </summary>
        public List<TachoGraphApp.Models.QUARIREXCounterListModel> UpdateWeeklyList
        {
            get
            {
                return _updateWeeklyList;
            }
            set
            {
                if (_updateWeeklyList != value)
                {
                    _updateWeeklyList = value;
                    OnPropertyChanged(nameof(UpdateWeeklyList));
                }
            }
        }

        /// <summary>
        /// Filled by CreateDashboardMenus, which checks MenuType before each Add, so repeated calls
        /// do not add a second tile of the same type. Since this is an ObservableCollection, added
        /// tiles appear without replacing the collection.
        /// </summary>
        ObservableCollection<DashboardMenuModel> _dashboardMenuModelList;
        /// <summary>
        /// Property for DashboardMenuModelList
        /// </summary>
        public ObservableCollection<DashboardMenuModel> DashboardMenuModelList
        {
            get
            {
                return _dashboardMenuModelList;
            }
            set
            {
                if (value != _dashboardMenuModelList)
                {
                    _dashboardMenuModelList = value;
                    OnPropertyChanged(nameof(DashboardMenuModelList));
                }
            }
        }
        #endregion

        #region ICOMMANDS

        /// <summary>
        /// Each read of a command property builds a new Command. This one runs the
        /// PeriodicCallQUARIREXCounter constructor with false on a thread-pool thread and discards
        /// the instance. The command finishes when that constructor returns.
        /// </summary>
        public ICommand QUARIREXCounterUploadCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Task.Run(() => { new TachoGraphApp.Services.PeriodicCallQUARIREXCounter(false); }).ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Routes the remote-control tile. With a client and a card, MTapped is set to
        /// REMOTE_CONTROL first. Each path that pushes a page itself resets it to NULL, while paths
        /// that only show loading leave the tap pending. Without a card, the page matching the DTCO
        /// version opens at once. Without a client, the 2.2-and-above page opens whatever the
        /// version.
        /// </summary>
        public ICommand RemoteControlCommand
        {
            get
            {
                return new Command(() =>
                {
                    ConsoleManager.WriteLine(" Tapped");
                    // A null App.SlClient skips every card and user check below and goes straight
                    // to the last block, which opens a page without reconnecting.
                    if (App.SlClient != null)
                    {
                        if (IsDriverCardAvailable)
                        {
                            ConsoleManager.WriteLine("RemoteControl -  Card found");
                            App.MTapped = ModeTapped.REMOTE_CONTROL;
                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                            {
                                ConsoleManager.WriteLine("RemoteControl -  Online user");
                                // For online users the user info is loaded on demand. If it is
                                // still null afterwards, the tap is dropped and the login page
                                // replaces the main page.
                                if (App.UserInfo is null)
                                {
                                    App.GetUserInfo();
                                }

                                if (App.UserInfo is null)
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new NavigationPage(new LoginView());
                                    });
                                    return;
                                }

                                // A card that does not belong to the logged-in user cancels the
                                // tap and puts replies back into VDOMODE.
                                if (!CheckCardBelongsToUser())
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    App.RMode = ReplyMode.VDOMODE;
                                    return;
                                }

                                // Below DTCO 2.2 the older remote control page opens without any
                                // session exchange. Loading is shown and the tap is cleared before
                                // the push.
                                if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                                {
                                    ShowLoading();
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControlBelow22View()).ConfigureAwait(false);
                                    });
                                    return;
                                }

                                // With the background listener, the branch depends on the card
                                // check. If no card check is running, a DTCO above 2.2 opens the
                                // page when an HMI session is already enabled and only shows
                                // loading otherwise, and exactly 2.2 opens the page. A running
                                // card check only shows loading. The loading-only paths keep
                                // REMOTE_CONTROL in MTapped.
                                if (App.IsBglistner)
                                {
                                    if (!App.IsCardCheckRunning)
                                    {
                                        if (PreferencesUtil.DTCOVersion > DTCOConstants.DTCO_2_2)
                                        {
                                            if (PreferencesUtil.IsHMISessionEnabled)
                                            {
                                                App.MTapped = ModeTapped.NULL;
                                                Device.BeginInvokeOnMainThread(async () =>
                                                {
                                                    await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(skipHMISessionQuery: true, setDriverCardNumber: String.Empty)).ConfigureAwait(false);
                                                });
                                                return;
                                            }
                                            // Loading only: nothing is sent from here and
                                            // REMOTE_CONTROL stays in MTapped.
                                            ShowLoading(string.Empty, null);
                                            return;
                                        }
                                        App.MTapped = ModeTapped.NULL;
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(skipHMISessionQuery: true, setDriverCardNumber: String.Empty)).ConfigureAwait(false);
                                        });
                                        return;
                                    }
                                    ShowLoading(string.Empty, null);
                                    return;
                                }
                                // Without the background listener, RouteAsPerDTCOVersion reads the
                                // still-pending REMOTE_CONTROL tap after its 500 ms pause and
                                // starts the HMI exchange that fits the DTCO version.
                                ShowLoading(string.Empty, null);
                                RouteAsPerDTCOVersion();
                                return;
                            }
                            // Offline users skip the login and card-ownership checks and do not
                            // consult App.IsCardCheckRunning. Otherwise the version and listener
                            // branches mirror the online ones.
                            ConsoleManager.WriteLine("RemoteControl -  Offline user");
                            if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                            {
                                ShowLoading();
                                App.MTapped = ModeTapped.NULL;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(new RemoteControlBelow22View()).ConfigureAwait(false);
                                });
                                return;
                            }
                            if (App.IsBglistner)
                            {
                                if (PreferencesUtil.DTCOVersion > DTCOConstants.DTCO_2_2)
                                {
                                    if (PreferencesUtil.IsHMISessionEnabled)
                                    {
                                        App.MTapped = ModeTapped.NULL;
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(skipHMISessionQuery: true, setDriverCardNumber: String.Empty)).ConfigureAwait(false);
                                        });
                                        return;
                                    }
                                    ShowLoading(string.Empty, null);
                                    return;
                                }
                                App.MTapped = ModeTapped.NULL;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(skipHMISessionQuery: true, setDriverCardNumber: String.Empty)).ConfigureAwait(false);
                                });
                                return;
                            }
                            ShowLoading(string.Empty, null);
                            RouteAsPerDTCOVersion();
                            return;
                        }
                        // No card: the tap is dropped and the page matching the DTCO version opens
                        // at once. The 2.2-and-above page gets false and an empty string as its
                        // arguments.
                        App.MTapped = ModeTapped.NULL;
                        ConsoleManager.WriteLine("RemoteControl - Card not found. Offline mode");

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new RemoteControlBelow22View(), true).ConfigureAwait(false);
                            }
                            else
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(false, string.Empty)).ConfigureAwait(false);
                            }
                        });
                        return;
                    }
                    // No ZensaVio client: unlike the other tiles, this tile does not reconnect. It
                    // opens the 2.2-and-above page regardless of the DTCO version.
                    App.MTapped = ModeTapped.NULL;
                    ConsoleManager.WriteLine("RemoteControl - Zensavio not connected. Offline mode");

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(false, string.Empty)).ConfigureAwait(false);
                    });
                });
            }
        }

        /// <summary>
        /// Routes the vehicle data tile. The lambda is async but awaits nothing, so it runs to its
        /// end on the calling thread. Below DTCO 2.2 only a message is shown. With a card, the
        /// background listener launches the page directly. Otherwise LastMode becomes
        /// VEHICLEDATAMODE and RouteAsPerDTCOVersion launches it from the pending tap. Online users
        /// must pass the user and card checks first.
        /// </summary>
        public ICommand VehicleDataCommand
        {
            get
            {
                return new Command(async() =>
                {
                    ConsoleManager.WriteLine("Vehicle Data Tapped");

                    if (App.SlClient != null)
                    {
                        // The version check comes before the card check, so an old DTCO shows the
                        // message even when a card is present.
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_2_2)}");
                            return;
                        }

                        // IsDriverCardAvailable is updated by the card-type step of the fetch
                        // chain in Receive. No new card query is sent from this command.
                        if (IsDriverCardAvailable)
                        {
                            ConsoleManager.WriteLine("Vehicle Data Tapped - Card found");

                            App.MTapped = ModeTapped.VEHICLE_DATA;
                            
                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                            {
                                if (App.UserInfo is null)
                                {
                                    App.GetUserInfo();
                                }

                                if (App.UserInfo is null)
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new NavigationPage(new LoginView());
                                    });
                                }
                                else
                                {
                                    if (!CheckCardBelongsToUser())
                                    {
                                        App.MTapped = ModeTapped.NULL;
                                        App.RMode = ReplyMode.VDOMODE;
                                        App.LastMode = ReplyMode.NULL;
                                        return;
                                    }
                                    // Loading is shown before launching. LaunchVehicleData does
                                    // not hide it itself.
                                    ShowLoading();
                                    if (App.IsBglistner)
                                    {
                                        LaunchVehicleData();
                                    }
                                    else
                                    {
                                        // LastMode records the target, and RouteAsPerDTCOVersion
                                        // then reads MTapped VEHICLE_DATA and launches the page
                                        // after its pause.
                                        App.LastMode = ReplyMode.VEHICLEDATAMODE;
                                        RouteAsPerDTCOVersion();
                                    }
                                }
                            }
                            else
                            {
                                // Offline users skip the login and ownership checks and follow the
                                // same split on the background listener as the online branch.
                                App.MTapped = ModeTapped.VEHICLE_DATA;
                                ShowLoading();
                                if (App.IsBglistner)
                                {
                                    LaunchVehicleData();
                                }
                                else
                                {
                                    App.LastMode = ReplyMode.VEHICLEDATAMODE;
                                    RouteAsPerDTCOVersion();
                                }
                            }

                        }
                        else
                        {
                            // Without a card, the message is shown, but the vehicle data page
                            // still opens. veiwModelNumber 5 and LastMode are set as on the card
                            // path.
                            ConsoleManager.WriteLine("Vehicle Data Tapped - Card not found");

                            App.veiwModelNumber = 5;
                            App.LastMode = ReplyMode.VEHICLEDATAMODE;

                            Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));
                            ShowLoading();
                            LaunchVehicleData();

                        }
                    }
                    else
                    {
                        App.MTapped = ModeTapped.VEHICLE_DATA;
                        App.RMode = ReplyMode.SEQMODE;
                        App.LastMode = ReplyMode.VEHICLEDATAMODE;

                        // With no ZensaVio client, the tap and target mode are stored so that
                        // SessionOpened can resume this screen after reconnecting. The number
                        // passed matches the view model number used for this screen.
                        Reconnect(5);
                    }
                });
            }
        }

        /// <summary>
        /// Routes the driver activity tile, which needs DTCO 1.3 or later. With the background
        /// listener, the tap and the reply modes are cleared and the activity page is pushed
        /// directly. Without it, LastMode becomes CALMODE and RouteAsPerDTCOVersion launches the
        /// calendar from the pending DRIVER_ACTIVITY tap.
        /// </summary>
        public ICommand DriverActivityCommand
        {
            get
            {
                return new Command(() =>
                {
                    ConsoleManager.WriteLine("Driver Activity Tapped");

                    if (App.SlClient != null)
                    {
                        // DTCO 1.3 is the minimum for driver activity. The same check appears
                        // again in SessionOpened, in the fetch chain in Receive and in
                        // RouteAsPerDTCOVersion.
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                            return;
                        }

                        if (IsDriverCardAvailable)
                        {
                            ConsoleManager.WriteLine("Driver Activity Tapped - Card found");

                            App.MTapped = ModeTapped.DRIVER_ACTIVITY;

                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                            {
                                if (App.UserInfo is null)
                                {
                                    App.GetUserInfo();
                                }

                                if (App.UserInfo is null)
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new NavigationPage(new LoginView());
                                    });
                                    return;
                                }

                                if (!CheckCardBelongsToUser())
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    App.RMode = ReplyMode.VDOMODE;
                                    App.LastMode = ReplyMode.NULL;
                                    return;
                                }
                                ShowLoading(string.Empty, null);
                                // Before the direct push, veiwModelNumber 4 is recorded and all
                                // pending modes are cleared, so replies arriving afterwards match
                                // no case in Receive.
                                if (App.IsBglistner)
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    App.RMode = ReplyMode.NULL;
                                    App.LastMode = ReplyMode.NULL;
                                    App.veiwModelNumber = 4;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new DriverActivityView()).ConfigureAwait(false);
                                    });
                                }
                                else
                                {
                                    // The pending DRIVER_ACTIVITY tap is resolved by
                                    // RouteAsPerDTCOVersion, which waits 500 ms with RMode NULL
                                    // and then calls LaunchCalendar.
                                    App.LastMode = ReplyMode.CALMODE;
                                    RouteAsPerDTCOVersion();
                                }
                                return;
                            }
                            else
                            {
                                ShowLoading(string.Empty, null);
                                if (App.IsBglistner)
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    App.RMode = ReplyMode.NULL;
                                    App.LastMode = ReplyMode.NULL;
                                    App.veiwModelNumber = 4;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new DriverActivityView()).ConfigureAwait(false);
                                    });
                                }
                                else
                                {
                                    App.LastMode = ReplyMode.CALMODE;
                                    RouteAsPerDTCOVersion();
                                }
                                return;
                            }

                        }
                        else
                        {
                            // No card: the tap is dropped, a message is shown and the counter
                            // fetch restarts. Since MTapped is NULL, StartFetching keeps
                            // IsFetching true and shows no loading.
                            App.MTapped = ModeTapped.NULL;
                            ConsoleManager.WriteLine("Driver Activity Tapped - Card not found");

                            Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));

                            StartFetching();
                        }
                    }
                    else
                    {
                        // No client: the tap is kept, and RMode SEQMODE stops SessionOpened from
                        // remapping it. LastMode CALMODE and the 4 given to Reconnect match the
                        // veiwModelNumber that the calendar path sets.
                        App.MTapped = ModeTapped.DRIVER_ACTIVITY;
                        App.RMode = ReplyMode.SEQMODE;
                        App.LastMode = ReplyMode.CALMODE;

                        Reconnect(4);


                    }

                });
            }
        }

        /// <summary>
        /// Routes the driver card download tile with the same structure as DriverActivityCommand.
        /// It needs DTCO 1.3, runs the online user and card checks, and then either pushes the
        /// download page under the background listener or sets LastMode to DCD and calls
        /// RouteAsPerDTCOVersion.
        /// </summary>
        public ICommand DriverCardDownloadCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (App.SlClient != null)
                    {
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                            return;
                        }

                        if (IsDriverCardAvailable)
                        {

                            ConsoleManager.WriteLine("Driver Card Download Tapped - Card found");

                            App.MTapped = ModeTapped.DCD;

                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                            {
                                if (App.UserInfo is null)
                                {
                                    App.GetUserInfo();
                                }

                                if (App.UserInfo is null)
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new NavigationPage(new LoginView());
                                    });
                                    return;
                                }
                                if (!CheckCardBelongsToUser())
                                {
                                    App.MTapped = ModeTapped.NULL;
                                    App.RMode = ReplyMode.VDOMODE;
                                    App.LastMode = ReplyMode.NULL;
                                    return;
                                }
                                ShowLoading(string.Empty, null);
                                if (App.IsBglistner)
                                {
                                    // Before pushing, veiwModelNumber is set to 6 and both reply
                                    // modes and the tap are cleared, so replies arriving
                                    // afterwards match no case in Receive.
                                    App.veiwModelNumber = 6;
                                    App.RMode = ReplyMode.NULL;
                                    App.LastMode = ReplyMode.NULL;
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new DriverCardDownloadView(), true).ConfigureAwait(false);
                                    });
                                }
                                else
                                {
                                    // LastMode DCD together with the pending DCD tap lets
                                    // RouteAsPerDTCOVersion call LaunchDCD after its pause.
                                    App.LastMode = ReplyMode.DCD;
                                    RouteAsPerDTCOVersion();
                                }

                                return;
                            }
                            else
                            {
                                ShowLoading(string.Empty, null);
                                if (App.IsBglistner)
                                {
                                    App.veiwModelNumber = 6;
                                    App.RMode = ReplyMode.NULL;
                                    App.LastMode = ReplyMode.NULL;
                                    App.MTapped = ModeTapped.NULL;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new DriverCardDownloadView(), true).ConfigureAwait(false);
                                    });
                                }
                                else
                                {
                                    App.LastMode = ReplyMode.DCD;
                                    RouteAsPerDTCOVersion();
                                }
                                return;
                            }

                        }
                        else
                        {
                            // No card: the tap is dropped, the missing-card message is shown, and
                            // the counter fetch resumes without the loading indicator.
                            App.MTapped = ModeTapped.NULL;
                            ConsoleManager.WriteLine("Driver Card Download Tapped - Card not found");
                            Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));
                            StartFetching();
                        }

                    }
                    else
                    {
                        // No client: the tap is held in SEQMODE with LastMode DCD. Reconnect gets
                        // 6, the same number LaunchDCD assigns to veiwModelNumber.
                        App.MTapped = ModeTapped.DCD;
                        App.RMode = ReplyMode.SEQMODE;
                        App.LastMode = ReplyMode.DCD;

                        Reconnect(6);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the counter page, or starts a fetch that will open it. A DTCO below 2.0, or one
        /// that fails DoesDTCOVersionQualify, gets the unavailable message. With a card, cached
        /// values open the page at once only if a fetch chain has already published them. Without
        /// the background listener, a background fetch must also be running. Otherwise MTapped is
        /// set to QUARIREX_COUNTER, and the end of the fetch chain in Receive pushes the page.
        /// </summary>
        public ICommand QUARIREXCounterCommand
        {
            get
            {
                return new Command(() =>
                {
                    ConsoleManager.WriteLine("QUARIREX Counter Tapped");

                    if (App.SlClient != null)
                    {
                        // There are two version gates. Anything below 2.0 is rejected outright,
                        // and DoesDTCOVersionQualify decides for the rest. Both show the same
                        // unavailable message.
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_0)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {TranslateExtension.ProvideValue("dtcofeaturenotavailable2")}");
                            return;
                        }

                        if (DTCOHelper.DoesDTCOVersionQualify())
                        {

                            if (IsDriverCardAvailable)
                            {
                                ConsoleManager.WriteLine("QUARIREXCounter - Card found");

                                // Unlike the other tiles, MTapped is not set before the user
                                // checks. A failed login or ownership check therefore leaves
                                // whatever tap was already pending.
                                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                {
                                    if (App.UserInfo is null)
                                    {
                                        App.GetUserInfo();
                                    }

                                    if (App.UserInfo is null)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Application.Current.MainPage = new NavigationPage(new LoginView());
                                        });
                                        return;
                                    }

                                    if (!CheckCardBelongsToUser())
                                    {
                                        App.RMode = ReplyMode.VDOMODE;
                                        return;
                                    }

                                    ShowLoading(string.Empty, null);
                                    // With the background listener no fetch is started here. If
                                    // the values are not yet published, the tap is only recorded
                                    // in MTapped and RMode, and this branch sends no request.
                                    if (App.IsBglistner)
                                    {
                                        App.MTapped = ModeTapped.NULL;
                                        App.LastMode = ReplyMode.NULL;

                                        // Example: a chain published values earlier, so
                                        // IsRadialArcUpdated is true. The page opens with those
                                        // cached values, the loading indicator shown just above is
                                        // hidden, and no request is sent.
                                        if (IsRadialArcUpdated)
                                        {
                                            HideLoading();
                                            DrivingParametersEventArgs parametersEventArgs = new DrivingParametersEventArgs(radialArcParameters, objCounterParameters);
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await Application.Current.MainPage.Navigation.PushAsync(new QUARIREXCounterTabbedView(this, parametersEventArgs), true).ConfigureAwait(false);
                                            });
                                        }
                                        else
                                        {
                                            App.RMode = ReplyMode.VDOMODE;
                                            App.MTapped = ModeTapped.QUARIREX_COUNTER;
                                        }
                                    }
                                    else
                                    {
                                        // Example: IsRadialArcUpdated is true but IsFetching is
                                        // false after a StopFetching. This falls to the else
                                        // branch, which marks the values stale and calls
                                        // StartFetching. With MTapped set, StartFetching shows
                                        // loading and sends the working-state request.
                                        if (IsRadialArcUpdated && IsFetching)
                                        {
                                            HideLoading();
                                            App.MTapped = ModeTapped.NULL;
                                            DrivingParametersEventArgs parametersEventArgs = new DrivingParametersEventArgs(radialArcParameters, objCounterParameters);
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await Application.Current.MainPage.Navigation.PushAsync(new QUARIREXCounterTabbedView(this, parametersEventArgs), true).ConfigureAwait(false);
                                            });
                                        }
                                        else
                                        {
                                            App.RMode = ReplyMode.VDOMODE;
                                            App.MTapped = ModeTapped.QUARIREX_COUNTER;
                                            // Clearing the flag forces the next publish before the
                                            // cache counts as fresh again. StartFetching is
                                            // skipped when a background fetch is already marked as
                                            // running.
                                            IsRadialArcUpdated = false;
                                            if (!IsFetching)
                                            {
                                                StartFetching();
                                            }
                                        }
                                    }

                                    return;
                                }
                                else
                                {
                                    // Offline users skip the login and ownership checks. The
                                    // listener split and the freshness test match the online
                                    // branch.
                                    ShowLoading(string.Empty, null);
                                    if (App.IsBglistner)
                                    {
                                        App.MTapped = ModeTapped.NULL;
                                        App.LastMode = ReplyMode.NULL;
                                        if (IsRadialArcUpdated)
                                        {
                                            HideLoading();
                                            DrivingParametersEventArgs parametersEventArgs = new DrivingParametersEventArgs(radialArcParameters, objCounterParameters);
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await Application.Current.MainPage.Navigation.PushAsync(new QUARIREXCounterTabbedView(this, parametersEventArgs), true).ConfigureAwait(false);
                                            });
                                        }
                                        else
                                        {
                                            App.RMode = ReplyMode.VDOMODE;
                                            App.MTapped = ModeTapped.QUARIREX_COUNTER;
                                        }
                                    }
                                    else
                                    {
                                        if (IsRadialArcUpdated && IsFetching)
                                        {
                                            HideLoading();
                                            App.MTapped = ModeTapped.NULL;
                                            DrivingParametersEventArgs parametersEventArgs = new DrivingParametersEventArgs(radialArcParameters, objCounterParameters);
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await Application.Current.MainPage.Navigation.PushAsync(new QUARIREXCounterTabbedView(this, parametersEventArgs), true).ConfigureAwait(false);
                                            });
                                        }
                                        else
                                        {
                                            App.RMode = ReplyMode.VDOMODE;
                                            App.MTapped = ModeTapped.QUARIREX_COUNTER;
                                            IsRadialArcUpdated = false;
                                            if (!IsFetching)
                                            {
                                                StartFetching();
                                            }
                                        }
                                    }
                                    return;
                                }

                            }
                            else
                            {
                                // No card: a message is shown and the fetch restarts. MTapped is
                                // not changed here, so if a tap is still pending, StartFetching
                                // shows loading and clears IsFetching.
                                ConsoleManager.WriteLine("QUARIREXCounterViewModel - Card not found");

                                Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));

                                StartFetching();
                            }
                        }
                        else
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {TranslateExtension.ProvideValue("dtcofeaturenotavailable2")}");
                        }
                    }
                    else
                    {
                        // No client: the counter tap is held with RMode SEQMODE and LastMode
                        // VDOMODE. Reconnect gets 2, the veiwModelNumber used by the VDOMODE paths
                        // in SessionOpened.
                        App.RMode = ReplyMode.SEQMODE;
                        App.LastMode = ReplyMode.VDOMODE;
                        App.MTapped = ModeTapped.QUARIREX_COUNTER;

                        Reconnect(2);
                    }
                });
            }
        }

        /// <summary>
        /// veiwModelNumber 8 is set before the page opens. Loading is shown only when a ZensaVio
        /// client exists, and the check page opens either way.
        /// </summary>
        public ICommand VehicleCheckCommand
        {
            get
            {
                return new Command(() =>
                {
                    App.veiwModelNumber = 8;
                    // The QUARIREX fetch loop is stopped before the check screen opens, so its replies
                    // do not run alongside that screen's traffic.
                    StopFetching();
                    if (App.SlClient != null)
                    {
                        ShowLoading();
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new VehicleCheckView(), true).ConfigureAwait(false);
                    });
                });
            }
        }

        /// <summary>
        /// Vehicle load, TPMS and messaging tiles push their page on the main thread without any
        /// session exchange, card check or DTCO check.
        /// </summary>
        public ICommand VehicleLoadCommand
        {
            get
            {
                return new Command(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new VehicleLoadView(), true).ConfigureAwait(false);
                    });
                });
            }
        }

        public ICommand TPMSCommand
        {
            get
            {
                return new Command(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new ConnectTPMSView(), true).ConfigureAwait(false);
                    });
                });
            }
        }

        /// <summary>
        /// When stored reminders exist, the reminder list opens. With none, the FOCUS_TIMER message
        /// is sent through MessagingCenter with this view model as sender. ConfigureAwait(true)
        /// keeps the continuation on the captured context.
        /// </summary>
        public ICommand ReminderCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (await QUARIREXCounterReminderDB.GetRecordsCountAsync().ConfigureAwait(true) > 0)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Application.Current.MainPage.Navigation.PushAsync(new ReminderView()).ConfigureAwait(false);
                        });
                    }
                    else
                    {
                        MessagingCenter.Send<QUARIREXCounterViewModel>(this, "FOCUS_TIMER");
                    }
                });
            }
        }

        /// <summary>
        /// WeeklyListCommand and DailyListCommand set the two visibility flags as opposites, so
        /// exactly one list is visible after either one runs.
        /// </summary>
        public ICommand WeeklyListCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsWeeklyVisible = true;
                    IsDailyVisible = false;
                });
            }
        }

        public ICommand DailyListCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsWeeklyVisible = false;
                    IsDailyVisible = true;
                });
            }
        }

        public ICommand MessgingCommand
        {
            get
            {
                return new Command(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new MessagingView(), true).ConfigureAwait(false);
                    });
                });
            }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Starts with a new, empty parameter object and the daily list shown. It takes the shared
        /// session metadata, whose card number later goes into pairing requests, and builds the
        /// tiles. CreateDashboardMenus is async void, so the constructor returns before its
        /// database count finishes.
        /// </summary>
        public QUARIREXCounterViewModel()
        {
            objCounterParameters = new QUARIREXCounterParameters();
            IsWeeklyVisible = false;
            IsDailyVisible = true;
            this.metaData = TachoGraphApp.Utilities.ZensavioUtilities.SessionMetaData.GetInstance();
            CreateDashboardMenus();

            // The initial arcs come from App.objCounterParametersStatic, which the fetch chain in
            // Receive updates, so a new instance starts from the last stored readings. E takes the
            // stored DriverStatus, not a sixteen-parameter field.
            radialArcParameters = new QUARIREXCounterAlgo.RadialArcParameters()
            {
                A = App.objCounterParametersStatic.SixteenParameters.RemainingDurationOfCurrentBreakRest,
                C = App.objCounterParametersStatic.SixteenParameters.RemainingCurrentDrivingTime,
                M= App.objCounterParametersStatic.SixteenParameters.RemainingTimeTillNextRestBreak,
                K= App.objCounterParametersStatic.SixteenParameters.DurationOfNextRestBreak,
                I= App.objCounterParametersStatic.SixteenParameters.TimeBeforeStartOfNextDrivingPeriod,
                G= App.objCounterParametersStatic.SixteenParameters.DurationOfNextDrivingPeriod,
                S= App.objCounterParametersStatic.SixteenParameters.RemainingCurrentDailyDrivingTime,
                E= App.objCounterParametersStatic.DriverStatus,
            };

            try
            {
                // The initial event is posted to the main thread. OnUpdateQUARIREXCounterEvent
                // overwrites the arguments with the current fields, so subscribers receive this
                // instance's new objCounterParameters rather than the static object passed here.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnUpdateQUARIREXCounterEvent(new DrivingParametersEventArgs(radialArcParameters, TachoGraphApp.App.objCounterParametersStatic));
                });
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }
        #endregion

        #region INTERFACE METHODS

        /// <summary>
        /// ConnectionFailed, ConnectionEstablished and ConnectionLost only update the loading
        /// indicator and the connection icon. They leave the reply mode and the pending tap
        /// unchanged.
        /// </summary>
        public void ConnectionFailed(ZensaVioClient client) { HideLoading(); UpdateZensavioIcon(false); }

        public void ConnectionEstablished(ZensaVioClient client) { UpdateZensavioIcon(true); }

        public void ConnectionLost(ZensaVioClient client) { HideLoading(); UpdateZensavioIcon(false); }

        /// <summary>
        /// Runs when a ZensaVio session opens. It first turns the pending tap into a reply mode,
        /// then acts on that mode: it sends the first request of the matching exchange, launches a
        /// page directly, or restarts the counter fetch. The mode it leaves in App.RMode decides
        /// how Receive reads the next reply.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine($"Mode : {App.RMode}");

            UpdateZensavioIcon(true);

            // Unless a sequence or manual exchange is in progress, the pending tap decides which
            // reply mode the newly opened session serves. A tap on anything other than the QUARIREX
            // counter is consumed here.
            if (App.RMode != ReplyMode.SEQMODE && App.RMode != ReplyMode.MANMODE)
            {
                // Example: MTapped DCD with RMode VDOMODE gives RMode DCD and clears the tap.
                // MTapped QUARIREX_COUNTER falls to the default case and gives VDOMODE, but stays
                // set, so the end of the fetch chain can open the counter page.
                switch (App.MTapped)
                {
                    case ModeTapped.DCD:
                            App.RMode = ReplyMode.DCD;
                        break;
                    case ModeTapped.DRIVER_ACTIVITY:
                            App.RMode = ReplyMode.CALMODE;
                        break;
                    case ModeTapped.REMOTE_CONTROL:
                            App.RMode = ReplyMode.HMIMODE;
                        break;
                    case ModeTapped.VEHICLE_DATA:
                            App.RMode = ReplyMode.VEHICLEDATAMODE;
                        break;
                    case ModeTapped.CHANGE_ACTIVITY:
                            App.RMode = ReplyMode.CHANGEACTIVITY;
                        break;
                    default:
                            App.RMode = ReplyMode.VDOMODE;
                        break;
                }
                if (App.MTapped != ModeTapped.QUARIREX_COUNTER)
                {
                    App.MTapped = ModeTapped.NULL;
                }
            }
            switch (App.RMode)
            {
                // SEQMODE starts the configuration sequence of the base class and records this
                // connection time in preferences.
                case ReplyMode.SEQMODE:
                        StartConfigSerialNumberCommand();
                        PreferencesUtil.LastConnectionTime = DateTime.Now;
                    break;
                // CALMODE, DCD and VEHICLEDATAMODE follow one pattern. With a card, the target
                // goes into veiwModelNumber and LastMode, the DTCO minimum is checked and the page
                // launches. Without a card, the tap is dropped and the counter fetch restarts in
                // VDOMODE with veiwModelNumber 2.
                case ReplyMode.CALMODE:
                    HideLoading();

                    if (IsDriverCardAvailable)
                    {
                        App.veiwModelNumber = 4;
                        App.LastMode = ReplyMode.CALMODE;
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                            return;
                        }
                        LaunchCalendar();
                        return;
                    }

                    // No card: the flow returns to the counter fetch, and LastMode is cleared so
                    // nothing later resumes the calendar target.
                    App.veiwModelNumber = 2;
                    App.MTapped = ModeTapped.NULL;
                    App.LastMode = ReplyMode.NULL;
                    App.RMode = ReplyMode.VDOMODE;
                    StartFetching();
                    break;
                case ReplyMode.DCD:

                    HideLoading();
                    if (IsDriverCardAvailable)
                    {
                        App.veiwModelNumber = 6;
                        App.LastMode = ReplyMode.DCD;
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                            return;
                        }
                        LaunchDCD();
                        return;
                    }
                    App.veiwModelNumber = 2;
                    App.MTapped = ModeTapped.NULL;
                    App.LastMode = ReplyMode.NULL;
                    App.RMode = ReplyMode.VDOMODE;
                    StartFetching();
                    break;
                case ReplyMode.VEHICLEDATAMODE:
                    HideLoading();

                    if (IsDriverCardAvailable)
                    {
                        App.veiwModelNumber = 5;
                        App.LastMode = ReplyMode.VEHICLEDATAMODE;
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_2_2)}");
                            return;
                        }
                        LaunchVehicleData();
                        return;
                    }
                    App.veiwModelNumber = 2;
                    App.MTapped = ModeTapped.NULL;
                    App.LastMode = ReplyMode.NULL;
                    App.RMode = ReplyMode.VDOMODE;
                    StartFetching();
                    break;
                // VDOMODE, like any mode without its own case further down, restarts the counter
                // fetch with veiwModelNumber 2.
                case ReplyMode.VDOMODE:
                    App.veiwModelNumber = 2;
                    App.RMode = ReplyMode.VDOMODE;
                    App.LastMode = ReplyMode.NULL;
                    StartFetching();
                    break;
                // MANMODE sends the fixed manual request again. Its replies are handled in the
                // MANMODE case of Receive.
                case ReplyMode.MANMODE:
                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F0000300")), 2);
                    break;
                // Above DTCO 2.2 without an HMI session, online users need user info and a valid
                // card. Either failure returns without sending anything, otherwise the pair
                // request goes out. With a session, DTCO 3.0 and later ask for the full card
                // identification, and versions above 2.2 but below 3.0 send nothing here. At or
                // below 2.2 the driver card number is requested.
                case ReplyMode.HMIMODE:
                    if (PreferencesUtil.DTCOVersion > DTCOConstants.DTCO_2_2)
                    {
                        if (!PreferencesUtil.IsHMISessionEnabled)
                        {
                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                            {
                                if (App.UserInfo is null)
                                {
                                    App.GetUserInfo();
                                }

                                if (App.UserInfo is null)
                                {
                                    return;
                                }
                                if (!App.UserInfo.ValidateUserCard())
                                {
                                    return;
                                }
                            }
                            HideLoading();
                            App.veiwModelNumber = 3;
                            App.LastMode = ReplyMode.HMIMODE;
                            // The pair request joins PAIRHMICLIENT and the card number from the
                            // session metadata into one hex string.
                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), 2);
                        }
                        else
                        {
                            App.veiwModelNumber = 3;
                            if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                            {
                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)), 2);
                            }
                        }
                    }
                    else
                    {
                        App.veiwModelNumber = 3;
                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), 2);
                    }
                    break;
                // MANUALPINGMODE clears the tap and LastMode but sends nothing and does not
                // restart the fetch.
                case ReplyMode.MANUALPINGMODE:
                    App.veiwModelNumber = 2;
                    App.MTapped = ModeTapped.NULL;
                    App.LastMode = ReplyMode.NULL;
                    break;
                // With an HMI session, App.DriverStatus, copied from arc value E on the last
                // sixteen-parameter reply, picks the action. Status 1 restarts the fetch. Statuses
                // 2, 3 and 4 open the change-activity popup with Rest, Working and Available. Any
                // other status does nothing. Without a session the pair request is sent first.
                case ReplyMode.CHANGEACTIVITY:
                    if (PreferencesUtil.IsHMISessionEnabled)
                    {
                        switch (App.DriverStatus)
                        {
                            default:
                                break;
                            case 1:                                
                                App.veiwModelNumber = 2;
                                App.RMode = ReplyMode.VDOMODE;
                                StartFetching();
                                break;
                            case 2:
                                App.RMode = ReplyMode.VDOMODE;
                                Application.Current.MainPage.Navigation.PushPopupAsync(new ChangeActivityPopup(ActivityType.Rest));
                                break;
                            case 3:
                                App.RMode = ReplyMode.VDOMODE;
                                Application.Current.MainPage.Navigation.PushPopupAsync(new ChangeActivityPopup(ActivityType.Working));
                                break;
                            case 4:
                                App.RMode = ReplyMode.VDOMODE;
                                Application.Current.MainPage.Navigation.PushPopupAsync(new ChangeActivityPopup(ActivityType.Available));
                                break;
                        }
                    }
                    else
                    {
                        // The pairing reply to this request is read in the CHANGEACTIVITY case of
                        // Receive.
                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), 2);
                    }
                    break;
                default:
                    App.veiwModelNumber = 2;
                    App.RMode = ReplyMode.VDOMODE;
                    StartFetching();
                    break;
            }
        }

        public void SessionClosed(ZensaVioClient client) { HideLoading(); UpdateZensavioIcon(false); }

        /// <summary>
        /// Handles replies delivered by the ZensaVio client. The reply is cut down to its hex
        /// payload. The 7E and 7F007F replies trigger a resend or a session reset, and every reply
        /// is then dispatched on App.RMode. The method is async void but awaits nothing itself, so
        /// it runs to completion on the calling thread. Anything that escapes the catches inside
        /// the cases reaches the outer catch.
        /// </summary>
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                // App.retryCount is cleared on every reply, whatever its content.
                App.retryCount = 0;
                string replyData = msg.ToHexString();
                // Drops the first 10 and the last 2 hex characters. Example: a 24-character string
                // keeps the 12 characters starting at index 10. A string shorter than 12
                // characters makes Substring throw, which lands in the outer catch.
                replyData = replyData.Substring(10, replyData.Length - 10 - 2);

                var iface = msg.GetInterface();

                ConsoleManager.WriteLine($"RMode : {App.RMode} ReplyData : {replyData}");

                // The reply strings 7E and 7F007F resend the last command stored in CommandResend.
                // retry_count is incremented first, so the first and second such replies resend,
                // and the third resets the count, sets App.IsReconnect and force-closes the
                // session. Processing then still continues into the mode switch below.
                if (StringHelper.EqualsIgnoreCase(replyData, "7E") || StringHelper.EqualsIgnoreCase(replyData, "7F007F"))
                {
                    retry_count = retry_count + 1;
                    if (retry_count < 3)
                    {
                        OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                    }
                    else
                    {
                        retry_count = 0;
                        App.IsReconnect = true;
                        App.SlClient?.ForceCloseSession();
                    }
                }

                // When no periodic card check is running, a VDOMODE reply hides loading and sets
                // RMode to NULL. The switch below then matches no case, and the fetch chain does
                // not parse that reply.
                if (!IsPeriodicCardCheck && App.RMode == ReplyMode.VDOMODE)
                {
                    HideLoading();
                    App.RMode = ReplyMode.NULL;
                }

                switch (App.RMode)
                {
                    // SEQMODE replies go to the base sequence handler, tagged with this view
                    // model's identifier.
                    case ReplyMode.SEQMODE:
                        OnBaseReceive(iface, replyData, VIEW_MODEL.QUARIREX_COUNTER_VIEW_MODEL);
                        break;
                    case ReplyMode.VDOMODE:
                        try
                        {
                            // Only K-line replies are parsed, and only while the background
                            // listener is off. Any other reply in this mode is ignored.
                            if (iface == ZensaVioConstatnts.KLINE)
                            {
                                    // The QUARIREX fetch is a chain in which each recognised reply
                                    // sends the next K-line request. The order is working state,
                                    // card type, name, card number, sixteen parameters, cumulated
                                    // week time, ongoing activity, speed, voltage, then the two
                                    // extended blocks on DTCO 2.2 and later. Any unrecognised
                                    // reply restarts the chain from the top.
                                    if (!App.IsBglistner)
                                    {
                                        // Each step compares the four hex characters at index 2 of
                                        // the payload with the response code it expects.
                                        if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_WORKING_STATE))
                                        {
                                            // The status decoded here later becomes arc value E
                                            // and App.DriverStatus. DriverState is derived from
                                            // it.
                                            objCounterParameters.DriverStatus = DTCOHelper.ReturnDriverStatus(replyData);
                                            objCounterParameters.DriverState = DTCOHelper.ReturnDriverState(objCounterParameters.DriverStatus);
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_TYPE)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_CARD_TYPE))
                                        {
                                            // The card-type test compares the first eight hex
                                            // characters. App.cardCheck works as a latch: it is
                                            // set when the missing-card message is shown and
                                            // cleared when a driver card is seen. The message and
                                            // the log line therefore appear once per change, not
                                            // on every poll.
                                            if (replyData.Substring(0, 8).Equals(DTCOConstants.CARD_TYPE_DRIVER_CARD))
                                            {
                                                IsDriverCardAvailable = true;
                                                
                                                if (App.cardCheck)
                                                {
                                                    ConsoleManager.WriteLine("Driver card found");
                                                    App.cardCheck = false;
                                                }
                                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_NAME)), 2);
                                                objCounterParameters.DriverCard = true;
                                            }
                                            else
                                            {
                                                // A missing card ends the chain here. No next
                                                // request is sent, the pending tap and the reply
                                                // mode are cleared, and the background fetch flags
                                                // are stopped.
                                                HideLoading();
                                                IsDriverCardAvailable = false;
                                                IsPeriodicCardCheck = false;
                                                App.RMode = ReplyMode.NULL;
                                                App.MTapped = ModeTapped.NULL;
                                                objCounterParameters.DriverCard = false;
                                                if (!App.cardCheck)
                                                {
                                                    App.cardCheck = true;
                                                    ConsoleManager.WriteLine("Driver card not found");
                                                    Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));
                                                }

                                                if(IsFetching)
                                                {
                                                    StopFetching();
                                                }
                                            }
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_NAME))
                                        {
                                            // The decoded name is stored both in preferences and
                                            // on the counter object.
                                            PreferencesUtil.DriverName = objCounterParameters.DriverName = DTCOHelper.ReturnDriverNameWithEncoding(replyData);
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_CARD))
                                        {
                                            // The card number is saved to preferences as well,
                                            // where later user checks can compare it.
                                            objCounterParameters.DriverCardNumber = PreferencesUtil.DriverCardNumber = DTCOHelper.ReturnCardNumber(replyData);

                                            // Online users have the card checked against the
                                            // logged-in user. A missing user, or a card that fails
                                            // ValidateUserCard, restarts the chain at the
                                            // working-state request, and break leaves the switch
                                            // without reaching the version dispatch below.
                                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                            {
                                                ConsoleManager.WriteLine($"Driver Name - {App.UserInfo?.DriverName}");

                                                if (App.UserInfo is null)
                                                {
                                                    App.GetUserInfo();
                                                }

                                                if (App.UserInfo is null)
                                                {
                                                    HideLoading();
                                                    IsPeriodicCardCheck = false;
                                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);
                                                    break;
                                                }

                                                if (!App.UserInfo.ValidateUserCard())
                                                {
                                                    HideLoading();
                                                    IsPeriodicCardCheck = false;
                                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);
                                                    break;
                                                }
                                            }

                                            // A qualifying DTCO continues with the
                                            // sixteen-parameter request. Otherwise the counter
                                            // cannot be read, and the pending tap is served
                                            // directly. A counter tap only shows the unavailable
                                            // message below 2.2. Vehicle data, activity and
                                            // download taps launch their page if the DTCO minimum
                                            // is met. Any other tap value restarts the fetch. The
                                            // tap is then cleared in each of these branches.
                                            if (DTCOHelper.DoesDTCOVersionQualify())
                                            {

                                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_QUARIREX_SIXTEEN_PARAMETERS)), 2);
                                            }
                                            else
                                            {
                                                if (App.MTapped == ModeTapped.QUARIREX_COUNTER)
                                                {
                                                    App.veiwModelNumber = 2;
                                                    App.LastMode = ReplyMode.VDOMODE;
                                                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                                                    {
                                                        Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {TranslateExtension.ProvideValue("dtcofeaturenotavailable2")}");
                                                    }
                                                }
                                                else if (App.MTapped == ModeTapped.VEHICLE_DATA)
                                                {
                                                    App.veiwModelNumber = 5;
                                                    App.LastMode = ReplyMode.VEHICLEDATAMODE;
                                                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                                                    {
                                                        Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_2_2)}");
                                                    }
                                                    else
                                                    {
                                                        LaunchVehicleData();
                                                    }
                                                }
                                                else if (App.MTapped == ModeTapped.DRIVER_ACTIVITY)
                                                {
                                                    App.veiwModelNumber = 4;
                                                    App.LastMode = ReplyMode.CALMODE;
                                                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                                                    {
                                                        Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                                                    }
                                                    else
                                                    {
                                                        LaunchCalendar();
                                                    }
                                                }
                                                else if (App.MTapped == ModeTapped.DCD)
                                                {
                                                    App.veiwModelNumber = 6;
                                                    App.LastMode = ReplyMode.DCD;
                                                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                                                    {
                                                        Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                                                    }
                                                    else
                                                    {
                                                        LaunchDCD();
                                                    }
                                                }
                                                else
                                                {
                                                    // With no recognised tap pending, the chain starts
                                                    // again from the working-state request instead of
                                                    // reading the counters.
                                                    StartFetching();
                                                }
                                                App.MTapped = ModeTapped.NULL;
                                            }
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_QUARIREX_SIXTEEN_PARAMETERS))
                                        {
                                            // Reaching this step marks the counter as supported in
                                            // preferences. A reply containing the tested pattern
                                            // gives empty parameter objects and the fixed default
                                            // arcs. Otherwise all sixteen values are parsed and
                                            // copied into the arc fields, with E taken from the
                                            // driver status read at the start of the chain.
                                            PreferencesUtil.IsQUARIREXCounterEnabled = true;
                                            if (replyData.Contains("FD8DFFFFFFFFFFFFFFFFFFF"))
                                            {
                                                objCounterParameters.SixteenParameters = new SixteenDrivingParameters();
                                                objCounterParameters.SixteenParametersHHMM = new SixteenDrivingParametersHHMM();
                                                radialArcParameters = new RadialArcParameters()
                                                {
                                                    A = 600,
                                                    C = 0,
                                                    M = 0,
                                                    K = 0,
                                                    I = 0,
                                                    G = 0,
                                                    S = 0,
                                                    E = 2,
                                                };
                                            }
                                            else
                                            {
                                                objCounterParameters.SixteenParameters = DTCOHelper.GetSixteenParameters(replyData);
                                                objCounterParameters.SixteenParametersHHMM = DTCOHelper.GetSixteenParametersHHMM(replyData);
                                                radialArcParameters = new RadialArcParameters()
                                                {
                                                    A = objCounterParameters.SixteenParameters.RemainingDurationOfCurrentBreakRest,
                                                    C = objCounterParameters.SixteenParameters.RemainingCurrentDrivingTime,
                                                    M = objCounterParameters.SixteenParameters.RemainingTimeTillNextRestBreak,
                                                    K = objCounterParameters.SixteenParameters.DurationOfNextRestBreak,
                                                    I = objCounterParameters.SixteenParameters.TimeBeforeStartOfNextDrivingPeriod,
                                                    G = objCounterParameters.SixteenParameters.DurationOfNextDrivingPeriod,
                                                    S = objCounterParameters.SixteenParameters.RemainingCurrentDailyDrivingTime,
                                                    E = objCounterParameters.DriverStatus,
                                                };

                                            }

                                            ConsoleManager.WriteLine($"Radial Arc Parameter - A {radialArcParameters.A} C {radialArcParameters.C} M {radialArcParameters.M} K {radialArcParameters.K} I {radialArcParameters.I} G {radialArcParameters.G} S {radialArcParameters.S} E {radialArcParameters.E}");

                                            // Example: status 1 with S at 0 shows the
                                            // daily-driving message and sets the latch. The next
                                            // poll with the same values stays quiet. A reply with
                                            // status 2 clears the latch, so the message can show
                                            // again.
                                            App.DriverStatus = radialArcParameters.E;
                                            if (App.DriverStatus == 1)
                                            {
                                                if (radialArcParameters.S == 0 && !dailyDriving)
                                                {
                                                    dailyDriving = true;
                                                    Utility.ShowMessage(TranslateExtension.ProvideValue("daily_driving_over"));
                                                }
                                            }
                                            else
                                            {
                                                dailyDriving = false;
                                            }
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK))
                                        {
                                            // This step and the next three parse their value only
                                            // if the reply lacks the tested pattern. Otherwise the
                                            // previous value stays in objCounterParameters. Either
                                            // way the next request is sent, so the chain keeps
                                            // moving.
                                            if (!replyData.Contains("F938FFFFFFFFFFFFFFFFFFF"))
                                            {
                                                objCounterParameters.CumulatedDrivingTimePreviousAndCurrentWeek = DTCOHelper.GetCumulatedDrivingTimePreviousAndCurrentWeek(replyData);
                                                objCounterParameters.CumulatedDrivingTimePreviousAndCurrentWeekHHMM = DTCOHelper.CalcTime(objCounterParameters.CumulatedDrivingTimePreviousAndCurrentWeek);
                                            }
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_CURRENT_DURATION_OF_ONGOING_ACTIVITY)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_CURRENT_DURATION_OF_ONGOING_ACTIVITY))
                                        {
                                            if (!replyData.Contains("F927FFFFFFFFFFFFFFFFFFF"))
                                            {
                                                objCounterParameters.ElapsedDurationOfCurrentActivity = DTCOHelper.GetElapsedDurationOfCurrentActivity(replyData);
                                                objCounterParameters.ElapsedDurationOfCurrentActivityHHMM = DTCOHelper.GetElapsedDurationOfCurrentActivityHHMM(replyData);
                                            }
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TACHOGRAPHVEHICLE_SPEED)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_TACHOGRAPHVEHICLE_SPEED))
                                        {
                                            if (!replyData.Contains("F902FFFFFFFFFFFFFFFFFFF"))
                                            {
                                                objCounterParameters.TachographVehicleSpeed = DTCOHelper.ReturnSpeed(replyData);
                                            }
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TACHOGRAPH_VOLTAGE)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_TACHOGRAPH_VOLTAGE))
                                        {
                                            if (!replyData.Contains("FD01FFFFFFFFFFFFFFFFFFF"))
                                            {
                                                objCounterParameters.A1Voltage = DTCOHelper.ReturnA1Voltage(replyData);
                                                objCounterParameters.A2Voltage = DTCOHelper.ReturnA2Voltage(replyData);
                                            }

                                            // DTCO 2.2 and later continue with the two extended
                                            // requests. Earlier versions end the chain here and
                                            // publish the values, as the second extended step does
                                            // for later versions.
                                            if(PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                                            {
                                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_QUARIREX1_EXTENDED)), 2);
                                            }
                                            else
                                            {
                                                // Publishing stores the values in
                                                // App.objCounterParametersStatic, marks the arcs as
                                                // updated and posts the event to the main thread.
                                                // The catch logs any exception and restarts the
                                                // fetch.
                                                App.objCounterParametersStatic = this.objCounterParameters;

                                                DrivingParametersEventArgs parametersEventArgs = new DrivingParametersEventArgs(radialArcParameters, objCounterParameters);

                                                try
                                                {
                                                    IsRadialArcUpdated = true;
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        OnUpdateQUARIREXCounterEvent(parametersEventArgs);
                                                    });
                                                }
                                                catch (Exception ex)
                                                {
                                                    ConsoleManager.WriteLine($"{ex}");
                                                    StartFetching();
                                                }

                                                // A pending counter tap is consumed: loading is
                                                // hidden, and the tabbed page is pushed when it is
                                                // not already on top of the navigation stack and a
                                                // client exists. This end of the chain does not
                                                // restart the fetch itself. With no counter tap,
                                                // RouteAsPerDTCOVersion handles whatever tap is
                                                // pending after its pause.
                                                if (App.MTapped == ModeTapped.QUARIREX_COUNTER)
                                                {
                                                    HideLoading();
                                                    App.MTapped = ModeTapped.NULL;
                                                    App.LastMode = ReplyMode.NULL;
                                                    if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(QUARIREXCounterTabbedView))
                                                    {
                                                        if (App.SlClient != null)
                                                        {
                                                            Device.BeginInvokeOnMainThread(async () =>
                                                            {
                                                                await Application.Current.MainPage.Navigation.PushAsync(new QUARIREXCounterTabbedView(this, parametersEventArgs), true).ConfigureAwait(false);
                                                            });
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    RouteAsPerDTCOVersion();
                                                }
                                            }                                           
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_QUARIREX1_EXTENDED))
                                        {
                                            // The position pairs given to GetMinutes run one after
                                            // another: 6 and 10 for the remaining weekly driving
                                            // time, then 10 and 12 for the type of the next break.
                                            // CalcTime formats the first value.
                                            if (!replyData.Contains("FD8EFFFFFFFFFFFFFFFFFFF"))
                                            {
                                                objCounterParameters.RemainingDrivingTimeTillNextWeeklyRestPeriod = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 6, 10));
                                                objCounterParameters.TypeOfNextBreakRest = DTCOHelper.GetMinutes(replyData, 10, 12).ToString() ?? "";
                                            }
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_QUARIREX2_EXTENDED)), 2);
                                        }
                                        else if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_QUARIREX2_EXTENDED))
                                        {
                                                // A reply containing the tested pattern resets only
                                                // the arc values to the defaults, and the extended
                                                // fields of objCounterParameters keep their earlier
                                                // values. Otherwise each field is read from
                                                // consecutive positions: pairs 6-10 through 30-34
                                                // for times, two-character weekly rest counts at 34
                                                // and 36, then 38-42 and 42-46 for working times.
                                                if (replyData.Contains("FD8FFFFFFFFFFFFFFFFFFFF"))
                                                {
                                                    radialArcParameters = new RadialArcParameters()
                                                    {
                                                        A = 600,
                                                        C = 0,
                                                        M = 0,
                                                        K = 0,
                                                        I = 0,
                                                        G = 0,
                                                        S = 0,
                                                        E = 2,
                                                    };
                                                }
                                                else
                                                {
                                                    objCounterParameters.ContinuousDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 6, 10));
                                                    objCounterParameters.DailyDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 10, 14));
                                                    objCounterParameters.TwoWeeksDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 14, 18));
                                                    objCounterParameters.WeeklyDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 18, 22));
                                                    objCounterParameters.CumulativeBreakTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 22, 26));
                                                    objCounterParameters.DurationOfCurrentRest = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 26, 30));
                                                    // The current rest is also saved to preferences as
                                                    // raw minutes, without the CalcTime formatting.
                                                    PreferencesUtil.DurationOfCurrentRest = DTCOHelper.GetMinutes(replyData, 26, 30).ToString() ?? "";
                                                    objCounterParameters.DurationOfCurrentRestPeriod = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 30, 34));
                                                    objCounterParameters.DetectedWeeklyRestsForCurrentWeek = DTCOHelper.WeeklyRestsCalculator(replyData.Substring(34, 2));
                                                    objCounterParameters.DetectedWeeklyRestsForLastWeek = DTCOHelper.WeeklyRestsCalculator(replyData.Substring(36, 2));
                                                    objCounterParameters.CurrentDailyWorkingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 38, 42));
                                                    objCounterParameters.CurrentWeekWorkingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 42, 46));
                                                    // The registration number comes from preferences,
                                                    // not from the reply.
                                                    objCounterParameters.VehicleRegistrationNumber = PreferencesUtil.VRN;
                                                }

                                                // Publishing matches the pre-2.2 end of the chain:
                                                // the values are stored in the static field, the
                                                // arcs are marked updated and the event is posted.
                                                App.objCounterParametersStatic = this.objCounterParameters;

                                                DrivingParametersEventArgs parametersEventArgs = new DrivingParametersEventArgs(radialArcParameters, objCounterParameters);

                                                try
                                                {
                                                    IsRadialArcUpdated = true;
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        OnUpdateQUARIREXCounterEvent(parametersEventArgs);
                                                    });
                                                }
                                                catch (Exception ex)
                                                {
                                                    ConsoleManager.WriteLine($"{ex}");
                                                    StartFetching();
                                                }

                                                if (App.MTapped == ModeTapped.QUARIREX_COUNTER)
                                                {
                                                    HideLoading();
                                                    App.MTapped = ModeTapped.NULL;
                                                    App.LastMode = ReplyMode.NULL;
                                                    // Unlike the pre-2.2 end of the chain, a served
                                                    // counter tap restarts the fetch here before the
                                                    // page push. MTapped is already NULL at this point,
                                                    // so IsFetching stays true and later
                                                    // QUARIREXCounterCommand taps can use the cached
                                                    // values.
                                                    StartFetching();
                                                    if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(QUARIREXCounterTabbedView))
                                                    {
                                                        if (App.SlClient != null)
                                                        {
                                                            Device.BeginInvokeOnMainThread(async () =>
                                                            {
                                                                await Application.Current.MainPage.Navigation.PushAsync(new QUARIREXCounterTabbedView(this, parametersEventArgs), true).ConfigureAwait(false);
                                                            });
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // With no counter tap pending, RouteAsPerDTCOVersion
                                                    // handles any other tap after its pause.
                                                    RouteAsPerDTCOVersion();
                                                }
                                        }
                                        else
                                        {
                                            StartFetching();
                                        }
                                    }
                            }

                        }
                        catch (Exception e)
                        {
                            // An exception while parsing, such as a Substring past the end of a
                            // short payload, hides loading and restarts the fetch.
                            HideLoading();
                            StartFetching();
                            ConsoleManager.WriteLine($"{e}");
                        }
                        break;
                    case ReplyMode.CHANGEACTIVITY:
                        try
                        {
                            // Replies first pass through CheckRemoteControlErrorResponse, and the
                            // checks below work on its result.
                            HideLoading();
                            replyData = CheckRemoteControlErrorResponse(replyData);
                            // A pairing response goes to NavigateToPairDriverCard with the eight
                            // hex characters at index 10 and the eight at index 18. LastMode
                            // records that the pairing came from a change of activity.
                            if (replyData.Contains(CommandSet.RESPONSE_PAIRHMICLIENT))
                            {
                                App.LastMode = ReplyMode.CHANGEACTIVITY;
                                NavigateToPairDriverCard(replyData.Substring(10, 8), replyData.Substring(18, 8));
                                break;
                            }
                            // 7F3135 clears the HMI session flag, deletes the HMISessionDB record
                            // for the current card number on the main thread, and sends the pair
                            // request again. metaData is fetched first if it is null.
                            if (StringHelper.EqualsIgnoreCase(replyData, "7F3135"))
                            {
                                PreferencesUtil.IsHMISessionEnabled = false;
                                if (metaData == null)
                                {
                                    metaData = SessionMetaData.GetInstance();
                                }

                                if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await HMISessionDB.DeleteRecordAsync(metaData.CardNumber);
                                    });
                                }

                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), 2);
                            }
                            else
                            {
                                // Any other reply ends the change of activity. The tap is cleared,
                                // the listed replies show their message, and the counter fetch
                                // restarts.
                                App.MTapped = ModeTapped.NULL;
                                if (StringHelper.EqualsIgnoreCase(replyData, "7F3121"))
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("clear_token"));
                                }
                                else if(StringHelper.EqualsIgnoreCase(replyData, "7F3122"))
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                                }
                                else if (StringHelper.EqualsIgnoreCase(replyData, "7F3137") || StringHelper.EqualsIgnoreCase(replyData, "7F3131") || StringHelper.EqualsIgnoreCase(replyData, "7F3178"))
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("general_message"));
                                }
                                StartFetching();
                            }

                        }
                        catch (Exception e)
                        {
                            HideLoading();
                            StartFetching();
                            ConsoleManager.WriteLine($"{e}");
                        }
                        break;
                    case ReplyMode.CALMODE:
                        // In CALMODE, a missing-card reply shows a message and sets RMode to NULL.
                        // A card number or full card identification reply launches the calendar,
                        // and so does any reply containing 7F31 below DTCO 2.2. Other replies are
                        // ignored.
                        if (StringHelper.EqualsIgnoreCase(replyData, "7F2222") || replyData.Contains(CommandSet.NO_CARD_INSERTED))
                        {
                            Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));
                            App.RMode = ReplyMode.NULL;
                        }
                        else if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD) || replyData.Contains(DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1))
                        {
                            LaunchCalendar();
                        }
                        else if (replyData.Contains("7F31") && PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                        {
                            LaunchCalendar();
                        }
                        break;
                    case ReplyMode.VEHICLEDATAMODE:
                        // On a missing card, the user must confirm the message before the vehicle
                        // data page opens. RMode is left unchanged here.
                        if (StringHelper.EqualsIgnoreCase(replyData, "7F2222") || replyData.Contains(CommandSet.NO_CARD_INSERTED))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (await Utility.ShowMessageOKResult(TranslateExtension.ProvideValue("driver_card_not_inserted")).ConfigureAwait(true))
                                {
                                    LaunchVehicleData();
                                }
                            });
                        }
                        else if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD) || replyData.Contains(DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1))
                        {
                            LaunchVehicleData();
                        }
                        break;
                    case ReplyMode.DCD:
                        if (StringHelper.EqualsIgnoreCase(replyData, "7F2222") || replyData.Contains(CommandSet.NO_CARD_INSERTED))
                        {
                            // In DCD mode, a missing card ends the mode with RMode NULL. A card
                            // reply goes through the user and ownership checks of LaunchDCD before
                            // the download page opens.
                            App.RMode = ReplyMode.NULL;
                            Utility.ShowMessage(TranslateExtension.ProvideValue("driver_card_not_inserted"));
                        }
                        else if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD) || replyData.Contains(DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1))
                        {
                            LaunchDCD();
                        }
                        break;
                    case ReplyMode.MANMODE:
                        App.MTapped = ModeTapped.NULL;
                        // Manual mode steps through the sub-commands 0300 and then 0200 based on
                        // the reply. A reply containing "7103F00002" (below DTCO 3.0, or with
                        // status 10: entries due) carries data that is passed to the remote
                        // control page.
                        if (StringHelper.EqualsIgnoreCase(replyData, "7F2222"))
                        {
                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F0000300")), 2);
                        }
                        else if (replyData.Contains("7F3124"))
                        {
                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F0000200")), 2);
                        }
                        else if (replyData.Contains("7103F00002") && (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0 || replyData.Substring(10, 2) == "10"))
                        {
                            // The whole payload is passed to the remote control page as its second
                            // argument. Loading is hidden on the main thread first.
                            App.veiwModelNumber = 3;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                HideLoading();
                                await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(false, replyData)).ConfigureAwait(false);
                            });
                        }
                        else
                        {
                            // Any other manual reply opens the 2.2-and-above remote control page.
                            // Its first argument is true below DTCO 3.0 and follows
                            // IsHMISessionEnabled from 3.0 on.
                            App.veiwModelNumber = 3;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                HideLoading();
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    if (PreferencesUtil.IsHMISessionEnabled)
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(true, string.Empty)).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(false, string.Empty)).ConfigureAwait(false);
                                    }
                                }
                                else
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(true, string.Empty)).ConfigureAwait(false);
                                }
                            });
                        }
                        break;
                    case ReplyMode.HMIMODE:
                        // On a missing card, the remote control page for the DTCO version opens
                        // once the user confirms. DTCO 3.0 and later then go through the pairing
                        // and session-status replies below. Exactly 2.2 switches to MANMODE with
                        // the manual request, and below 2.2 a card number reply opens the older
                        // page.
                        if (StringHelper.EqualsIgnoreCase(replyData, "7F2222") || replyData.Contains(CommandSet.NO_CARD_INSERTED))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (await Utility.ShowMessageOKResult(TranslateExtension.ProvideValue("driver_card_not_inserted")).ConfigureAwait(true))
                                {
                                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControlBelow22View()).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(false, string.Empty)).ConfigureAwait(false);
                                    }
                                }
                            });
                        }
                        else if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                        {
                            if (replyData.Contains(CommandSet.RESPONSE_PAIRHMICLIENT))
                            {
                                App.LastMode = ReplyMode.HMIMODE;
                                // Pairing replies are split as in the change-activity case, but
                                // LastMode records HMIMODE as the source.
                                NavigateToPairDriverCard(replyData.Substring(10, 8), replyData.Substring(18, 8));
                            }
                            else if (StringHelper.EqualsIgnoreCase(replyData, "7F3135"))
                            {
                                PreferencesUtil.IsHMISessionEnabled = false;
                                if (metaData == null)
                                {
                                    metaData = SessionMetaData.GetInstance();
                                }

                                if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await HMISessionDB.DeleteRecordAsync(metaData.CardNumber);
                                    });
                                }

                                // As in the change-activity case, 7F3135 drops the stored HMI
                                // session and asks to pair again with the current card number.
                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), 2);
                            }
                            else if (StringHelper.EqualsIgnoreCase(replyData, "7F3121"))
                            {
                                // 7F3121 shows the clear-token message, drops the tap and resumes
                                // the counter fetch.
                                Utility.ShowMessage(TranslateExtension.ProvideValue("clear_token"));
                                App.MTapped = ModeTapped.NULL;
                                StartFetching();
                            }
                            else if (StringHelper.EqualsIgnoreCase(replyData, "7F3122"))
                            {
                                // 7F3122 opens the remote control page, and skips the session
                                // query only when an HMI session is already enabled.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    if (PreferencesUtil.IsHMISessionEnabled)
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(skipHMISessionQuery: true, setDriverCardNumber: string.Empty), true).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new RemoteControl22AndAboveView(skipHMISessionQuery: false, setDriverCardNumber: string.Empty), true).ConfigureAwait(false);
                                    }
                                });
                            }
                            else if (StringHelper.EqualsIgnoreCase(replyData, "7F3137") || StringHelper.EqualsIgnoreCase(replyData, "7F3131") || StringHelper.EqualsIgnoreCase(replyData, "7F3178"))
                            {
                                Utility.ShowMessage(TranslateExtension.ProvideValue("general_message"));
                                App.MTapped = ModeTapped.NULL;
                                StartFetching();
                            }
                            else
                            {
                                // proceed starts as true and manualCommand as empty. A
                                // session-status reply is checked on its two hex characters at
                                // index 8. Statuses 01, 20, 2F, 21 and 22 each show a message,
                                // clear the tap and stop, and 20 also clears the stored HMI
                                // session. One of the three listed responses that passes switches
                                // to MANMODE with manualCommand 3103F0000200. Other replies reach
                                // OnBaseReceiveHMI with an empty command.
                                bool proceed = true;
                                string manualCommand = String.Empty;

                                if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP)
                                    || replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE) || replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))                                
                                {
                                    if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                                    {
                                        string status = replyData.Substring(8, 2);

                                        if (status.Equals("01"))
                                        {
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("confirm_hmi_message"));
                                            App.MTapped = ModeTapped.NULL;
                                            proceed = false;
                                        }
                                        else if (status.Equals("20") || status.Equals("2F") || status.Equals("21"))
                                        {
                                            //Session can not be opened. Reset session status here.
                                            if (status.Equals("20"))
                                            {
                                                PreferencesUtil.IsHMISessionEnabled = false;
                                                if (metaData == null)
                                                {
                                                    metaData = SessionMetaData.GetInstance();
                                                }

                                                if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                                                {
                                                    Device.BeginInvokeOnMainThread(async () =>
                                                    {
                                                        await HMISessionDB.DeleteRecordAsync(metaData.CardNumber).ConfigureAwait(true);
                                                    });
                                                }
                                            }
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("session_rejected"));
                                            App.MTapped = ModeTapped.NULL;
                                            proceed = false;
                                        }
                                        else if (status.Equals("22"))
                                        {
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                                            App.MTapped = ModeTapped.NULL;
                                            proceed = false;
                                        }
                                    }

                                    if (proceed)
                                    {
                                        App.RMode = ReplyMode.MANMODE;
                                        manualCommand = "3103F0000200";
                                    }
                                }

                                if (proceed)
                                {
                                    OnBaseReceiveHMI(replyData, manualCommand);
                                }
                                else
                                {
                                    // A rejected or refused session returns to the counter fetch.
                                    StartFetching();
                                }
                            }
                        }
                        else if (PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_2_2)
                        {
                            // Exactly DTCO 2.2 skips the session handling and starts the manual
                            // exchange in MANMODE.
                            App.RMode = ReplyMode.MANMODE;
                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F0000300")), 2);
                        }
                        else if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                        {
                            if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD))
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(new RemoteControlBelow22View()).ConfigureAwait(false);
                                });
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception outside the catches inside the cases hides loading, sets
                // App.IsSequenceRunning and is logged with the base seq_no value. The reply is
                // then dropped.
                HideLoading();
                App.IsSequenceRunning = true;
                ConsoleManager.WriteLine($"sequenceNo: {seq_no}, Exception: {ex}");
            }
        }

        /// <summary>
        /// Errors hide loading, log the error code and go to the base error handler. Busy only
        /// marks the connection icon as connected.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError error) { HideLoading(); ConsoleManager.WriteLine($"Error - {error.Code}"); OnBaseError(client, error); }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg) { UpdateZensavioIcon(true); }

        #endregion

        #region METHODS

        /// <summary>
        /// Method for Creating DashboardMenus
        /// </summary>
        public async void CreateDashboardMenus()
        {
            // Async void, called from the constructor without awaiting. It reads the reminder
            // count first, and a count above zero gives the reminder tile a red badge. Every Add
            // is guarded by a MenuType check, and existing reminder and download tiles only get
            // their badge updated, so calling it again refreshes badges without duplicating tiles.
            // Exceptions are logged.
            try
            {
                var count = await QUARIREXCounterReminderDB.GetRecordsCountAsync().ConfigureAwait(true);
                var itemscount = count > 0;
                var badgeColor = Color.Default;

                if (DashboardMenuModelList == null)
                {
                    DashboardMenuModelList = new System.Collections.ObjectModel.ObservableCollection<DashboardMenuModel>();
                }

                // Offline users get five fixed tiles: remote control, counter, vehicle data,
                // driver activity and reminder, with no privilege checks.
                if (PreferencesUtil.AppConnectionType == ConnectionType.OFFLINE)
                {
                    IsTPMSVisible = IsMessagingVisible = false;

                    if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.RemoteControl))
                    {
                        DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.RemoteControl, TranslateExtension.ProvideValue("remotecontrol"), ImageResourceExtension.GetImageSource("remote_control"), RemoteControlCommand, isEnabled: true, isBadgeShow: false));
                    }
                    if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.QUARIREXCounter))
                    {
                        DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.QUARIREXCounter, TranslateExtension.ProvideValue("quarirex"), ImageResourceExtension.GetImageSource("quarirex_counter"), QUARIREXCounterCommand, isEnabled: true, isBadgeShow: false));
                    }
                    if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.VehicleData))
                    {
                        DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.VehicleData, TranslateExtension.ProvideValue("vehicledata"), ImageResourceExtension.GetImageSource("vehicle_data"), VehicleDataCommand, isEnabled: true, isBadgeShow: false));
                    }
                    if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.DriverActivity))
                    {
                        DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.DriverActivity, TranslateExtension.ProvideValue("calendar_activity"), ImageResourceExtension.GetImageSource("driver_activity"), DriverActivityCommand, isEnabled: true, isBadgeShow: false));
                    }
                    if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.Reminder))
                    {
                        DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.Reminder, TranslateExtension.ProvideValue("reminder"), ImageResourceExtension.GetImageSource("ic_dashboard_reminder"), ReminderCommand, isEnabled: true, isBadgeShow: itemscount, badgeColor: Color.Red));
                    }
                    else
                    {
                        // This branch runs only when a reminder tile exists, so FirstOrDefault
                        // finds it.
                        DashboardMenuModel dashboardMenu = DashboardMenuModelList.FirstOrDefault(m => m.MenuType == MenuType.Reminder);
                        dashboardMenu.IsBadgeShow = itemscount;
                        dashboardMenu.BadgeColor = itemscount ? Color.Red : Color.Default;
                    }
                }
                else
                {
                    IsTPMSVisible = IsMessagingVisible = false;
                    // Online users need user info. Without it, the login page is shown, either as
                    // the root page when there is no usable navigation or pushed otherwise. The
                    // method then returns before any tile is added.
                    if (App.UserInfo is null)
                    {
                        App.GetUserInfo();
                    }

                    if (App.UserInfo is null)
                    {
                        if (Application.Current.MainPage is null || Application.Current.MainPage.Navigation is null || Application.Current.MainPage.Navigation.NavigationStack is null)
                        {
                            Application.Current.MainPage = new LoginView();
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new LoginView()).ConfigureAwait(false);
                            });
                        }                        
                        return;
                    }
                    // Privileges are parsed on first use when they are not already present.
                    if (App.UserInfo.privilege == null)
                    {
                        App.UserInfo.ParsePrivilege();
                    }
                    // The download status sets the badge colour of the card download tile: NO_DUE
                    // is green, DUE is gray, OVER_DUE is red, and any other value leaves
                    // Color.Default.
                    switch (App.UserInfo.GetCardDownloadStatus())
                    {
                        case DOWNLOD_STATUS.NO_DUE:
                            badgeColor = Color.Green;
                            break;
                        case DOWNLOD_STATUS.DUE:
                            badgeColor = Color.Gray;
                            break;
                        case DOWNLOD_STATUS.OVER_DUE:
                            badgeColor = Color.Red;
                            break;
                    }
                    // The remote control, card download, counter, vehicle check and driver
                    // activity tiles each need their privilege to equal PRIVILEGE_GIVEN. Vehicle
                    // data, vehicle load and reminder tiles are added whenever privileges exist.
                    // If privilege is still null after ParsePrivilege, no online tile is added.
                    if (App.UserInfo.privilege != null)
                    {
                        if (App.UserInfo.privilege.Messaging == Constants.PRIVILEGE_GIVEN)
                        {
                            IsMessagingVisible = true;
                        }

                        if (App.UserInfo.privilege.RemoteControl == Constants.PRIVILEGE_GIVEN)
                        {
                            if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.RemoteControl))
                            {
                                DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.RemoteControl, TranslateExtension.ProvideValue("remotecontrol"), ImageResourceExtension.GetImageSource("remote_control"), RemoteControlCommand, isEnabled: true, isBadgeShow: false));
                            }
                        }

                        if (App.UserInfo.privilege.DriverCardDownload == Constants.PRIVILEGE_GIVEN)
                        {
                            if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.DriverCardDownload))
                            {
                                DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.DriverCardDownload, TranslateExtension.ProvideValue("dc_download"), ImageResourceExtension.GetImageSource("driver_card"), DriverCardDownloadCommand, isEnabled: true, isBadgeShow: true, badgeColor: badgeColor));
                            }
                            else
                            {
                                // An existing download tile only gets its badge colour refreshed
                                // from the current status.
                                DashboardMenuModelList.FirstOrDefault(m => m.MenuType == MenuType.DriverCardDownload).BadgeColor = badgeColor;
                            }
                        }

                        if (App.UserInfo.privilege.QUARIREXCounter == Constants.PRIVILEGE_GIVEN)
                        {
                            if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.QUARIREXCounter))
                            {
                                DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.QUARIREXCounter, TranslateExtension.ProvideValue("quarirex"), ImageResourceExtension.GetImageSource("quarirex_counter"), QUARIREXCounterCommand, isEnabled: true, isBadgeShow: false));
                            }
                        }

                        if (App.UserInfo.privilege.VehicleCheck == Constants.PRIVILEGE_GIVEN)
                        {
                            if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.VehicleCheck))
                            {
                                DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.VehicleCheck, TranslateExtension.ProvideValue("vehiclecheck"), ImageResourceExtension.GetImageSource("vehicle_check"), VehicleCheckCommand, isEnabled: true, isBadgeShow: false));
                            }
                        }

                        if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.VehicleData))
                        {
                            DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.VehicleData, TranslateExtension.ProvideValue("vehicledata"), ImageResourceExtension.GetImageSource("vehicle_data"), VehicleDataCommand, isEnabled: true, isBadgeShow: false));
                        }

                        if (App.UserInfo.privilege.Calendar == Constants.PRIVILEGE_GIVEN)
                        {
                            if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.DriverActivity))
                            {
                                DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.DriverActivity, TranslateExtension.ProvideValue("calendar_activity"), ImageResourceExtension.GetImageSource("driver_activity"), DriverActivityCommand, isEnabled: true, isBadgeShow: false));
                            }
                        }

                        if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.VehicleLoad))
                        {
                            DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.VehicleLoad, TranslateExtension.ProvideValue("vehicleload"), ImageResourceExtension.GetImageSource("vehicle_load"), VehicleLoadCommand, isEnabled: true, isBadgeShow: false));
                        }

                        if (!DashboardMenuModelList.Any(m => m.MenuType == MenuType.Reminder))
                        {
                            DashboardMenuModelList.Add(new DashboardMenuModel(MenuType.Reminder, TranslateExtension.ProvideValue("reminder"), ImageResourceExtension.GetImageSource("ic_dashboard_reminder"), ReminderCommand, isEnabled: true, isBadgeShow: itemscount, badgeColor: Color.Red));
                        }
                        else
                        {
                            DashboardMenuModel dashboardMenu = DashboardMenuModelList.FirstOrDefault(m => m.MenuType == MenuType.Reminder);
                            dashboardMenu.IsBadgeShow = itemscount;
                            dashboardMenu.BadgeColor = itemscount ? Color.Red : Color.Default;
                        }
                    }

                }
                // Both branches set the TPMS flag to false above, so false is what gets passed
                // here.
                UpdateConnectTPMSVisibility(isTPMSVisible);
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        /// <summary>
        /// Calls activities as per DTCO version
        /// </summary>
        private async void RouteAsPerDTCOVersion()
        {
            // Async void, so callers carry on while it waits. Without a card, it only hides
            // loading. With one, each tap case sets RMode to NULL and waits 500 ms, so replies
            // arriving in that time match no case in Receive. It then sets the reply mode or
            // launches the page for the pending tap. Afterwards the tap is cleared unless it is
            // REMOTE_CONTROL or CHANGE_ACTIVITY, which stay pending.
            if (IsDriverCardAvailable)
            {
                ConsoleManager.WriteLine($"{App.MTapped}");
                switch (App.MTapped)
                {
                    case ModeTapped.REMOTE_CONTROL:
                        App.RMode = ReplyMode.NULL;
                        await Task.Delay(500).ConfigureAwait(true);
                        // Above DTCO 2.2 without an HMI session, online users are checked as in
                        // SessionOpened, and a failure returns with loading hidden. Otherwise
                        // RMode becomes HMIMODE and the pair request with the card number goes
                        // out, and Receive reads its reply in the HMIMODE case.
                        if (PreferencesUtil.DTCOVersion > DTCOConstants.DTCO_2_2)
                        {
                            if (!PreferencesUtil.IsHMISessionEnabled)
                            {
                                HideLoading();
                                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                {
                                    if (App.UserInfo is null)
                                    {
                                        App.GetUserInfo();
                                    }

                                    if (App.UserInfo is null)
                                    {
                                        return;
                                    }

                                    if (!App.UserInfo.ValidateUserCard())
                                    {
                                        return;
                                    }
                                }
                                App.RMode = ReplyMode.HMIMODE;
                                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), 2);
                            }
                            else
                            {
                                App.veiwModelNumber = 3;
                                App.RMode = ReplyMode.HMIMODE;
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)), 2);
                                }
                            }
                        }
                        else
                        {
                            // At or below DTCO 2.2, HMIMODE starts by asking for the driver card
                            // number.
                            App.veiwModelNumber = 3;
                            App.RMode = ReplyMode.HMIMODE;
                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), 2);
                        }
                        break;
                    case ModeTapped.DRIVER_ACTIVITY:
                        // The driver activity, vehicle data and download cases each hide loading
                        // after the pause, record the target, check their DTCO minimum and launch
                        // the page.
                        App.RMode = ReplyMode.NULL;
                        await Task.Delay(500).ConfigureAwait(true);
                        HideLoading();
                        App.veiwModelNumber = 4;
                        App.LastMode = ReplyMode.CALMODE;
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                        }
                        else
                        {
                            LaunchCalendar();
                        }
                        break;
                    case ModeTapped.VEHICLE_DATA:
                        App.RMode = ReplyMode.NULL;
                        await Task.Delay(500).ConfigureAwait(true);
                        HideLoading();
                        App.veiwModelNumber = 5;
                        App.LastMode = ReplyMode.VEHICLEDATAMODE;
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_2)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_2_2)}");
                        }
                        else
                        {
                            LaunchVehicleData();
                        }
                        break;
                    case ModeTapped.DCD:
                        App.RMode = ReplyMode.NULL;
                        await Task.Delay(500).ConfigureAwait(true);
                        HideLoading();
                        App.veiwModelNumber = 6;
                        App.LastMode = ReplyMode.DCD;
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3)
                        {
                            Utility.ShowMessage($"{TranslateExtension.ProvideValue("dtcofeaturenotavailable1")} {PreferencesUtil.DTCOVersionFull}. {GetDTCOFeatureUnavailableMessage(DTCOConstants.DTCO_1_3)}");
                        }
                        else
                        {
                            LaunchDCD();
                        }
                        break;
                    // CHANGE_ACTIVITY sends the pair request under CHANGEACTIVITY mode, whose
                    // reply is handled by Receive.
                    case ModeTapped.CHANGE_ACTIVITY:
                        App.RMode = ReplyMode.NULL;
                        await Task.Delay(500).ConfigureAwait(true);
                        App.RMode = ReplyMode.CHANGEACTIVITY;
                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), 2);
                        break;
                    // With no matching tap, the fetch restarts only if RMode is not NULL, and no
                    // pause is applied.
                    default:
                        HideLoading();
                        if (App.RMode != ReplyMode.NULL)
                        {
                            App.veiwModelNumber = 2;
                            StartFetching();
                        }
                        break;
                }
                if (App.MTapped != ModeTapped.REMOTE_CONTROL && App.MTapped != ModeTapped.CHANGE_ACTIVITY)
                {
                    App.MTapped = ModeTapped.NULL;
                }
            }
            else
            {
                 HideLoading();
            }
        }

        /// <summary>
        /// Records the download target and clears the tap before the user checks, so a failed check
        /// does not leave the tap pending.
        /// </summary>
        private void LaunchDCD()
        {
            App.veiwModelNumber = 6;
            App.LastMode = ReplyMode.DCD;
            App.MTapped = ModeTapped.NULL;
            HideLoading();
            // The download screen needs a logged-in user whose card matches. Otherwise the flow
            // returns to login or resumes the QUARIREX fetch loop.
            if (App.UserInfo is null)
            {
                App.GetUserInfo();
            }
            if (App.UserInfo is null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new LoginView());
                });
                return;
            }
            if (!CheckCardBelongsToUser())
            {
                // A foreign card puts replies back into VDOMODE, and the fetch resumes without the
                // loading indicator because the tap is already NULL.
                App.RMode = ReplyMode.VDOMODE;
                StartFetching();
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new DriverCardDownloadView(), true).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// When both the planned and the mandatory download dates equal DateTime.MinValue, only the
        /// last download date appears in the message. Otherwise all three dates appear on separate
        /// lines. The message is posted to the main thread, and StartFetching runs right after
        /// posting, without waiting for it.
        /// </summary>
        private void ShowDCDAlert(DateTime plannedDownloadDate, DateTime lastDownloadDate, DateTime mandatoryDownloadDate)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (plannedDownloadDate == DateTime.MinValue && mandatoryDownloadDate == DateTime.MinValue)
                {
                    Utility.ShowMessage($"{TranslateExtension.ProvideValue("lastdate")} {lastDownloadDate.ToShortDateString()}");
                }
                else
                {
                    Utility.ShowMessage($"{TranslateExtension.ProvideValue("lastdate")} {lastDownloadDate.ToShortDateString()}{Environment.NewLine}{TranslateExtension.ProvideValue("planned_text")} {plannedDownloadDate.ToShortDateString()}{Environment.NewLine}{TranslateExtension.ProvideValue("next_text")} {mandatoryDownloadDate.ToShortDateString()}");
                }
            });
            StartFetching();
        }

        /// <summary>
        /// Async void with no await of its own. Offline users open the activity page at once.
        /// Online users need user info, or the login page replaces the main page, and a card that
        /// belongs to them, or the counter fetch resumes in VDOMODE.
        /// </summary>
        private async void LaunchCalendar()
        {
            App.MTapped = ModeTapped.NULL;

            App.veiwModelNumber = 4;
            App.LastMode = ReplyMode.CALMODE;

            HideLoading();

            if (PreferencesUtil.AppConnectionType == ConnectionType.OFFLINE)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new DriverActivityView()).ConfigureAwait(false);
                });
                return;
            }

            if (App.UserInfo is null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo is null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new LoginView());
                });
                return;
            }

            if (!CheckCardBelongsToUser())
            {
                App.RMode = ReplyMode.VDOMODE;
                StartFetching();
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new DriverActivityView()).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Opens the vehicle data page without any user or card check. The fetch flags are stopped
        /// and both reply modes are cleared, so replies arriving afterwards match no case in
        /// Receive.
        /// </summary>
        private void LaunchVehicleData()
        {
            App.MTapped = ModeTapped.NULL;
            if (IsFetching)
            {
                StopFetching();
            }
            App.veiwModelNumber = 5;
            App.RMode = ReplyMode.NULL;
            App.LastMode = ReplyMode.NULL;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new VehicleDataView(), true).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Method for Update QUARIREX Counter
        /// </summary>
        /// <param name="dp"></param>
        protected virtual void OnUpdateQUARIREXCounterEvent(DrivingParametersEventArgs dp)
        {
            // The handler is copied to a local before the null check, so a concurrent unsubscribe
            // cannot empty it between the check and the call. The values in dp are overwritten
            // with the current fields before raising. With no subscriber, nothing is written or
            // raised.
            EventHandler<DrivingParametersEventArgs> handler = this.UpdateQUARIREXCounterEvent;
            if (handler != null)
            {
                dp.RadialArcParameters = radialArcParameters;
                dp.QUARIREXCounterParameters = objCounterParameters;
                handler(this, dp);
            }
        }

        /// <summary>
        /// Starts one pass of the counter fetch chain by sending the working-state request.
        /// </summary>
        public override void StartFetching()
        {
            // Marks the listener busy and puts replies in VDOMODE before sending. The
            // working-state reply is then parsed by the QUARIREX chain in Receive.
            App.IsSLListnerBusy = true;
            App.RMode = ReplyMode.VDOMODE;
            try
            {
                IsFetching = true;
                ConsoleManager.WriteLine("StartFetching - Tapped " + App.MTapped.ToString());
                // While a tap is pending, the loading indicator is shown and IsFetching stays
                // false. The QUARIREXCounterCommand check treats data as fresh only when a background
                // fetch is running.
                if (App.MTapped != ModeTapped.NULL)
                {
                    ShowLoading(string.Empty, null);
                    IsFetching = false;
                }

                // With no client nothing is sent, but RMode, IsFetching and the busy flag are
                // still set.
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine("StartFetching" + $"{e}");
            }
        }

        /// <summary>
        /// Sends nothing and leaves RMode as it is. It only clears the busy flag and IsFetching.
        /// </summary>
        public override void StopFetching()
        {
            ConsoleManager.WriteLine("StopFetching");
            App.IsSLListnerBusy = false;
            IsFetching = false;
        }

        /// <summary>
        /// Called through ITimePickerHandler with the chosen time. SetReminder is an extension on
        /// TimeSpan, and any exception it throws is logged, not rethrown.
        /// </summary>
        public async void GetPickerTime(TimeSpan selected_time)
        {
            try
            {
                await selected_time.SetReminder().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        /// <summary>
        /// Example: null, empty or whitespace-only input returns 00:00, and any other string, such
        /// as 01:30, is returned unchanged.
        /// </summary>
        public string ReturnDefaultZeroTime(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            return "00:00";
        }

        public void ShowRateAppPopup()
        {
            try 
            { 
                // Last() throws on an empty navigation stack. The empty catch below swallows that
                // and any other failure, so the popup simply does not appear.
                Page lastPage = Application.Current.MainPage.Navigation.NavigationStack.Last();

                // The rate prompt appears only after at least 30 ZensaVio connections, when the
                // app has not been rated yet and the popup is not already on top.
                if (lastPage != null && lastPage.GetType() != typeof(RateAppPopup) && PreferencesUtil.ZensaVioConnectionCount >= 30 && !PreferencesUtil.RateApp)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The page test is repeated on the main thread, but against the page
                        // captured before posting, not the current top page.
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
                        {
                            if (lastPage != null && lastPage.GetType() != typeof(RateAppPopup))
                            {
                                await Application.Current.MainPage.Navigation.PushPopupAsync(new RateAppPopup()).ConfigureAwait(false);
                            }
                        }
                    });
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
