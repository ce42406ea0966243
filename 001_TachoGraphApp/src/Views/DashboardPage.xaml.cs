/*
 * Runs the dashboard page. It builds a carousel whose second card depends on an online user
 * privilege. It keeps an unread-message badge in step with the shared messaging view model, and
 * sizes the menu tiles by orientation and device idiom. Each time the page appears it rebuilds the
 * dashboard menus; if App.SlClient exists it picks a reply mode and starts a background polling
 * service chosen by DTCO version, connection type and App.nextService, and without a client on
 * Android it may send a connect request. Coordination with the rest of the app runs through static
 * App flags and MessagingCenter messages, which are resubscribed on every appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.UserControls;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.Messaging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.Views
{
    /// <summary>
    /// Dashboard Page - gives users the ability to see the Driver Activity list to assist with faster download
    /// </summary>
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage, ITimePickerHandler
    {
        /// <summary>
        /// Created once in the constructor and used as the binding context, as the data of the
        /// first carousel card and as the listener attached to the client; most handlers below
        /// dereference it directly.
        /// </summary>
        public QUARIREXCounterViewModel viewModel;

        public DashboardPage()
        {
            InitializeComponent();

            ConsoleManager.WriteLine("DashboardPage - Constructor");

            // Setting veiwModelNumber to 2 marks this page as the active one; OnDisappearing stops
            // fetching only when the value has since changed from 2.
            this.BindingContext = viewModel = new QUARIREXCounterViewModel();
            App.veiwModelNumber = 2;

            // Lets the time picker call GetPickerTime on this page when the user confirms a time.
            tp_reminder.SetTimePickerHandler(this);

            // The badge starts hidden and stays hidden until UpdateMessagingCount finds unread
            // messages.
            ResetMessagingCount();

            SetCurrentCountry();

            CreateCarouselView();

            // Subscribed once per page instance, so the badge refreshes whenever the unread count
            // changes; if no instance exists yet, only OnAppearing and OnDisappearing refresh it.
            if (MessagingViewModel.Instance != null)
            {
                MessagingViewModel.Instance.OnUnReadCountUpdateEvent += MessagingViewModelOnProgressUpdateEvent;
            }
        }

        /// <summary>
        /// A null argument is ignored; the count itself is read from MessagingViewModel.Instance,
        /// not from the event arguments.
        /// </summary>
        private void MessagingViewModelOnProgressUpdateEvent(NewMessageCountEventArgs e)
        {
            if (e != null)
            {
                UpdateMessagingCount();
            }
        }

        /// <summary>
        /// Control changes are queued on the main thread, so this can be called from event handlers
        /// on any thread.
        /// </summary>
        private void ResetMessagingCount()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btnMessageCount.IsVisible = false;
                btnMessageCount.BackgroundColor = Color.Transparent;
                btnMessageCount.Text = string.Empty;
            });
        }

        /// <summary>
        /// Shows the badge only for a positive count; zero, a negative value or a missing messaging
        /// instance all hide it. Exceptions raised in this method are swallowed, so a failed
        /// refresh does not break the lifecycle calls that use it.
        /// </summary>
        private void UpdateMessagingCount()
        {
            try
            {
                if (MessagingViewModel.Instance == null)
                {
                    ResetMessagingCount();

                    return;
                }
                if (MessagingViewModel.Instance.UnReadCount > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Badge Visible
                        btnMessageCount.IsVisible = true;
                        btnMessageCount.BackgroundColor = Color.Red;
                        // The count is read again inside the queued action, so the text shows the
                        // value at the time the main thread runs it; for example, UnReadCount 3
                        // gives a red badge reading 3.
                        btnMessageCount.Text = MessagingViewModel.Instance.UnReadCount.ToString();
                    });
                }
                else
                {
                    ResetMessagingCount();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Offline sessions get only the activity card; online sessions get the download card as
        /// well, but only when the user info grants DriverCardDownload.
        /// </summary>
        private void CreateCarouselView()
        {
            try
            {
                var isAccessDriverCard = false;
                List<ContentView> elementsList;

                if (Utilities.PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                {
                    if (App.UserInfo == null)
                    {
                        // User info is loaded on demand here; if it is still null afterwards, the
                        // user is treated as lacking the privilege.
                        App.GetUserInfo();
                    }

                    if (App.UserInfo != null && App.UserInfo.privilege != null)
                    {
                        // Only the exact PRIVILEGE_GIVEN value grants access; any other value
                        // leaves the single-card layout.
                        if (App.UserInfo.privilege.DriverCardDownload == Utilities.ZensavioUtilities.Constants.PRIVILEGE_GIVEN)
                        {
                            isAccessDriverCard = true;
                        }
                    }
                }

                if (isAccessDriverCard)
                {
                    elementsList = new List<ContentView>{
                                                new DashboardDriverActivityCard(viewModel),
                                                new DashboardDownloadDriverCard()
                                            };
                }
                else
                {
                    elementsList = new List<ContentView>{
                                                new DashboardDriverActivityCard(viewModel)
                                            };
                }


                carouselView.ItemsSource = elementsList;

                // The dots share the carousel's item list, so there is one dot per card, and the
                // first dot starts selected.
                var pd = new PagerIndicatorDots
                {
                    DotColor = Color.White,
                    DotSize = 10,
                    ItemsSource = carouselView.ItemsSource,
                    SelectedItem = 0
                };

                gridCarousel.Children.Add(pd);

                // Dots are shown only when two cards exist, that is online with the privilege; a
                // single card hides them.
                if (Utilities.PreferencesUtil.AppConnectionType == ConnectionType.OFFLINE)
                {
                    pd.IsVisible = false;
                }
                else if (isAccessDriverCard)
                {
                    pd.IsVisible = true;
                }
                else
                {
                    pd.IsVisible = false;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Get Picker Time
        /// </summary>
        /// <param name="selected_time"></param>
        public async void GetPickerTime(TimeSpan selected_time)
        {
            try
            {
                // The picker is hidden before the await so it is gone while the reminder is saved;
                // the finally block repeats this in case SetReminder throws.
                tp_reminder.HideTimePicker();
                tp_reminder.IsVisible = false;

                // The await resumes on the calling context, so the finally block runs on the main thread.
                await Utilities.ReminderExt.SetReminder(selected_time);
            }
            catch (System.Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
            finally
            {
                tp_reminder.HideTimePicker();
                tp_reminder.IsVisible = false;

                // The menus are recreated after every reminder attempt, whether it succeeded or
                // failed.
                viewModel.CreateDashboardMenus();
            }
        }

        /// <summary>
        /// On Size Allocated 
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void OnSizeAllocated(double width, double height)
        {
            // Calls with width 0 are skipped by the guard below, so the action bar is only widened
            // to a real width.
            base.OnSizeAllocated(width, height);

            try
            {
                /* NavBar Custom Width */
                if (width > 0 && action_bar_child != null)
                {
                    action_bar_child.WidthRequest = width;
                }

                // Returns before the tile sizing when the collection view does not exist yet.
                if (menuCollectionView == null)
                {
                    return;
                }

                var DisplayOrientation = DeviceDisplay.MainDisplayInfo.Orientation;

                // Grow is reset to 0 first and becomes 1 only for phones in portrait.
                viewModel.Grow = 0;

                /* Dynamic Menu Boxes Size */
                if (DisplayOrientation == DisplayOrientation.Portrait)
                {
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        viewModel.Grow = 1;

                        // A basis of 50% gives two tiles per row on portrait phones; tablets and
                        // every landscape layout use 33%, which gives three per row.
                        viewModel.DashboardMenuModelList.ForEach(m => { m.FlexLayoutMenuBasis = "50%"; });
                    }
                    else
                    {
                        viewModel.DashboardMenuModelList.ForEach(m => { m.FlexLayoutMenuBasis = "33%"; });
                    }
                }
                else
                {
                    viewModel.DashboardMenuModelList.ForEach(m => { m.FlexLayoutMenuBasis = "33%"; });
                }

                // The basis values change on existing items, so the layout is forced to recompute
                // the tile sizes.
                menuCollectionView.ForceLayout();
            }
            catch (System.Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// On Appearing
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            BindingContext = viewModel;

            UpdateMessagingCount();

            SetCurrentCountry();

            // Enabled here and disabled in OnDisappearing, so this screen-timeout setting applies
            // only while this page is visible.
            Utilities.Utility.EnableDisableScreenTimeout(true);

            if (viewModel != null)
            {
                // The menus are rebuilt on each appearance, so changes made on other pages are
                // picked up.
                viewModel.CreateDashboardMenus();

                viewModel.UpdateZensavioIcon(true);

                viewModel.ShowRateAppPopup();
            }

            if (Utilities.PreferencesUtil.AppConnectionType == ConnectionType.ONLINE && MessagingViewModel.Instance != null)
            {
                // The unread count is only requested from the server online; offline the badge
                // keeps the count it already had.
                MessagingViewModel.Instance.UpdateUnReadMessageCount();
            }

            // With a client, polling resumes according to the reply mode and App.nextService;
            // without one, the page may start a connection.
            if (App.SlClient != null)
            {
                ConsoleManager.WriteLine("DashboardPage - OnAppear - Zensavio connected");

                /*When User Back From Media Gallery Or with existing connection*/
                if (App.RMode == ReplyMode.NULL)
                {
                    // A stored last mode wins and VDOMODE is the fallback: LastMode NULL gives
                    // VDOMODE, while LastMode SEQMODE keeps SEQMODE.
                    App.RMode = (App.LastMode == ReplyMode.NULL) ? ReplyMode.VDOMODE : App.LastMode;

                    // Vehicle units at DTCO 2.2 or above poll through PeriodicCallWarning, with
                    // the Event command when online and NONE when offline. Older units poll QUARIREX
                    // counters only when online.
                    if (Utilities.PreferencesUtil.DTCOVersion >= Utilities.DTCOUtilities.DTCOConstants.DTCO_2_2)
                    {
                        // IsBglistner true with OnStartBglistner false is set before each polling
                        // service is started in this method.
                        App.IsBglistner = true;
                        App.OnStartBglistner = false;

                        viewModel.ShowLoading();

                        // The view model is attached as listener before the polling service is
                        // created, so replies from the first poll reach it.
                        App.SlClient.AddZensaVioListener(viewModel);

                        if (Utilities.PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                        {
                            // The service is constructed on a thread-pool thread, and the await
                            // lets OnAppearing continue only after the constructor returns.
                            await System.Threading.Tasks.Task.Run(() =>
                            {
                                new Services.PeriodicCallWarning(Utilities.ZensavioUtilities.ReadCommands.Event); // For both Event and QUARIREX odd timer
                            });
                        }
                        else
                        {
                            await System.Threading.Tasks.Task.Run(() =>
                            {
                                new Services.PeriodicCallWarning(Utilities.ZensavioUtilities.ReadCommands.NONE); // For both Event and QUARIREX odd timer
                            });
                        }
                    }
                    else
                    {
                        App.IsBglistner = true;
                        App.OnStartBglistner = false;

                        App.SlClient.AddZensaVioListener(viewModel);

                        if (Utilities.PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                        {
                            // For older units the loading indicator is shown only online; the DTCO
                            // 2.2 branch shows it in both modes.
                            viewModel.ShowLoading();

                            await System.Threading.Tasks.Task.Run(() =>
                            {
                                new Services.PeriodicCallQUARIREXCounter(false);
                            });
                        }
                        else
                        {
                            // Offline with an older unit no polling service starts; the listener
                            // flag is cleared and the view model is attached again.
                            viewModel.HideLoading();

                            App.IsBglistner = false;

                            App.SlClient.AddZensaVioListener(viewModel);
                        }
                    }

                }
                /*When Back (Stop Button) From Download Driver Card*/
                else if (App.nextService == (int)ReadCommands.Event)
                {
                    if (App.RMode == ReplyMode.NULL)
                    {
                        viewModel.ShowLoading();
                    }

                    // nextService Event restarts PeriodicCallWarning with the Event command
                    // whatever the DTCO version or connection type.
                    App.IsBglistner = true;
                    App.OnStartBglistner = false;

                    App.SlClient.AddZensaVioListener(viewModel);

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        new Services.PeriodicCallWarning(Utilities.ZensavioUtilities.ReadCommands.Event);
                    });
                }
                /*When Back (Stop Button) From Download Driver Card*/
                else if (App.nextService == (int)ReadCommands.QUARIREX)
                {
                    if (App.RMode == ReplyMode.NULL)
                    {
                        viewModel.ShowLoading();
                    }

                    // nextService QUARIREX restarts the counter polling whatever the connection
                    // type.
                    App.IsBglistner = true;
                    App.OnStartBglistner = false;

                    App.SlClient.AddZensaVioListener(viewModel);

                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        new Services.PeriodicCallQUARIREXCounter(false);
                    });
                }
                else
                {
                    // Any other nextService value leaves the client connected but idle: no polling
                    // service starts and IsBglistner is false.
                    viewModel.HideLoading();

                    /*When Back (Stop Button) From Download Driver Card*/
                    App.RMode = (App.LastMode == ReplyMode.NULL) ? ReplyMode.VDOMODE : App.LastMode;

                    App.IsBglistner = false;

                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            else
            {
                //Connect Client to ZensaVio from Main Menu Page (Only For Android)
                if (!App.IsDisconnectFromMenu && Device.RuntimePlatform == "Android" && !App.IsReconnect)
                {
                    // Auto-connect needs all of these: it was not turned off from the menu, no
                    // reconnect is running, an address is stored, the address decrypts to a
                    // non-empty value and that address belongs to a paired device.
                    if (!string.IsNullOrWhiteSpace(Utilities.PreferencesUtil.ZensaVioAddress))
                    {
                        var enc_SlAddr = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioAddress);
                        if (!string.IsNullOrWhiteSpace(enc_SlAddr))
                        {
                            // Init is called on the scanning service before IsDevicePaired is
                            // asked.
                            DependencyService.Get<DependencyInterfaces.IBluetoothDeviceScanning>().Init();
                            if (DependencyService.Get<DependencyInterfaces.IBluetoothDeviceScanning>().IsDevicePaired(enc_SlAddr))
                            {
                                App.IsFirstConnect = false;

                                // The mode is SEQMODE rather than NULL, so the connect-response
                                // handler below clears IsBglistner instead of showing the
                                // connecting indicator.
                                App.RMode = ReplyMode.SEQMODE;
                                App.LastMode = ReplyMode.VDOMODE;

                                App.veiwModelNumber = 2;

                                // The page receives the result through the ZensaVioConnectResponse
                                // subscription below.
                                MessagingCenter.Send<ZensaVioConnectRequest>(
                                    new ZensaVioConnectRequest()
                                    {
                                        Name = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioName),
                                        SLAddr = enc_SlAddr,
                                        SLPin = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioPin)
                                    },
                                    "ZensaVioConnectRequest");
                            }
                        }
                    }
                }
            }

            // Each subscription is removed before it is added again, so repeated appearances leave
            // a single handler for each message.
            MessagingCenter.Unsubscribe<QUARIREXCounterViewModel>(this, "FOCUS_TIMER");
            MessagingCenter.Subscribe<QUARIREXCounterViewModel>(this, "FOCUS_TIMER", s =>
            {
                // FOCUS_TIMER from the view model opens the reminder picker at the current time;
                // the chosen time comes back through GetPickerTime.
                tp_reminder.IsVisible = true;
                tp_reminder.ShowTimePicker(System.DateTime.Now.TimeOfDay);
            }, null);

            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", messagerep =>
            {
                ConsoleManager.WriteLine("Dashboard - OnAppear -  ZensaVioConnectResponse");

                // A new connection clears the firmware flag, so a later stop is not treated as the
                // reconnect after an update.
                viewModel.is_firmware_updated = false;
                viewModel.UpdateZensavioIcon(true);

                // With RMode NULL a connecting indicator is shown; otherwise the listener flag is
                // cleared, as after the Android auto-connect that sets SEQMODE.
                if (App.RMode == ReplyMode.NULL)
                {
                    viewModel.ShowLoading(TranslateExtension.ProvideValue("activity_indicator_zensavio_connecting"));
                }
                else
                {
                    App.IsBglistner = false;
                }

                App.SlClient.AddZensaVioListener(viewModel);

            }, null);

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", messagestop =>
            {
                ConsoleManager.WriteLine("Dashboard - OnAppear -  StopZensaVioResponse");

                // When neither flag below is set, the stop only updates the icon and nothing
                // reconnects.
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(false);
                }

                // After a firmware update the link stop is expected, so the page reconnects with
                // the stored credentials. On an error stop it reconnects and resumes QUARIREX
                // polling, and the error flag is cleared first so the retry happens once.
                if (viewModel.is_firmware_updated)
                {
                    viewModel.HideLoading();

                    //Reconect After Firmware Update
                    if (!string.IsNullOrWhiteSpace(Utilities.PreferencesUtil.ZensaVioAddress))
                    {
                        MessagingCenter.Send<ZensaVioConnectRequest>(
                            new ZensaVioConnectRequest()
                            {
                                Name = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioName),
                                SLAddr = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioAddress),
                                SLPin = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioPin)
                            },
                            "ZensaVioConnectRequest");
                    }
                }
                else if (viewModel.is_error_found)
                {
                    viewModel.is_error_found = false;

                    viewModel.Reconnect((int)ReadCommands.QUARIREX);
                }
            }, null);
        }

        /// <summary>
        /// Turns off Android auto-reconnect for the rest of the session and resets every mode to
        /// NULL before it stops fetching. The StopZensaVioResponse handler is replaced so that the
        /// stop drops the client instead of triggering a firmware or error reconnect.
        /// </summary>
        public void DisconnectFromMenu()
        {
            try
            {
                ConsoleManager.WriteLine("DisconnectFromMenu - Logout - ");

                // Set even when no client exists, so the Android auto-connect in OnAppearing stays
                // off from now on.
                App.IsDisconnectFromMenu = true;

                if (App.SlClient != null)
                {
                    viewModel.ShowLoading();

                    // veiwModelNumber 0 also makes OnDisappearing stop fetching if the page is
                    // left.
                    App.veiwModelNumber = 0;
                    App.MTapped = ModeTapped.NULL;
                    App.RMode = ReplyMode.NULL;
                    App.LastMode = ReplyMode.NULL;

                    viewModel.StopFetching();
                }

                // This replacement handler stays in place until OnAppearing next resubscribes the
                // stop message with its reconnect logic.
                MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
                MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", messagestop =>
                {
                    ConsoleManager.WriteLine("DisconnectFromMenu - StopZensaVioResponse");

                    if (App.SlClient != null)
                    {
                        // Clearing SlClient makes IsSLClientNotNull return false and sends the
                        // next OnAppearing down the no-client path.
                        App.SlClient = null;
                    }

                    viewModel.UpdateZensavioIcon(false);
                    viewModel.HideLoading();
                }, null);

                // Stop all background tasks
                MessagingCenter.Send<StopZensaVioTaskMessage>(new StopZensaVioTaskMessage(), "StopZensaVioTaskMessage");
            }
            catch (System.Exception)
            {
                // On failure only the loading indicator is hidden; the flags already set stay as
                // they are.
                viewModel.HideLoading();
            }
        }

        /// <summary>
        /// Resets the modes for a fresh connection and sends a request only when an address is
        /// stored; unlike the Android auto-connect, it checks no pairing and leaves
        /// IsDisconnectFromMenu as it is.
        /// </summary>
        public void ConnectFromMenu()
        {

            ConsoleManager.WriteLine("ConnectFromMenu - ZensaVioConnectRequest ");

            // SEQMODE with LastMode NULL means the connect-response handler clears IsBglistner,
            // and any later fallback from NULL picks VDOMODE.
            App.RMode = ReplyMode.SEQMODE;
            App.LastMode = ReplyMode.NULL;

            App.MTapped = ModeTapped.NULL;
            App.veiwModelNumber = 2;

            if (!string.IsNullOrWhiteSpace(Utilities.PreferencesUtil.ZensaVioAddress))
            {
                MessagingCenter.Send<ZensaVioConnectRequest>(
                    new ZensaVioConnectRequest()
                    {
                        Name = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioName),
                        SLAddr = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioAddress),
                        SLPin = Utilities.EncryptionUtility.Decrypt(Utilities.PreferencesUtil.ZensaVioPin)
                    },
                    "ZensaVioConnectRequest");
            }
        }

        /// <summary>
        /// If sl client is not null
        /// </summary>
        /// <returns></returns>
        public bool IsSLClientNotNull()
        {
            if (App.SlClient != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On Disappearing 
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only FOCUS_TIMER is dropped here; the stop handler stays subscribed while the page
            // is hidden.
            MessagingCenter.Unsubscribe<QUARIREXCounterViewModel>(this, "FOCUS_TIMER");

            UpdateMessagingCount();

            ConsoleManager.WriteLine("DashboardPage - OnDisappearing");

            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);

                // Fetching stops only if another page changed veiwModelNumber from 2, or
                // DisconnectFromMenu set it to 0; leaving while it is still 2 keeps polling
                // running.
                if (App.veiwModelNumber != 2)
                {
                    viewModel.StopFetching();
                }
            }

            // Undoes the screen-timeout change made in OnAppearing.
            Utilities.Utility.EnableDisableScreenTimeout(false);

            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "StopZensaVioTaskMessage");
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        #region Get Current Country
        /// <summary>
        /// To Set default country on app load
        /// </summary>
        public static async void SetCurrentCountry()
        {
            try
            {
                // A GPS location wins; otherwise the region comes from the device culture through
                // the platform ILocalize service.
                if (App.GpsLocation != null)
                {
                    // ConfigureAwait(false) lets SetDefaultCountry run off the main thread; it
                    // touches no page controls.
                    var placemarks = await Geocoding.GetPlacemarksAsync(App.GpsLocation.Latitude, App.GpsLocation.Longitude).ConfigureAwait(false);

                    // Only the first placemark is used; a null or empty result leaves the stored
                    // country unchanged.
                    var placemark = placemarks?.FirstOrDefault();

                    if (placemark == null)
                    {
                        return;
                    }


                    SetDefaultCountry(placemark.CountryCode);
                }
                else
                {
                    var ci = DependencyService.Get<DependencyInterfaces.ILocalize>().GetCurrentCultureInfo();

                    if (ci == null)
                    {
                        return;
                    }

                    // The region is built from the culture's LCID, so culture de-DE gives Name DE.
                    var r = new System.Globalization.RegionInfo(ci.LCID);
                    if (r == null)
                    {
                        return;
                    }

                    SetDefaultCountry(r.Name);
                }
            }
            catch (System.Exception)
            {
                // Any exception, geocoding failures included, stores Germany as the country.
                SetDefaultCountry("DE");
            }
        }

        /// <summary>
        /// Matches the code case-insensitively against the country list and stores the list's own
        /// spelling; an unknown code falls back to DE and Germany. A blank code, a null list or an
        /// empty list leaves the preferences untouched.
        /// </summary>
        private static void SetDefaultCountry(string CountryCode)
        {
            if (string.IsNullOrWhiteSpace(CountryCode))
            {
                return;
            }

            var countrycodes = ArraysReader.GetCountriesList();

            if (countrycodes == null)
            {
                return;
            }

            if (countrycodes.Count <= 0)
            {
                return;
            }

            var countryFullName = string.Empty;
            var countryHex = string.Empty;
            var countryFlag = string.Empty;

            CountriesListModel item = countrycodes.Where(f => f.CountryCode.EqualsIgnoreCase(CountryCode)).FirstOrDefault();
            if (item == null)
            {
                CountryCode = "DE";
                countryFullName = "Germany";
                countryHex = Utilities.Utility.GetCountryHexByCountryCode(CountryCode);
                countryFlag = Utilities.Utility.GetCountryFlagByCountryCode(CountryCode);
            }
            else
            {
                CountryCode = item.CountryCode;
                countryFullName = item.CountryName;
                countryHex = Utilities.Utility.GetCountryHexByCountryCode(CountryCode);
                countryFlag = Utilities.Utility.GetCountryFlagByCountryCode(CountryCode);
            }

            // The region hex changes only by this rule: for country hex 0F, an empty or 00 stored
            // value becomes 0E and any other stored value is kept; every other country resets it
            // to 00.
            if (countryHex == "0F")
            {
                if (string.IsNullOrEmpty(Utilities.PreferencesUtil.CountryRegionHex) || Utilities.PreferencesUtil.CountryRegionHex == "00")
                {
                    Utilities.PreferencesUtil.CountryRegionHex = "0E";
                }
            }
            else
            {
                Utilities.PreferencesUtil.CountryRegionHex = "00";
            }

            // All four values are written together from the same resolved code, so name, code, hex
            // and flag describe one country.
            Utilities.PreferencesUtil.CountryName = countryFullName;
            Utilities.PreferencesUtil.CountryCode = CountryCode;
            Utilities.PreferencesUtil.CountryHex = countryHex;
            Utilities.PreferencesUtil.CountryFlag = countryFlag;
        }
        #endregion Get Current Country
    }
}
