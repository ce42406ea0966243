/*
 * Serves as the base view model for screens that talk to the ZensaVio client in App.SlClient. It
 * raises property-change events, builds the side menu and the diagnostic list, and runs the
 * connect-time query sequence. StartConfigSerialNumberCommand resets seq_no and sends the first
 * request. Each later reply reaches OnBaseReceive, which stores the parsed value, refreshes the
 * diagnostic rows and sends the next request, so replies must arrive in the order the requests
 * were sent. Firmware blocks, remote HMI session commands and error retries reuse the same client,
 * the App mode flags and the PreferencesUtil values, all shared across view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.API;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.DTCOZensaVioLib.Kwp;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Services;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using Xamarin.Forms.Internals;
using TachoGraphApp.Views.AppSupport;
using TachoGraphApp.Views.Settings;
using TachoGraphApp.Views.Warnings;
using Xamarin.Forms;
using static TachoGraphApp.Utilities.ZensavioUtilities.Constants;

namespace TachoGraphApp.ViewModels
{
    /// <summary>
    /// The Xamarin linker keeps every member of this class, so members reached only through data
    /// binding or reflection are not stripped from the build.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class BaseViewModel : INotifyPropertyChanged, IZensaVioFirmwareUpgradeCommand
    {
        #region IZensaVioCommand
        /// <summary>
        /// Counts negative replies while reading the driver name, driver card number and co-driver
        /// name in steps 11 to 13. It is static, so every instance shares one counter, and it
        /// returns to 0 whenever a step stops retrying.
        /// </summary>
        static int count = 0;
        /// <summary>
        /// DTCO version parts: ver_1 and ver_2 are parsed at step 5 and must survive until step 6,
        /// which parses ver_3 and combines all three.
        /// </summary>
        public int ver_1 = 0, ver_2 = 0, ver_3 = 0;
        public int retry_count = 0;
        /// <summary>
        /// Current step of the connect sequence. It is incremented before each non-firmware
        /// sequence reply is handled, so reply n is handled as step n. Several branches rewind it
        /// so that the next reply repeats a step.
        /// </summary>
        public int seq_no = 0;
        /// <summary>
        /// Index of the next firmware block to send. UpgradeZensaVioFirmware sets it to 1 after
        /// sending block 0, and it goes back to 0 once the closing request is sent.
        /// </summary>
        public int sl_command_counter = 0;
        /// <summary>
        /// Set to true when the closing firmware request has been sent after the last block.
        /// </summary>
        public bool is_firmware_updated = false;
        public bool is_error_found = false;
        /// <summary>
        /// Firmware version text read at step 3, handed to the daily server version check.
        /// </summary>
        private string currentZensaVioFirmwareVersion = String.Empty;
        /// <summary>
        /// Serial number text read from the step-1 reply. It is kept until step 3, where it is used
        /// for the firmware check and then written to PreferencesUtil.ZensaVioSerialNumber.
        /// </summary>
        private string serialNoToCopmare = String.Empty;
        public CommandTimer cTimer = null;
        public CommandTimer pTimer = null;
        /// <summary>
        /// Session data shared by the sequence and the HMI methods: card number, VRN and decrypted
        /// session id. It is fetched lazily from SessionMetaData.GetInstance(), and each method
        /// that reads it checks for null first.
        /// </summary>
        public SessionMetaData metaData = null;
        /// <summary>
        /// Hex-string firmware blocks sent one per reply. Set by UpgradeZensaVioFirmware and
        /// cleared after the closing request.
        /// </summary>
        public List<string> firmWareCommandList = null;
        private List<string> faultDataList = null;
        #endregion

        #region ViewModel


        #region Fields

        bool isBusy = false;
        bool isConnected = false;
        string title = String.Empty;
        private ObservableCollection<MasterPageItem> _menuList = null;
        private ObservableCollection<DiagnosticModel> diagnosticList = null;
        #endregion

        #region IsBusy

        /// <summary>
        /// Bound busy flag; SetProperty raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                SetProperty(ref isBusy, value);
            }
        }
        bool IsManualEntryResponded = false;
        #endregion

        #region Title
        public string Title
        {
            get => title;
            set
            {
                SetProperty(ref title, value);
            }
        }
        #endregion

        #region IS CARD AVAILABLE
        /// <summary>
        /// Set to false when the card steps (12 or 15) find no driver card, and to true when a card
        /// number is read. It is static, so every view model sees the latest result.
        /// </summary>
        public static bool IsDriverCardAvailable = false;
        #endregion

        #region IS PERIODIC CALL PERFORMED
        /// <summary>
        /// Cleared at step 1 and when an HMI reply reports no card or a card that fails validation.
        /// Set when a driver card number is read or when the HMI status is 00 or 10.
        /// </summary>
        public static bool IsPeriodicCardCheck = false;

        #endregion

        #region IsConnected
        /// <summary>
        /// The explicit comparison keeps PropertyChanged from firing when the same value is
        /// assigned again.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (value != isConnected)
                {
                    isConnected = value;
                    OnPropertyChanged(nameof(IsConnected));
                }
            }
        }
        #endregion

        #region MenuList Collection
        public ObservableCollection<MasterPageItem> MenuListCollection
        {
            get
            {
                return _menuList;
            }
            set
            {
                if (value != _menuList)
                {
                    _menuList = value;
                    OnPropertyChanged(nameof(MenuListCollection));
                }
            }
        }
        #endregion

        #region Zensavio Icon 
        /// <summary>
        /// The cast turns the file name into a FileImageSource through the Xamarin.Forms string
        /// conversion, so the header starts with the inactive icon.
        /// </summary>
        FileImageSource _zensaVioIconFileImageSource = (FileImageSource)"head_zensavio_inactive";
        public FileImageSource ZensaVioIconFileImageSource
        {
            get => _zensaVioIconFileImageSource;
            set
            {
                _zensaVioIconFileImageSource = value;
                OnPropertyChanged(nameof(ZensaVioIconFileImageSource));
            }
        }

        string _zensaVioIconSource = "head_zensavio_inactive";
        /// <summary>
        /// Icon name shown in the header. UpdateZensavioIcon switches it between the active and
        /// inactive images, and the setter raises PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string ZensaVioIconSource
        {
            get => _zensaVioIconSource;
            set
            {
                _zensaVioIconSource = value;
                OnPropertyChanged(nameof(ZensaVioIconSource));
            }
        }

        #endregion

        #region Diagnostic List
        public ObservableCollection<DiagnosticModel> DiagnosticList
        {
            get
            {
                return diagnosticList;
            }
            set
            {
                if (value != diagnosticList)
                {
                    diagnosticList = value;
                    OnPropertyChanged(nameof(DiagnosticList));
                }
            }
        }

        ObservableCollection<WarningsModel> warningList = null;
        public ObservableCollection<WarningsModel> WarningList
        {
            get
            {
                return warningList;
            }
            set
            {
                if (value != warningList)
                {
                    warningList = value;
                    OnPropertyChanged(nameof(WarningList));
                }
            }
        }

        #endregion

        #region ExpandDiagnosticDetails Command
        /// <summary>
        /// Builds the diagnostic rows only while DiagnosticList is null; once the list exists, this
        /// method does nothing. Later value changes go through HandleDiagnosticUpdate and
        /// HandleDiagnosticUpdateOutOfSequence, which find rows by DiagnosisChildType. Most type
        /// numbers equal the sequence step whose reply stores that value, minus one. For example,
        /// the VRN row has type 3 and is refreshed by the step-4 reply.
        /// </summary>
        public void RefereshDiagnosticCollection()
        {
            if (DiagnosticList == null)
            {
                DiagnosticList = new ObservableCollection<DiagnosticModel>();
                // The DTCO block's first three rows are derived from version thresholds;
                // ChildValue is true and IsNagative false when the version is high enough. Types
                // 15 to 17 are recomputed in HandleDiagnosticUpdateOutOfSequence once the version
                // is known. For example, version 2.0 gives the counter row true, the HMI row false
                // and the calendar row true.
                DiagnosticList.Add(new DiagnosticModel()
                {
                    HeaderLabel = "dtco".ProvideValue(),
                    ArrowImage = "ic_expand_more_gray.png",
                    IsExpandable = false,

                    DiagnosisType = DiagnosisType.DTCO,
                    IsSubHeader = true,
                    SubHeaderLabel = "infotext_version".ProvideValue(),
                    SubHeaderValue = PreferencesUtil.DTCOVersionFull,

                    DiagnosticChildList = new ObservableCollection<DiagnosticChildModel>()
                       {
                           new DiagnosticChildModel(){ChildLabel = "quarirex_counter_enable".ProvideValue(), ChildValue = !(PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_0), IsNagative = PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_0, DiagnosisChildType = 15},
                           new DiagnosticChildModel(){ChildLabel = "remotecontrol".ProvideValue(), ChildValue = PreferencesUtil.IsRemoteControlEnabled || PreferencesUtil.IsHMISessionEnabled, IsNagative = !PreferencesUtil.IsRemoteControlEnabled && !PreferencesUtil.IsHMISessionEnabled, DiagnosisChildType = 1},
                           new DiagnosticChildModel(){ChildLabel = "hmi_enable_status".ProvideValue(), ChildValue = PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0 && PreferencesUtil.IsHMISessionEnabled, IsNagative = PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0 || !PreferencesUtil.IsHMISessionEnabled, DiagnosisChildType = 16},
                           new DiagnosticChildModel(){ChildLabel = "calendar".ProvideValue(), ChildValue = !(PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3), IsNagative = PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3, DiagnosisChildType = 17},
                           new DiagnosticChildModel(){ChildLabel = "vc_enter_vrn_hint".ProvideValue(), ChildValue = PreferencesUtil.VRN, IsNagative = false, DiagnosisChildType = 3},
                           new DiagnosticChildModel(){ChildLabel = "hint_enter_vin".ProvideValue(), ChildValue = PreferencesUtil.VIN, IsNagative = false, DiagnosisChildType = 6},
                       }
                });

                // Driver rows read the stored names and card numbers trimmed. Steps 11 to 14 and
                // HandleDiagnosticUpdate overwrite them as each card value arrives.
                DiagnosticList.Add(new DiagnosticModel()
                {
                    HeaderLabel = "driver".ProvideValue(),
                    ArrowImage = "ic_expand_more_gray.png",
                    IsExpandable = false,
                    IsSubHeader = false,
                    DiagnosisType = DiagnosisType.DRIVER,

                    DiagnosticChildList = new ObservableCollection<DiagnosticChildModel>()
                       {
                           new DiagnosticChildModel(){ChildLabel = "drivername".ProvideValue(), ChildValue = PreferencesUtil.DriverName.Trim(), IsNagative = false, DiagnosisChildType = 10},
                           new DiagnosticChildModel(){ChildLabel = "driver_card_number".ProvideValue(), ChildValue = PreferencesUtil.DriverCardNumber.Trim(), IsNagative = false, DiagnosisChildType = 11},
                           new DiagnosticChildModel(){ChildLabel = "codriver_name".ProvideValue(), ChildValue = PreferencesUtil.CoDriverName.Trim(), IsNagative = false, DiagnosisChildType = 12},
                           new DiagnosticChildModel(){ChildLabel = "codriver_number".ProvideValue(), ChildValue = PreferencesUtil.CoDriverCardNumber.Trim(), IsNagative = false, DiagnosisChildType =13},
                       }
                });

                // Date rows show "NA" when the stored value is DateTime.MinValue or no ILocalize
                // service resolves. Otherwise they use day.month.year with a 24-hour time, or a
                // 12-hour time with AM/PM; for example, 14:07 appears as 14:07 or 02:07 PM. The
                // pin row decrypts the stored pin for display.
                DiagnosticList.Add(new DiagnosticModel()
                {
                    HeaderLabel = "zensavio".ProvideValue(),
                    ArrowImage = "ic_expand_more_gray.png",
                    IsExpandable = false,
                    IsSubHeader = false,
                    DiagnosisType = DiagnosisType.SMART_LINK,

                    DiagnosticChildList = new ObservableCollection<DiagnosticChildModel>()
                       {
                           new DiagnosticChildModel(){ChildLabel = "infotext_version".ProvideValue(), ChildValue = PreferencesUtil.ZensaVioVersionNumber.Trim(), IsNagative = false, DiagnosisChildType = 2},
                           new DiagnosticChildModel(){ChildLabel = "date_last_upgrade".ProvideValue(), ChildValue = PreferencesUtil.ZensaVioFirmwareUpgradeDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? "NA" :  (DependencyService.Resolve<ILocalize>().Is24HourFormat() ? PreferencesUtil.ZensaVioFirmwareUpgradeDate.ToString("dd.MM.yyyy HH:mm") :  PreferencesUtil.ZensaVioFirmwareUpgradeDate.ToString("dd.MM.yyyy hh:mm tt"))), IsNagative = false, DiagnosisChildType = 2},
                           new DiagnosticChildModel(){ChildLabel = "firmware_date".ProvideValue(), ChildValue = PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? "NA" :  (DependencyService.Resolve<ILocalize>().Is24HourFormat() ? PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate.ToString("dd.MM.yyyy HH:mm") :  PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate.ToString("dd.MM.yyyy hh:mm tt"))), IsNagative = false, DiagnosisChildType = 2},
                           new DiagnosticChildModel(){ChildLabel = "pref_devicePin".ProvideValue(), ChildValue = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin).Trim(), IsNagative = false, DiagnosisChildType = 9},
                           new DiagnosticChildModel(){ChildLabel = "serial_number".ProvideValue(), ChildValue = PreferencesUtil.ZensaVioSerialNumber.Trim(), IsNagative = false, DiagnosisChildType = 2},
                           new DiagnosticChildModel(){ChildLabel = "Zensavio_connected_time".ProvideValue(), ChildValue = PreferencesUtil.LastConnectionTime == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? "NA" :  (DependencyService.Resolve<ILocalize>().Is24HourFormat() ? PreferencesUtil.LastConnectionTime.ToString("dd.MM.yyyy HH:mm") :  PreferencesUtil.LastConnectionTime.ToString("dd.MM.yyyy hh:mm tt"))), IsNagative = false, DiagnosisChildType = 2},
                       }
                });

                // The upload-date block exists only in online mode. Its rows have type -1, so
                // step-based updates never match them; they are refreshed by label instead. Unlike
                // the ZensaVio rows, these fall back to 24-hour text when ILocalize does not
                // resolve.
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                {
                    DiagnosticList.Add(new DiagnosticModel()
                    {
                        HeaderLabel = "TisWebTab".ProvideValue(),
                        ArrowImage = "ic_expand_more_gray.png",
                        IsExpandable = false,
                        IsSubHeader = false,
                        DiagnosisType = DiagnosisType.TIS_WEB,

                        DiagnosticChildList = new ObservableCollection<DiagnosticChildModel>()
                           {
                               new DiagnosticChildModel(){ChildLabel = "vdocounterdatasenttotisweb".ProvideValue(), ChildValue = PreferencesUtil.QUARIREXCounterUploadDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? PreferencesUtil.QUARIREXCounterUploadDate.ToString("dd.MM.yyyy HH:mm") : ( DependencyService.Resolve<ILocalize>().Is24HourFormat() ?  PreferencesUtil.QUARIREXCounterUploadDate.ToString("dd.MM.yyyy HH:mm") :   PreferencesUtil.QUARIREXCounterUploadDate.ToString("dd.MM.yyyy hh:mm tt"))), IsNagative = false, DiagnosisChildType = -1},
                               new DiagnosticChildModel(){ChildLabel = "gpsdatasenttotisweb".ProvideValue(), ChildValue = PreferencesUtil.GPSUploadDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? PreferencesUtil.GPSUploadDate.ToString("dd.MM.yyyy HH:mm") : ( DependencyService.Resolve<ILocalize>().Is24HourFormat() ?  PreferencesUtil.GPSUploadDate.ToString("dd.MM.yyyy HH:mm") :   PreferencesUtil.GPSUploadDate.ToString("dd.MM.yyyy hh:mm tt"))), IsNagative = false, DiagnosisChildType = -1},
                           }
                    });
                }
            }
        }
        #endregion

        #region StartConfigSerialNumberCommand Command

        /// <summary>
        /// Starts the connect sequence: seq_no returns to 0 and the reply mode becomes SEQMODE, so
        /// the next reply enters the step branch of OnBaseReceive as step 1. The connection count
        /// is raised only outside the diagnostic screen and while RateApp is not set. Without a
        /// client, nothing happens.
        /// </summary>
        public void StartConfigSerialNumberCommand()
        {
            if (App.SlClient != null)
            {
                seq_no = 0;
                App.RMode = ReplyMode.SEQMODE;
                if (App.child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL && !PreferencesUtil.RateApp)
                {
                    PreferencesUtil.ZensaVioConnectionCount++;
                }
                // The reply to this config request is read as the serial number at step 1.
                App.SlClient.Send(App.SlClient.ConfigRequest(0), Priority.HIGH);
            }
        }
        #endregion

        #region ReConnect Command

        public ICommand ReConnectZensavioCommand
        {
            get
            {
                return new Command(() =>
                {
                });
            }
        }
        #endregion

        #region Update MenuConnectMenuTitle Command

        /// <summary>
        /// Keeps the connect menu entry's text in line with whether a client object exists, not
        /// whether it is currently connected.
        /// </summary>
        public void UpdateMenuConnectMenuTitle()
        {
            if (MenuListCollection != null && MenuListCollection.Count > 0)
            {
                var menuItem = MenuListCollection.Where(w => w.PageId == MasterPages.ConnectZensavioView).FirstOrDefault();
                if (menuItem != null)
                {
                    // Clearing Title first guarantees that the final assignment differs from the
                    // previous value, even when the text is the same.
                    menuItem.Title = string.Empty;
                    menuItem.Title = null;
                    if (App.SlClient != null)
                    {
                        menuItem.Title = "menu_disconnect_zensavio".ProvideValue();
                    }
                    else
                    {
                        menuItem.Title = "menu_connect_zensavio".ProvideValue();
                    }
                }
            }
        }
        #endregion

        #region CreateMenus Command

        /// <summary>
        /// Rebuilds the menu in place. An existing collection is cleared rather than replaced, so
        /// bound views keep the same instance. The connect entry always comes first, followed by
        /// the license, theme and app settings entries.
        /// </summary>
        public void CreateMenus()
        {

            if (MenuListCollection == null)
            {
                MenuListCollection = new ObservableCollection<MasterPageItem>();
            }
            else
            {
                MenuListCollection.Clear();
            }

            // The first entry's title depends only on whether App.SlClient is set.
            if (App.SlClient != null)
            {
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.ConnectZensavioView, Title = "menu_disconnect_zensavio".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_conZensaVio"), TargetType = typeof(ConnectZensavioView) });
            }
            else
            {
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.ConnectZensavioView, Title = "menu_connect_zensavio".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_conZensaVio"), TargetType = typeof(ConnectZensavioView) });
            }

            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
            {
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.LicenseAgreementview, Title = "license".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_licensAgrmnt"), TargetType = typeof(LicenseAgreementView) });
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.ThemePopup, Title = "theme_heading".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_nighmode"), TargetType = typeof(ThemeSelectionPopup) });
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.AppSettingsView, Title = "app_settings".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_app_settings"), TargetType = typeof(AppSettingsView) });
            }
            else
            {
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.LicenseAgreementview, Title = "license".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_licensAgrmnt"), TargetType = typeof(LicenseAgreementView) });
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.ThemePopup, Title = "theme_heading".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_nighmode"), TargetType = typeof(ThemeSelectionPopup) });
                MenuListCollection.Add(new MasterPageItem { PageId = MasterPages.AppSettingsView, Title = "app_settings".ProvideValue(), Icon = ImageResourceExtension.GetImageSource("ic_menu_app_settings"), TargetType = typeof(AppSettingsView) });
            }
        }
        #endregion

        #region Update ConnectTPMS Command


        /// <summary>
        /// Only removes the TPMS menu entry, and only in online mode when isTPMSVisible is false;
        /// it never adds one. Any exception is swallowed, so a failure leaves the menu as it was.
        /// </summary>
        public void UpdateConnectTPMSVisibility(bool isTPMSVisible)
        {
            try
            {
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                {
                    if (MenuListCollection != null && MenuListCollection.Count > 0)
                    {
                        var menuItem = MenuListCollection.Where(w => w.PageId == MasterPages.ConnectTPMSView).FirstOrDefault();
                        if (menuItem != null)
                        {
                            if (!isTPMSVisible && MenuListCollection.Contains(menuItem))
                            {
                                MenuListCollection.Remove(menuItem);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Update ZensaVio Icon Command

        /// <summary>
        /// Records the connection state, then refreshes the connect menu title in every branch. The
        /// header icon is active only when a client exists and isConnected is true; otherwise it
        /// shows the inactive image.
        /// </summary>
        public void UpdateZensavioIcon(bool isConnected = true)
        {
            this.IsConnected = isConnected;
            if (App.SlClient != null)
            {

                if (isConnected)
                {
                    UpdateMenuConnectMenuTitle();
                    ZensaVioIconSource = "head_zensavio_active";

                }
                else
                {
                    UpdateMenuConnectMenuTitle();
                    ZensaVioIconSource = "head_zensavio_inactive";
                }
            }
            else
            {

                UpdateMenuConnectMenuTitle();
                ZensaVioIconSource = "head_zensavio_inactive";
            }
        }

        #endregion

        #region ShowLoading/ HideLoading Command

        /// <summary>
        /// Forwards only the message to Utility.ShowLoading.
        /// </summary>
        public void ShowLoading(string loadingMessage = null, string loadingTitle = null)
        {
            Utility.ShowLoading(loadingMessage);
        }

        public void HideLoading()
        {
            Utility.HideLoading();
        }
        #endregion

        #region Settings Properties

        public string CountryNameSettings => PreferencesUtil.StartCountryName;

        public string CountryFlagSettings => PreferencesUtil.StartCountryFlag;

        /// <summary>
        /// Date pattern comes from the device settings through Utility.
        /// </summary>
        public string DisplayDeviceShortDateFromat
        {
            get
            {
                return Utility.GetDeviceShortDateFormat();
            }
        }

        /// <summary>
        /// Removes the AM/PM designator "tt" from the device time pattern. For example, "h:mm tt"
        /// becomes "h:mm " with its trailing space kept.
        /// </summary>
        public string DisplayDeviceShortTimeFromatWithOutAMPM
        {
            get
            {
                return DisplayDeviceShortTimeFromatWithAMPM.Replace("tt", string.Empty);
            }
        }

        public string DisplayDeviceShortTimeFromatWithAMPM
        {
            get
            {
                return Utility.GetDisplayDeviceShortTimeFromatWithAMPM();
            }
        }
        #endregion

        /// <summary>
        /// Runs as async void, so callers cannot await it and exceptions stay inside. With no
        /// stored address, it opens ConnectZensavioView with veiwModelNumber 1. Otherwise it
        /// records the caller's view model id and publishes a ZensaVioConnectRequest carrying the
        /// decrypted name, address and pin, for a MessagingCenter subscriber to act on.
        /// </summary>
        public async void Reconnect(int vModelId)
        {
            try
            {
                App.IsFirstConnect = false;
                if (string.IsNullOrWhiteSpace(PreferencesUtil.ZensaVioAddress))
                {
                    HideLoading();
                    App.veiwModelNumber = 1;
                    // ConfigureAwait(false) lets the rest of this method continue off the UI
                    // thread; only the catch block follows it.
                    await App.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(false, true), true).ConfigureAwait(false);
                }
                else
                {
                    App.veiwModelNumber = vModelId;
                    MessagingCenter.Send(new ZensaVioConnectRequest()
                    {
                        Name = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioName),
                        SLAddr = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress),
                        SLPin = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin)
                    }, nameof(ZensaVioConnectRequest));
                }
            }
            catch (Exception)
            {
                HideLoading();
            }
        }

        #region Send Command

        /// <summary>
        /// The iface value selects which request the client builds: 0 is a Kline request, 1 a
        /// download request, 2 a config request using configRequestType, 3 an upgrade request and
        /// Constants.INIT_DOWNLOAD a card request. Any other value sends nothing. OnBaseError uses
        /// this method to resend the last command recorded in CommandResend.
        /// </summary>
        public void OnSendCommand(int iface, sbyte[] command, int configRequestType, int priority)
        {
            try
            {
                if (App.SlClient != null)
                {
                    if (iface == 0)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(command), priority);
                    }
                    else if (iface == 2)
                    {
                        App.SlClient.Send(App.SlClient.ConfigRequest(configRequestType), priority);
                    }
                    else if (iface == 3)
                    {
                        App.SlClient.Send(App.SlClient.UpgradeRequest(command), priority);
                    }
                    else if (iface == 1)
                    {
                        App.SlClient.Send(App.SlClient.DownloadRequest(command), priority);
                    }
                    else if (iface == Constants.INIT_DOWNLOAD)
                    {
                        App.SlClient.Send(Download.RequestCard(App.SlClient), priority);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller gets no signal that nothing was sent.
                ConsoleManager.WriteLine($"{ex}");
            }
        }
        #endregion

        #region On Base Receive
        /// <summary>
        /// Central reply handler for the connect sequence and firmware upgrade, and it only acts in
        /// SEQMODE. Each branch stores what the reply carries, refreshes the diagnostic rows and
        /// sends the request whose reply becomes the next step. A branch that sends nothing, or an
        /// exception, leaves the sequence waiting with no further request.
        /// </summary>
        public async void OnBaseReceive(int iface, string replyData, VIEW_MODEL child_model)
        {
            if (metaData == null)
            {
                metaData = SessionMetaData.GetInstance();
            }
            // Blank replies are dropped before App.child_model is updated, so they do not change
            // which screen the sequence reports to.
            if (string.IsNullOrWhiteSpace(replyData))
            {
                return;
            }
            // Later steps and helpers read App.child_model to decide whether to navigate, run
            // online lookups or end quietly on the diagnostic screen.
            App.child_model = child_model;
            try
            {
                if (App.RMode == ReplyMode.SEQMODE)
                {
                    if (iface == 3)
                    {
                        // Firmware blocks are sent one per reply. The first block is sent in
                        // UpgradeZensaVioFirmware, which sets the counter to 1, so each reply
                        // here sends the next block.
                        if (sl_command_counter < firmWareCommandList.Count)
                        {
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.UpgradeRequest(Utility.HexStringToSByteArray(firmWareCommandList[sl_command_counter])), Priority.HIGH);
                                sl_command_counter++;
                            }
                        }
                        else if (sl_command_counter == firmWareCommandList.Count)
                        {
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.UpgradeRequest(new sbyte[] { 0x02, 0x00, 0x00, 0x00 }), Priority.HIGH);
                                sl_command_counter = 0;
                                is_firmware_updated = true;
                                firmWareCommandList.Clear();
                                PreferencesUtil.ZensaVioFirmwareUpgradeDate = DateTime.Now;
                                Utility.ToastLong("firmware_updated".ProvideValue());
                                MessagingCenter.Send(new StopZensaVioTaskMessage(), nameof(StopZensaVioTaskMessage));
                            }
                        }
                    }
                    else
                    {
                        // Incremented before dispatch, so the reply to the first request is
                        // handled as step 1.
                        seq_no++;
                        ConsoleManager.WriteLine($"SEQ no.: {seq_no}");
                        // Step 1: the reply is converted to text as the serial number, the
                        // diagnostic list is built if missing, and the remote-control check is
                        // requested.
                        if (seq_no == 1)
                        {
                            IsPeriodicCardCheck = false;
                            RefereshDiagnosticCollection();
                            serialNoToCopmare = Utility.ConvertToChar(replyData);
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckDTCOIsEnabled), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 2)
                        {
                            // Step 2: remote control counts as enabled only when the reply equals
                            // the fixed string, ignoring case. HandleDiagnosticUpdate then
                            // refreshes row type 1 (seq_no - 1), and the next config request asks
                            // for the firmware version.
                            PreferencesUtil.IsRemoteControlEnabled = replyData.EqualsIgnoreCase("62FE1301");
                            HandleDiagnosticUpdate();
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.ConfigRequest(1), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 3)
                        {
                            // Step 3: stores the firmware version. At most once per calendar day,
                            // it asks the server whether a newer firmware exists. The check date
                            // is saved before the connectivity test, so a skipped or failed check
                            // is not repeated the same day.
                            bool toCheckSerialNo = false;
                            PreferencesUtil.ZensaVioVersionNumber = currentZensaVioFirmwareVersion = Utility.ConvertToChar(replyData);
                            if (!DateTimeHelper.IsToday(PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate))
                            {
                                PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate = DateTime.Now;
                                // The check is wanted whenever either the stored serial or the one
                                // read at step 1 is non-blank.
                                if (!string.IsNullOrWhiteSpace(PreferencesUtil.ZensaVioSerialNumber) || !string.IsNullOrWhiteSpace(serialNoToCopmare))
                                {
                                    toCheckSerialNo = true;
                                }
                                else if (!string.IsNullOrWhiteSpace(PreferencesUtil.ZensaVioSerialNumber) && !string.IsNullOrWhiteSpace(serialNoToCopmare))
                                {
                                    toCheckSerialNo = true;
                                }
                                else
                                {
                                    toCheckSerialNo = false;
                                }

                            }
                            if (toCheckSerialNo)
                            {
                                if (!await ConnectionHelper.IsConnected())
                                {
                                    Utility.ToastLong("slow_internet_or_no_internet".ProvideValue());
                                }
                                else
                                {
                                    // Passes this view model as the
                                    // IZensaVioFirmwareUpgradeCommand and prefers the stored
                                    // serial over the freshly read one.
                                    var t = new ZensaVioFirmwareUpgrade(this);
                                    if (!string.IsNullOrWhiteSpace(PreferencesUtil.ZensaVioSerialNumber))
                                    {
                                        t.CheckVersion(PreferencesUtil.ZensaVioSerialNumber, currentZensaVioFirmwareVersion);
                                    }
                                    else
                                    {
                                        t.CheckVersion(serialNoToCopmare, currentZensaVioFirmwareVersion);
                                    }
                                }

                            }
                            // The serial read at step 1 replaces the stored one only after the
                            // check, so the check above uses the previous value when there is one.
                            PreferencesUtil.ZensaVioSerialNumber = serialNoToCopmare;
                            HandleDiagnosticUpdate();
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckVRN), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 4)
                        {
                            // Step 4: decodes the VRN. IsVRNChanged stays true when the decoded
                            // VRN is empty; otherwise it is true only when the VRN differs from
                            // the stored one, ignoring case. NegativeResponseHandler needs this
                            // flag to be true before it opens the diagnostic screen.
                            string tempVRN = Utility.ReturnVRNWithEncoding(replyData);
                            ConsoleManager.WriteLine("VRN: " + tempVRN);
                            PreferencesUtil.IsVRNChanged = true;
                            if (!string.IsNullOrEmpty(tempVRN))
                            {
                                if (!tempVRN.EqualsIgnoreCase(PreferencesUtil.VRN))
                                {
                                    PreferencesUtil.IsVRNChanged = true;
                                }
                                else
                                {
                                    PreferencesUtil.IsVRNChanged = false;
                                }
                                metaData.VRN = tempVRN;
                                PreferencesUtil.VRN = tempVRN;
                            }
                            HandleDiagnosticUpdate();
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckDTCOVersionFirstSecondPart), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 5)
                        {
                            // Step 5: ver_1 is the single character at index 9 and ver_2 is
                            // everything from index 11. For example, a reply whose tail from index
                            // 9 reads "2x1" gives 2 and 1. A failed parse leaves 0, and a reply
                            // shorter than ten characters throws into the outer catch.
                            ver_1 = 0;
                            int.TryParse(replyData.Substring(9, 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out ver_1);
                            ver_2 = 0;
                            int.TryParse(replyData.Substring(11), NumberStyles.Integer, CultureInfo.InvariantCulture, out ver_2);
                            PreferencesUtil.DTCOVersionPart1 = Convert.ToString(ver_1);
                            PreferencesUtil.DTCOVersionPart2 = Convert.ToString(ver_2);
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckDTCOVersionThirdPart), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 6)
                        {
                            // Step 6: ver_3 is parsed from index 11 onward, and
                            // DTCOHelper.VersionCreator combines it with the two earlier parts.
                            ver_3 = 0;
                            int.TryParse(replyData.Substring(11), NumberStyles.Integer, CultureInfo.InvariantCulture, out ver_3);
                            PreferencesUtil.DTCOVersionPart3 = Convert.ToString(ver_3);
                            DTCOHelper.VersionCreator(ver_1, ver_2, ver_3);
                            ConsoleManager.WriteLine("DTCO Version: " + PreferencesUtil.DTCOVersionFull);

                            // Versions below 1.3 or at 5 and above are not accepted. seq_no is
                            // rewound to 4 and the first-part request is resent, so the next reply
                            // is parsed again as step 5. This repeats until the version falls in
                            // range.
                            if ((PreferencesUtil.DTCOVersion < 1.3 || PreferencesUtil.DTCOVersion >= 5))
                            {
                                seq_no = 4;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckDTCOVersionFirstSecondPart), Priority.HIGH);
                                }
                            }
                            else
                            {
                                // Once the version is accepted, background services start and the
                                // VIN is requested. HandleDiagnosticUpdate at this step also
                                // refreshes the version-dependent rows.
                                StartPeriodicServices();
                                HandleDiagnosticUpdate();
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.GetVIN), Priority.HIGH);
                                }
                            }
                        }
                        else if (seq_no == 7)
                        {
                            // Step 7: stores the VIN. The online VRN lookup is skipped on the
                            // diagnostic screen.
                            PreferencesUtil.VIN = Utility.ReturnVINWithEncoding(replyData);
                            HandleDiagnosticUpdate();

                            if (App.child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                            {
                                SearchVRN();
                            }
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.GetECUSERIALNumber), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 8)
                        {
                            // Step 8: stores the ECU serial number and asks for the DTCO
                            // timestamp.
                            PreferencesUtil.ECUNumber = Utility.GetECUSerialNumber(replyData);
                            HandleDiagnosticUpdate();
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 9)
                        {
                            // Step 9: the timestamp reply is not parsed. GetDiagnosticChildType(8)
                            // gives -1, so only the version-dependent rows are refreshed before
                            // config request 7 is sent.
                            HandleDiagnosticUpdate();
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.ConfigRequest(7), Priority.HIGH);
                            }

                        }
                        else if (seq_no == 10)
                        {
                            // Step 10: the reply is not parsed. Row type 9 (the pin row) is
                            // refreshed, and the driver name is requested.
                            HandleDiagnosticUpdate();
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadDriverName), Priority.HIGH);
                            }
                        }
                        else if (seq_no == 11)
                        {
                            // Step 11: for the fixed negative reply, the request is resent with
                            // seq_no rewound to 10, so the repeat is handled as step 11 again.
                            // count goes 0→1→2 over two resends; the third such reply gives up and
                            // moves on to the driver number. Other replies of six characters or
                            // fewer send nothing from this step.
                            if (replyData.EqualsIgnoreCase("7F2222"))
                            {
                                PreferencesUtil.DriverName = string.Empty;
                                if (count < 2)
                                {
                                    count++;
                                    seq_no = 10;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadDriverName), Priority.HIGH);
                                    }
                                }
                                else
                                {
                                    count = 0;
                                    // seq_no already equals 11 here, so the driver-number reply is
                                    // handled as step 12.
                                    seq_no = 11;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadDriverNumber), Priority.HIGH);
                                    }
                                }
                            }
                            else
                            {
                                if (replyData.Length > 6)
                                {
                                    PreferencesUtil.DriverName = DTCOHelper.ReturnDriverNameWithEncoding(replyData, false);
                                    HandleDiagnosticUpdate();
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadDriverNumber), Priority.HIGH);
                                    }
                                }
                            }
                        }
                        else if (seq_no == 12)
                        {
                            // Step 12: reads the driver card number, using the same three-try rule
                            // as step 11. When no card is found, the card flag is cleared. DTCO
                            // versions up to 2.2 also set App.cardCheck and show the no-card
                            // message before moving on to the co-driver name.
                            if (replyData.EqualsIgnoreCase("7F2222"))
                            {
                                PreferencesUtil.DriverCardNumber = string.Empty;
                                if (count < 2)
                                {
                                    count++;
                                    seq_no = 11;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadDriverNumber), Priority.HIGH);
                                    }
                                }
                                else
                                {
                                    IsDriverCardAvailable = false;
                                    count = 0;
                                    seq_no = 12;
                                    if (PreferencesUtil.DTCOVersion <= DTCOConstants.DTCO_2_2)
                                    {
                                        App.cardCheck = true;
                                        Utility.ShowMessage("driver_card_not_inserted".ProvideValue());
                                    }
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadCODriverName), Priority.HIGH);
                                    }
                                }
                            }
                            else
                            {
                                if (replyData.Length > 6)
                                {
                                    // A card was read, so it is marked present and the periodic
                                    // card check is enabled. Outside the diagnostic screen, card
                                    // ownership is reported as a toast rather than a message box.
                                    IsPeriodicCardCheck = true;
                                    IsDriverCardAvailable = true;
                                    PreferencesUtil.DriverCardNumber = DTCOHelper.ReturnCardNumber(replyData);

                                    if (App.child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                    {
                                        CheckCardBelongsToUser(false);
                                    }
                                    HandleDiagnosticUpdate();

                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadCODriverName), Priority.HIGH);
                                    }
                                }
                            }
                        }
                        else if (seq_no == 13)
                        {
                            // Step 13: reads the co-driver name with the same three-try rule. A
                            // successful read also resets count.
                            if (replyData.EqualsIgnoreCase("7F2222"))
                            {
                                PreferencesUtil.CoDriverName = string.Empty;
                                if (count < 2)
                                {
                                    count++;
                                    seq_no = 12;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadCODriverName), Priority.HIGH);
                                    }
                                }
                                else
                                {
                                    count = 0;
                                    seq_no = 13;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadCODriverNumber), Priority.HIGH);
                                    }
                                }
                            }
                            else
                            {
                                if (replyData.Length > 6)
                                {
                                    count = 0;
                                    PreferencesUtil.CoDriverName = DTCOHelper.ReturnDriverNameWithEncoding(replyData, true);
                                    HandleDiagnosticUpdate();
                                    App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.ReadCODriverNumber), Priority.HIGH);
                                }
                            }
                        }
                        else if (seq_no == 14)
                        {
                            // Step 14: reads the co-driver card number. The stored number becomes
                            // empty on the negative reply. The card text with spaces removed goes
                            // to CO_DRIVER_MEMBER_STATE, and a substring of it goes to
                            // CO_DRIVER_NUMBER, both from the statically imported Constants.
                            if (replyData.EqualsIgnoreCase("7F2222"))
                            {
                                PreferencesUtil.CoDriverCardNumber = string.Empty;
                            }
                            else
                            {
                                if (replyData.Length > 6)
                                {
                                    var tempCOCardNo = DTCOHelper.ReturnCardNumber(replyData);
                                    CO_DRIVER_MEMBER_STATE = tempCOCardNo.Replace(" ", "");
                                    CO_DRIVER_NUMBER = StringHelper.GetSubString(tempCOCardNo, 3, 0);
                                    PreferencesUtil.CoDriverCardNumber = tempCOCardNo;
                                }
                            }
                            // For versions up to 2.2, the sequence ends here. From the connect
                            // screen, the app pops to root with veiwModelNumber 2. From other
                            // screens except diagnostics, the last reply mode is restored (VDOMODE
                            // when none), and either a periodic call is started or StartFetching
                            // runs.
                            if (PreferencesUtil.DTCOVersion <= DTCOConstants.DTCO_2_2)
                            {
                                App.IsSequenceRunning = true;
                                HideLoading();
                                if (child_model == VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL)
                                {
                                    App.veiwModelNumber = 2;
                                    HandleDiagnosticUpdate();
                                    PerformHideLoadingAndPopToRoot();
                                }
                                else
                                {
                                    if (child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                    {
                                        HandleDiagnosticUpdate();
                                        // Restores the mode the user was in before the sequence,
                                        // so later replies go to that mode's handler.
                                        App.RMode = App.LastMode == ReplyMode.NULL ? ReplyMode.VDOMODE : App.LastMode;

                                        // At exactly 2.2, a warning call is started: argument 2
                                        // online, 0 offline. Lower versions start the counter call
                                        // online or StartFetching offline. The periodic objects
                                        // are built on a background thread, and nothing keeps a
                                        // reference to them.
                                        if (PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_2_2)
                                        {
                                            ShowLoading();
                                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                            {
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallWarning(2);
                                                });
                                            }
                                            else
                                            {
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallWarning(0);
                                                });
                                            }
                                        }
                                        else
                                        {
                                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                            {
                                                ShowLoading();
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallQUARIREXCounter(false);
                                                });
                                            }
                                            else
                                            {
                                                StartFetching();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On the diagnostic screen, clearing the reply mode stops
                                        // further replies from being treated as sequence steps.
                                        App.RMode = ReplyMode.NULL;
                                    }
                                }
                            }
                            else if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                            {
                                if (child_model == VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                {
                                    HideLoading();
                                    App.RMode = ReplyMode.NULL;
                                }
                                else
                                {
                                    PreferencesUtil.IsHMISessionEnabled = false;
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CardCheckDTCO3AndAbove), Priority.HIGH);
                                    }
                                }
                            }
                        }
                        else if (seq_no == 15 && replyData.Contains(CommandSet.NO_CARD_INSERTED))
                        {
                            App.IsSequenceRunning = true;
                            IsDriverCardAvailable = false;
                            App.RMode = ReplyMode.VDOMODE;
                            App.LastMode = ReplyMode.NULL;
                            App.MTapped = ModeTapped.NULL;
                            App.cardCheck = true;
                            Utility.ShowMessage("driver_card_not_inserted".ProvideValue());

                            if (child_model == VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL)
                            {
                                App.veiwModelNumber = 2;
                                HandleDiagnosticUpdate();
                                PerformHideLoadingAndPopToRoot();
                            }
                            else
                            {
                                if (child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                {
                                    HandleDiagnosticUpdate();
                                }
                            }
                        }
                        else if (seq_no == 15 && replyData.Contains(CommandSet.RESPONSE_CARD_NO))
                        {
                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE && !App.UserInfo.ValidateUserCard())
                            {
                                if (child_model == VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL)
                                {
                                    App.veiwModelNumber = 2;
                                    HandleDiagnosticUpdate();
                                    PerformHideLoadingAndPopToRoot();
                                }
                                else
                                {
                                    if (child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                    {
                                        HandleDiagnosticUpdate();
                                        ShowLoading();
                                        App.RMode = App.LastMode == ReplyMode.NULL ? ReplyMode.VDOMODE : App.LastMode;
                                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                                        {
                                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                            {
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallWarning(0);
                                                });
                                            }
                                        }
                                        else
                                        {
                                            StartFetching();
                                        }
                                    }
                                }

                            }
                            else
                            {
                                if (metaData == null)
                                {
                                    metaData = SessionMetaData.GetInstance();
                                }
                                IsDriverCardAvailable = true;
                                metaData.CardNumber = replyData.Substring(6, 36);
                                ConsoleManager.WriteLine("Card Number: " + metaData.CardNumber);

                                // A cached timestamp that is still usable lets the session check
                                // run immediately. Otherwise the timestamp is requested, and its
                                // reply arrives as step 16 and is handled in the timestamp branch
                                // below.
                                var milliSec = DateTimeHelper.CurrentUnixTimeMillis();
                                if (HMIPerformance.GetInstance().IsTimeStampUsable(milliSec))
                                {
                                    VerifyRHMISessionIDReq(true, HMIPerformance.GetInstance().GetTimeStamp(), App.LastMode);
                                }
                                else
                                {
                                    if (App.SlClient != null)
                                    {

                                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), Priority.HIGH);
                                    }
                                }
                            }
                        }
                        else if ((seq_no == 16 || seq_no == 17) && replyData.Contains(CommandSet.RESPONSE_PAIRHMICLIENT))
                        {
                            NavigateToPairDriverCard(replyData.Substring(10, 8), replyData.Substring(18, 8));
                        }
                        else if ((seq_no == 16 || seq_no == 17) && replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
                        {
                            VerifyRHMISessionIDReq(false, replyData, App.LastMode);
                        }
                        else if (seq_no == 16 || seq_no == 17 || seq_no == 18)
                        {
                            HideLoading();
                            if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                            {

                                if (replyData.Contains(CommandSet.RESPONSE_PAIRHMI_COMMAND))
                                {
                                    HideLoading();
                                    App.IsSequenceRunning = true;
                                    PreferencesUtil.IsHMISessionEnabled = true;
                                    if (child_model == VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL)
                                    {
                                        App.veiwModelNumber = 2;
                                        HandleDiagnosticUpdate();
                                        PerformHideLoadingAndPopToRoot();
                                    }
                                    else if (child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                    {
                                        HandleDiagnosticUpdate();
                                        ShowLoading();
                                        App.RMode = App.LastMode == ReplyMode.NULL ? ReplyMode.VDOMODE : App.LastMode;
                                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                                        {
                                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                            {
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallWarning(2);
                                                });
                                            }
                                            else
                                            {
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallWarning(0);
                                                });
                                            }
                                        }
                                        else
                                        {
                                            StartFetching();
                                        }
                                    }
                                }
                                else
                                {
                                    // For this reply, the stored session for the card is deleted
                                    // and pairing is requested again. seq_no is rewound to 16, so
                                    // the pairing reply arrives as step 17 and matches the pairing
                                    // branch above. The navigation after this chain still runs for
                                    // this reply as well.
                                    if (replyData.EqualsIgnoreCase("7F3135"))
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
                                        seq_no = 16;
                                        if (App.SlClient != null)
                                        {
                                            App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), Priority.HIGH);
                                        }

                                    }
                                    else if (replyData.EqualsIgnoreCase("7F3121"))
                                    {
                                        Utility.ShowMessage("clear_token".ProvideValue());
                                    }
                                    else if (replyData.EqualsIgnoreCase("7F3122"))
                                    {
                                        Utility.ShowMessage("conditions_not_Correct".ProvideValue());
                                    }
                                    else if (replyData.EqualsIgnoreCase("7F3137") || replyData.EqualsIgnoreCase("7F3131"))
                                    {
                                        Utility.ShowMessage("general_message".ProvideValue());
                                    }
                                    // Runs after any of the reply checks above and ends the
                                    // sequence: pop to root from the connect screen, or resume the
                                    // last mode elsewhere except on the diagnostic screen.
                                    if (child_model == VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL)
                                    {
                                        App.veiwModelNumber = 2;
                                        HandleDiagnosticUpdate();
                                        PerformHideLoadingAndPopToRoot();
                                    }
                                    else if (child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                    {
                                        HandleDiagnosticUpdate();
                                        ShowLoading();
                                        App.RMode = App.LastMode == ReplyMode.NULL ? ReplyMode.VDOMODE : App.LastMode;
                                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                                        {
                                            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                            {
                                                Task.Run(() =>
                                                {
                                                    new PeriodicCallQUARIREXCounter(false);
                                                });
                                            }
                                            else
                                            {
                                                StartFetching();
                                            }
                                        }
                                        else
                                        {
                                            StartFetching();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (child_model == VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL)
                                {
                                    App.veiwModelNumber = 2;
                                    HandleDiagnosticUpdate();
                                    PerformHideLoadingAndPopToRoot();
                                }
                                else if (child_model != VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
                                {
                                    HandleDiagnosticUpdate();
                                    ShowLoading();
                                    App.RMode = App.LastMode == ReplyMode.NULL ? ReplyMode.VDOMODE : App.LastMode;
                                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                                    {
                                        if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                                        {
                                            Task.Run(() =>
                                            {
                                                new PeriodicCallWarning(2);
                                            });
                                        }
                                        else
                                        {
                                            Task.Run(() =>
                                            {
                                                new PeriodicCallWarning(0);
                                            });
                                        }
                                    }
                                    else
                                    {
                                        StartFetching();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as Substring on a reply that is too short, ends handling of
                // that reply. The next request is not sent.
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        private bool HandlePageNavigation()
        {
            var isCompleted = false;
            if (App.child_model == VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL)
            {
                HideLoading();
                isCompleted = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (App.Current.MainPage.Navigation.NavigationStack.Count > 0)
                    {
                        if (App.Current.MainPage.Navigation.NavigationStack.Last().GetType()!=typeof(DiagnosticView))
                        {
                            await App.Current.MainPage.Navigation.PushAsync(new DiagnosticView(), true);
                        }
                        else if (App.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(DiagnosticView))
                        {
                            App.RMode = ReplyMode.NULL;
                        }
                    }
                    else
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new DiagnosticView(), true);
                    }
                });
            }
            else if (App.child_model == VIEW_MODEL.SETTINGS_VIEW_MODEL)
            {
                HideLoading();
                isCompleted = true;
                App.RMode = ReplyMode.NULL;
            }
            else if (App.child_model == VIEW_MODEL.QUARIREX_COUNTER_VIEW_MODEL)
            {
                if (App.LastMode == ReplyMode.CALMODE)
                {
                    HideLoading();
                    isCompleted = true;
                    ProcessNavigation(4, DTCOConstants.DTCO_1_3, ReplyMode.CALMODE);
                }
                else if (App.LastMode == ReplyMode.VEHICLEDATAMODE)
                {
                    HideLoading();
                    isCompleted = true;
                    ProcessNavigation(5, DTCOConstants.DTCO_2_2, ReplyMode.VEHICLEDATAMODE);
                }
                else if (App.LastMode == ReplyMode.DCD)
                {
                    HideLoading();
                    isCompleted = true;
                    ProcessNavigation(6, DTCOConstants.DTCO_1_3, ReplyMode.DCD);
                }
            }
            return isCompleted;
        }

        /// <summary>
        /// Registers periodic jobs with BackgroundAggregatorService only while
        /// App.IsPeriodicServiceRunning is false. Online mode adds the counter call, and DTCO 2.2
        /// or later adds the warning and card-check calls. The service starts only if at least one
        /// job was added, so offline with a lower version starts nothing.
        /// </summary>
        private void StartPeriodicServices()
        {
            if (!App.IsPeriodicServiceRunning)
            {
                bool isNeedToStartService = false;
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                {
                    isNeedToStartService = true;
                    BackgroundAggregatorService.Add(() => new PeriodicCallQUARIREXCounter());
                }

                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                {
                    isNeedToStartService = true;
                    BackgroundAggregatorService.Add(() => new PeriodicCallWarning());

                    // Start card check periodic call
                    BackgroundAggregatorService.Add(() => new PeriodicCallCardCheck());
                }

                if (isNeedToStartService)
                {
                    ConsoleManager.WriteLine("Background Services started ");
                    BackgroundAggregatorService.StartBackgroundService();
                }
            }
        }

        /// <summary>
        /// Handles replies to HMI and general commands outside the sequence. command is the pending
        /// command that FormCommand wraps once a session and timestamp are available. The checks
        /// test which marker the reply contains, and the first match wins, so their order decides
        /// how a reply is read.
        /// </summary>
        public void OnBaseReceiveHMI(string replyData, string command)
        {
            if (metaData == null)
            {
                metaData = SessionMetaData.GetInstance();
            }

            //CARD NOT INSERTED
            if (replyData.Contains(CommandSet.NO_CARD_INSERTED))
            {
                IsPeriodicCardCheck = false;
                App.RMode = ReplyMode.NULL;
                Utility.ShowMessage("card_not_present".ProvideValue());
            }

            //CARD INSERTED
            else if (replyData.Contains(CommandSet.RESPONSE_CARD_NO))
            {
                // The same 36-character slice from index 6 is stored as the card number, as at
                // step 15.
                metaData.CardNumber = replyData.Substring(6, 36);

                // Online, the card must belong to the user before the session status is requested.
                // If HMI is not enabled, no request is sent and the reply mode is left as it is.
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                {
                    if (!App.UserInfo.ValidateUserCard())
                    {
                        IsPeriodicCardCheck = false;
                        App.RMode = ReplyMode.NULL;
                        Utility.ToastLong(string.Format($"{"activity_change_validation_toast".ProvideValue()}", $"{PreferencesUtil.DriverName}", $"{PreferencesUtil.DriverCardNumber}", $"{App.UserInfo.DriverName}", $"{App.UserInfo.GetFirstCard()}"));
                    }
                    else if (PreferencesUtil.IsHMISessionEnabled && App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)), Priority.HIGH);
                    }
                }
                else
                {
                    if (PreferencesUtil.IsHMISessionEnabled && App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)), Priority.HIGH);
                    }
                }
            }

            //GET RHMI STATUS RESPONSE
            else if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
            {
                HandleRHMIstatusResponse(replyData, command);
            }

            //OPEN HMI RESPONSE
            else if (replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
            {
                var milliSec = DateTimeHelper.CurrentUnixTimeMillis();
                if (HMIPerformance.GetInstance().IsTimeStampUsable(milliSec))
                {
                    FormCommand(command, true, HMIPerformance.GetInstance().GetTimeStamp());
                }
                else if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), Priority.HIGH);
                }
            }

            //TIMESTAMP 
            else if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
            {
                // A timestamp reply means the raw DTCO timestamp must still be converted, hence
                // false.
                FormCommand(command, false, replyData);
            }
            else
            {
                ConsoleManager.WriteLine(App.RMode + " - " + replyData);
                App.RMode = ReplyMode.NULL;
            }
        }

        /// <summary>
        /// During the sequence, the current row is marked with the error. Up to three errors in
        /// App.retryCount resend the command recorded in CommandResend. The fourth resets the
        /// counter and gives up: codes -1 and -2 reset the app state and stop the task, while other
        /// codes set IsReconnect and force-close the session.
        /// </summary>
        public void OnBaseError(ZensaVioClient client, ZensaVioError error)
        {
            if (App.RMode == ReplyMode.SEQMODE)
            {
                HandleDiagnosticError(error);
            }
            App.retryCount++;
            if (App.retryCount > 3)
            {
                App.retryCount = 0;
                if (error.Code == -1 || error.Code == -2)
                {
                    Utility.ToastLong("please_check_zensavio_connection".ProvideValue());
                    App.IsReconnect = false;
                    App.Reset();
                    MessagingCenter.Send(new StopZensaVioTaskMessage(), nameof(StopZensaVioTaskMessage));
                }
                else
                {
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                }
            }
            else
            {
                OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
            }
        }

        /// <summary>
        /// Checks the stored HMI session for the current card. If there is no record, or both its
        /// fields are blank, pairing is requested and rMode is kept in App.LastMode for after
        /// pairing. If both fields are set, a signed session command is sent. A record with only
        /// one field set sends nothing.
        /// </summary>
        public async void VerifyRHMISessionIDReq(bool isTimeStampPresent, string replyData, ReplyMode rMode)
        {
            try
            {
                if (metaData == null)
                {
                    metaData = SessionMetaData.GetInstance();
                }
                var hmiSession = await HMISessionDB.GetRecordAsync(metaData.CardNumber);
                if (hmiSession == null || (string.IsNullOrWhiteSpace(hmiSession.SessionId) && string.IsNullOrWhiteSpace(hmiSession.CardNumber)))
                {
                    HideLoading();
                    App.LastMode = rMode;
                    PreferencesUtil.IsHMISessionEnabled = false;
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)), Priority.HIGH);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(hmiSession.SessionId) && !string.IsNullOrWhiteSpace(hmiSession.CardNumber))
                {
                    // The session id is stored encrypted and is decrypted here; it signs the
                    // command but is never sent itself.
                    metaData.SessionId = EncryptionUtility.Decrypt(hmiSession.SessionId);
                    string commandToSend;
                    // A cached timestamp is appended as is, while a timestamp reply is first
                    // converted by DTCOHelper.GetDTCOTimeStamp.
                    if (isTimeStampPresent)
                    {
                        commandToSend = "3101F014" + metaData.CardNumber + replyData;
                    }
                    else
                    {
                        commandToSend = "3101F014" + metaData.CardNumber + DTCOHelper.GetDTCOTimeStamp(replyData);
                    }

                    // The checksum covers the command plus the session id, and a seven-character
                    // result gets a leading zero so it is eight characters. For example, "1A2B3C4"
                    // becomes "01A2B3C4".
                    var checksum = Utility.GetChecksum(commandToSend + metaData.SessionId);
                    if (checksum.Length == 7)
                    {
                        checksum = "0" + checksum;
                    }
                    var commandFinal = commandToSend + checksum;
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(commandFinal)), Priority.HIGH);
                    }
                }
            }
            catch (System.Exception)
            {
                // On any failure, the loading overlay is hidden and the remembered mode is
                // cleared.
                HideLoading();
                App.LastMode = ReplyMode.NULL;
            }
        }

        /// <summary>
        /// Reads the two-character status at index 8. "00" opens a session. "10" sends the pending
        /// command, or requests a timestamp first. "01" shows the confirm message. "20", "2F" and
        /// "21" stop; "20" also disables HMI, deletes the stored session and reports rejection.
        /// "22" reports wrong conditions. Any other status does nothing.
        /// </summary>
        public void HandleRHMIstatusResponse(string replyData, string gModeCommand)
        {
            var session_id = replyData.Substring(8, 2);
            if (session_id.Equals("00"))
            {
                IsPeriodicCardCheck = true;
                PreferencesUtil.IsHMISessionEnabled = true;
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.OPENRHMI_SESSION_REQUEST)), Priority.HIGH);
                }
            }
            else if (session_id.Equals("10"))
            {
                IsPeriodicCardCheck = true;
                PreferencesUtil.IsHMISessionEnabled = true;
                // With no pending command, a timestamp is still requested; its reply then reaches
                // FormCommand, which sends nothing for an empty command.
                if (!string.IsNullOrWhiteSpace(gModeCommand))
                {
                    var milliSec = DateTimeHelper.CurrentUnixTimeMillis();
                    if (HMIPerformance.GetInstance().IsTimeStampUsable(milliSec))
                    {
                        FormCommand(gModeCommand, true, HMIPerformance.GetInstance().GetTimeStamp());
                    }
                    else
                    {
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), Priority.HIGH);
                        }
                    }
                }
                else
                {
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), Priority.HIGH);
                    }
                }
            }
            else if (session_id.Equals("01"))
            {
                App.RMode = ReplyMode.NULL;
                Utility.ShowMessage("confirm_hmi_message".ProvideValue());
            }
            else if (session_id.Equals("20") || session_id.Equals("2F") || session_id.Equals("21"))
            {
                App.RMode = ReplyMode.NULL;
                if (session_id.Equals("20"))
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
                    Utility.ShowMessage("session_rejected".ProvideValue());
                }
            }

            else if (session_id.Equals("22"))
            {
                App.RMode = ReplyMode.NULL;
                Utility.ShowMessage("conditions_not_Correct".ProvideValue());
            }
        }

        /// <summary>
        /// Wraps the pending command in the same way as VerifyRHMISessionIDReq: the command, then
        /// the timestamp, then an eight-character checksum over both plus the session id. An empty
        /// gModeCommand sends nothing.
        /// </summary>
        public void FormCommand(string gModeCommand, bool isTimeStampPresent, string replyData)
        {
            if (metaData == null)
            {
                metaData = SessionMetaData.GetInstance();
            }
            ConsoleManager.WriteLine("SessionId - " + metaData.SessionId + " card: " + metaData.CardNumber);
            if (!string.IsNullOrWhiteSpace(gModeCommand))
            {
                ConsoleManager.WriteLine("isTimeStampPresent - " + isTimeStampPresent + " replyData - " + replyData);
                String commandToSend;
                if (isTimeStampPresent)
                {
                    commandToSend = gModeCommand + replyData;
                }
                else
                {
                    ConsoleManager.WriteLine("gModeCommand - " + gModeCommand);
                    commandToSend = gModeCommand + DTCOHelper.GetDTCOTimeStamp(replyData);
                }
                string checksum = Utility.GetChecksum(commandToSend + metaData.SessionId);
                if (checksum.Length == 7)
                {
                    checksum = "0" + checksum;
                }

                String commandFinal = commandToSend + checksum;

                ConsoleManager.WriteLine("commandFinal" + commandFinal);
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(commandFinal)), Priority.HIGH);
                }
            }
        }
        /// <summary>
        /// Online, a user record is loaded once if missing. A missing user or a card that fails
        /// validation sends the app back to root with veiwModelNumber 2 instead of pairing. s1 and
        /// s2 are the two 8-character pieces taken from the pairing reply.
        /// </summary>
        public void NavigateToPairDriverCard(string s1 = null, string s2 = null)
        {
            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
            {
                if (App.UserInfo == null)
                {
                    App.GetUserInfo();
                }

                if (App.UserInfo == null)
                {
                    App.veiwModelNumber = 2;
                    PerformHideLoadingAndPopToRoot();
                    return;
                }
                else
                {

                    if (!App.UserInfo.ValidateUserCard())
                    {
                        App.veiwModelNumber = 2;
                        PerformHideLoadingAndPopToRoot();
                        return;
                    }
                }

            }

            // Navigation runs on the UI thread. When the top page is the pairing or connect
            // screen, the new page is inserted beneath it and the top is popped, so Back does not
            // return to the old screen.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (App.Current.MainPage.Navigation.NavigationStack.Count <= 0)
                {
                    await App.Current.MainPage.Navigation.PushAsync(new PairDriverCardView(App.LastMode, App.MTapped, s1, s2), true).ConfigureAwait(false);
                }
                else if (App.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(PairingSmarlinkView) ||
                        App.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(ConnectZensavioView))
                {
                    App.Current.MainPage.Navigation.InsertPageBefore(new PairDriverCardView(App.LastMode, App.MTapped, s1, s2), App.Current.MainPage.Navigation.NavigationStack.Last());
                    await App.Current.MainPage.Navigation.PopAsync(true).ConfigureAwait(false);
                }
                else
                {
                    await App.Current.MainPage.Navigation.PushAsync(new PairDriverCardView(App.LastMode, App.MTapped, s1, s2), true).ConfigureAwait(false);
                }
            });
        }
        #endregion

        #region Remote Control Error Response
        /// <summary>
        /// If the reply contains "7F3178" and is longer than six characters, it is cut from the
        /// first occurrence of that marker. A remainder of 18 characters or fewer becomes the bare
        /// marker; a longer one keeps only what follows its first 18 characters. For example, a
        /// 30-character remainder returns its last 12. Other replies are returned unchanged.
        /// </summary>
        public string CheckRemoteControlErrorResponse(string replyData)
        {
            if (replyData.Contains("7F3178") && replyData.Length > 6)
            {
                int index = replyData.IndexOf("7F3178");
                replyData = replyData.Substring(index);
                if (replyData.Length <= 18)
                {
                    replyData = "7F3178";
                }
                else
                {
                    replyData = replyData.Substring(18);
                }
                ConsoleManager.WriteLine("Receive: " + replyData);
            }
            return replyData;
        }
        #endregion

        #region Handle diagnostic child update
        /// <summary>
        /// Maps a step number to the row type it refreshes. Listed values map to themselves, and
        /// anything else gives -1, meaning no row. HandleDiagnosticUpdate passes seq_no - 1, while
        /// HandleDiagnosticError passes seq_no.
        /// </summary>
        private int GetDiagnosticChildType(int _seq_no)
        {
            int diagnostic_child_type = -1;
            switch (_seq_no)
            {
                case 1:
                    diagnostic_child_type = 1;
                    break;

                case 2:
                    diagnostic_child_type = 2;
                    break;

                case 3:
                    diagnostic_child_type = 3;
                    break;

                case 6:
                    diagnostic_child_type = 6;
                    break;

                case 9:
                    diagnostic_child_type = 9;
                    break;

                case 10:
                    diagnostic_child_type = 10;
                    break;

                case 11:
                    diagnostic_child_type = 11;
                    break;

                case 12:
                    diagnostic_child_type = 12;
                    break;

                case 13:
                    diagnostic_child_type = 13;
                    break;
            }
            return diagnostic_child_type;
        }

        /// <summary>
        /// Refreshes the row filled by the reply just handled. For example, at step 4, seq_no - 1
        /// is 3, so the VRN row is updated. Every matching row is reset to no error and takes its
        /// value from PreferencesUtil, so preferences must be written before this is called.
        /// </summary>
        private void HandleDiagnosticUpdate()
        {
            if (DiagnosticList == null)
            {
                RefereshDiagnosticCollection();
            }
            if (DiagnosticList == null)
            {
                return;
            }

            int child_type = GetDiagnosticChildType(seq_no - 1);
            if (child_type != -1)
            {
                var items = DiagnosticList.SelectMany(d => d.DiagnosticChildList).Where(c => c.DiagnosisChildType == child_type).ToList();

                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        var item = items[i];

                        if (item != null)
                        {
                            switch (item.DiagnosisChildType)
                            {
                                case 1:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = (PreferencesUtil.IsRemoteControlEnabled || PreferencesUtil.IsHMISessionEnabled);
                                    item.IsNagative = (!PreferencesUtil.IsRemoteControlEnabled && !PreferencesUtil.IsHMISessionEnabled);
                                    break;
                                // Type 2 covers several ZensaVio rows, so each one is told apart
                                // by its localized label. Raw values are written first and
                                // replaced with the formatted date text when ILocalize resolves.
                                // ChildValue can therefore end up holding a bool, a string or a
                                // DateTime depending on the row.
                                case 2:
                                    if (item.ChildLabel == "date_last_upgrade".ProvideValue())
                                    {
                                        item.ChildValue = (PreferencesUtil.ZensaVioFirmwareUpgradeDate == DateTime.MinValue ? "NA" : PreferencesUtil.ZensaVioFirmwareUpgradeDate.ToString());
                                    }
                                    if (item.ChildLabel == "firmware_date".ProvideValue())
                                    {
                                        item.ChildValue = (PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate == DateTime.MinValue ? "NA" : PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate.ToString());
                                    }
                                    if (item.ChildLabel == "serial_number".ProvideValue())
                                    {
                                        item.ChildValue = PreferencesUtil.ZensaVioSerialNumber.Trim();
                                    }
                                    if (item.ChildLabel == "Zensavio_connected_time".ProvideValue())
                                    {
                                        item.ChildValue = PreferencesUtil.LastConnectionTime;
                                    }
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.IsNagative = false;

                                    var localize = DependencyService.Resolve<ILocalize>();
                                    if (localize != null)
                                    {

                                        if (item.ChildLabel == "date_last_upgrade".ProvideValue())
                                        {
                                            item.ChildValue = (PreferencesUtil.ZensaVioFirmwareUpgradeDate == DateTime.MinValue ? "NA" : localize.Is24HourFormat() ? PreferencesUtil.ZensaVioFirmwareUpgradeDate.ToString("dd.MM.yyyy HH:mm") : PreferencesUtil.ZensaVioFirmwareUpgradeDate.ToString("dd.MM.yyyy hh:mm tt"));
                                        }
                                        if (item.ChildLabel == "firmware_date".ProvideValue())
                                        {
                                            item.ChildValue = (PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate == DateTime.MinValue ? "NA" : localize.Is24HourFormat() ? PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate.ToString("dd.MM.yyyy HH:mm") : PreferencesUtil.ZensaVioFirmwareUpgradeCheckDate.ToString("dd.MM.yyyy hh:mm tt"));
                                        }
                                        if (item.ChildLabel == "Zensavio_connected_time".ProvideValue())
                                        {
                                            item.ChildValue = (PreferencesUtil.LastConnectionTime == DateTime.MinValue ? "NA" : localize.Is24HourFormat() ? PreferencesUtil.LastConnectionTime.ToString("dd.MM.yyyy HH:mm") : PreferencesUtil.LastConnectionTime.ToString("dd.MM.yyyy hh:mm tt"));
                                        }
                                    }
                                    break;
                                case 3:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = PreferencesUtil.VRN;
                                    item.IsNagative = false;
                                    break;
                                case 6:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = PreferencesUtil.VIN;
                                    item.IsNagative = false;
                                    break;
                                case 9:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin).Trim();
                                    item.IsNagative = false;
                                    break;
                                case 10:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = PreferencesUtil.DriverName.Trim();
                                    item.IsNagative = false;
                                    break;
                                case 11:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = PreferencesUtil.DriverCardNumber.Trim();
                                    item.IsNagative = false;
                                    break;
                                case 12:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = PreferencesUtil.CoDriverName.Trim();
                                    item.IsNagative = false;
                                    break;
                                case 13:
                                    item.error = new TGError(TGError.NO_ERROR);
                                    item.ChildValue = PreferencesUtil.CoDriverCardNumber.Trim();
                                    item.IsNagative = false;
                                    break;
                            }
                        }
                    }
                }
            }

            // From step 6 on, the DTCO version is known, so the version-based rows and the upload
            // dates can be recomputed too.
            if (seq_no >= 6)
            {
                HandleDiagnosticUpdateOutOfSequence();
            }

            // Ends each refresh by checking whether the diagnostic screen must be shown.
            NegativeResponseHandler();
        }

        private void HandleDiagnosticNagative()
        {
            if (DiagnosticList == null)
            {
                RefereshDiagnosticCollection();
            }
            if (DiagnosticList == null)
            {
                return;
            }
            int child_type = GetDiagnosticChildType(seq_no);
            if (child_type != -1)
            {
                var items = DiagnosticList.SelectMany(d => d.DiagnosticChildList).Where(c => c.DiagnosisChildType == child_type).ToList();

                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        var item = items[i];
                        if (item != null)
                        {
                            item.IsNagative = true;
                            item.ChildValue = "";
                        }
                    }
                }
            }

            if (seq_no >= 6)
            {
                HandleDiagnosticUpdateOutOfSequence();
            }
            NegativeResponseHandler();
        }

        /// <summary>
        /// Marks the row of the request that failed. seq_no still names the step whose reply sent
        /// it. For example, an error while seq_no is 3 hits the VRN request, and
        /// GetDiagnosticChildType(3) selects the VRN row. A null error changes nothing.
        /// </summary>
        private void HandleDiagnosticError(ZensaVioError error)
        {
            if (DiagnosticList == null)
            {
                RefereshDiagnosticCollection();
            }
            if (DiagnosticList == null)
            {
                return;
            }
            if (error == null)
            {
                return;
            }
            int child_type = GetDiagnosticChildType(seq_no);
            if (child_type != -1)
            {
                var items = DiagnosticList.SelectMany(d => d.DiagnosticChildList).Where(c => c.DiagnosisChildType == child_type).ToList();
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        var item = items[i];
                        if (item != null)
                        {
                            item.error = new TGError(error.Message, error.Code);
                            item.ChildValue = "";
                        }
                    }
                }
            }

            if (seq_no >= 6)
            {
                HandleDiagnosticUpdateOutOfSequence();
            }
            NegativeResponseHandler();
        }

        /// <summary>
        /// Recomputes rows that do not follow one step: the DTCO and ZensaVio version subheaders,
        /// rows 15 to 17 from the DTCO version, and, online, the upload dates. The upload rows are
        /// found by comparing localized labels, so they match only while ProvideValue returns the
        /// same text as when they were created.
        /// </summary>
        private void HandleDiagnosticUpdateOutOfSequence()
        {
            if (DiagnosticList == null)
            {
                RefereshDiagnosticCollection();
            }
            if (DiagnosticList == null)
            {
                return;
            }
            foreach (var diagnosticModel in DiagnosticList)
            {
                switch (diagnosticModel.DiagnosisType)
                {
                    case DiagnosisType.DTCO:
                        diagnosticModel.SubHeaderLabel = "infotext_version".ProvideValue();
                        diagnosticModel.SubHeaderValue = PreferencesUtil.DTCOVersionFull;
                        break;
                    case DiagnosisType.SMART_LINK:
                        diagnosticModel.SubHeaderLabel = "infotext_version".ProvideValue();
                        diagnosticModel.SubHeaderValue = PreferencesUtil.ZensaVioVersionNumber;
                        break;
                }
            }

            // Row types 15 to 17 are the counter, HMI and calendar rows. Each takes the first
            // matching row across all blocks.
            for (int i = 15; i <= 17; i++)
            {
                var child_item = DiagnosticList.SelectMany(d => d.DiagnosticChildList).FirstOrDefault(c => c.DiagnosisChildType == i);
                if (child_item != null)
                {
                    switch (child_item.DiagnosisChildType)
                    {
                        case 15:
                            child_item.error = new TGError(TGError.NO_ERROR);
                            child_item.ChildValue = !(PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_0);
                            child_item.IsNagative = PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_2_0;
                            break;

                        case 16:
                            child_item.error = new TGError(TGError.NO_ERROR);
                            child_item.ChildValue = (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0 && PreferencesUtil.IsHMISessionEnabled);
                            child_item.IsNagative = (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0 || !PreferencesUtil.IsHMISessionEnabled);
                            break;

                        case 17:
                            child_item.error = new TGError(TGError.NO_ERROR);
                            child_item.ChildValue = !(PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3);
                            child_item.IsNagative = PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_1_3;
                            break;
                    }
                }
            }

            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
            {
                var diagnosticModel = DiagnosticList.Where(d => d.DiagnosisType == DiagnosisType.TIS_WEB).FirstOrDefault();
                if (diagnosticModel == null)
                {
                    return;
                }
                if (diagnosticModel.DiagnosticChildList == null)
                {
                    return;
                }
                foreach (var item in diagnosticModel.DiagnosticChildList)
                {
                    if (item.ChildLabel == "vdocounterdatasenttotisweb".ProvideValue())
                    {
                        item.ChildValue = (PreferencesUtil.QUARIREXCounterUploadDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? PreferencesUtil.QUARIREXCounterUploadDate.ToString("dd.MM.yyyy HH:mm") : (DependencyService.Resolve<ILocalize>().Is24HourFormat() ? PreferencesUtil.QUARIREXCounterUploadDate.ToString("dd.MM.yyyy HH:mm") : PreferencesUtil.QUARIREXCounterUploadDate.ToString("dd.MM.yyyy hh:mm tt"))));
                        item.IsNagative = false;
                    }
                    else if (item.ChildLabel == "tpmsDataSentToTisWeb".ProvideValue())
                    {
                        item.ChildValue = (PreferencesUtil.TPMSUploadDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? PreferencesUtil.TPMSUploadDate.ToString("dd.MM.yyyy HH:mm") : (DependencyService.Resolve<ILocalize>().Is24HourFormat() ? PreferencesUtil.TPMSUploadDate.ToString("dd.MM.yyyy HH:mm") : PreferencesUtil.TPMSUploadDate.ToString("dd.MM.yyyy hh:mm tt"))));
                        item.IsNagative = false;
                    }
                    else if (item.ChildLabel == "gpsdatasenttotisweb".ProvideValue())
                    {
                        item.ChildValue = (PreferencesUtil.GPSUploadDate == DateTime.MinValue ? "NA" : ((DependencyService.Resolve<ILocalize>() == null) ? PreferencesUtil.GPSUploadDate.ToString("dd.MM.yyyy HH:mm") : (DependencyService.Resolve<ILocalize>().Is24HourFormat() ? PreferencesUtil.GPSUploadDate.ToString("dd.MM.yyyy HH:mm") : PreferencesUtil.GPSUploadDate.ToString("dd.MM.yyyy hh:mm tt"))));
                        item.IsNagative = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the diagnostic screen only when some row is negative, the VRN is flagged as
        /// changed, and the sequence has reached its end. That end is step 14 or later for versions
        /// up to 2.2, and step 16 or later for 3.0 and above. The screen is pushed only when it is
        /// not already on top.
        /// </summary>
        private void NegativeResponseHandler()
        {
            if (DiagnosticList == null)
            {
                RefereshDiagnosticCollection();
            }
            if (DiagnosticList == null)
            {
                return;
            }

            var items = DiagnosticList.SelectMany(d => d.DiagnosticChildList).Select(c => c).ToList();
            if (items.Any(c => c.IsNagative) && PreferencesUtil.IsVRNChanged)
            {
                if (((PreferencesUtil.DTCOVersion <= DTCOConstants.DTCO_2_2 && seq_no >= 14) || (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0 && seq_no >= 16)))
                {
                    // Below 3.0, the HMI row (type 16) is always negative, so the first negative
                    // HMI row is dropped from this local copy before checking. The removal does
                    // not touch DiagnosticList itself. For example, with version 2.1 and remote
                    // control off, the remote-control row still triggers the screen.
                    if (PreferencesUtil.DTCOVersion <= DTCOConstants.DTCO_2_2)
                    {
                        int remove_index = items.FindIndex(c => c.DiagnosisChildType == 16 && c.IsNagative);
                        if (remove_index >= 0 && remove_index < items.Count)
                        {
                            items.RemoveAt(remove_index);
                        }
                        if (items.Any(c => c.IsNagative))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (App.Current.MainPage.Navigation.NavigationStack.Count > 0)
                                {
                                    if (App.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(DiagnosticView))
                                    {
                                        await App.Current.MainPage.Navigation.PushAsync(new DiagnosticView(), true);
                                    }
                                }
                            });
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (App.Current.MainPage.Navigation.NavigationStack.Count > 0)
                            {
                                if (App.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(DiagnosticView))
                                {
                                    await App.Current.MainPage.Navigation.PushAsync(new DiagnosticView(), true);
                                }
                            }
                        });
                    }
                }
            }

        }
        #endregion

        #region On Warning response received
        public void OnBaseReceiveWarning(string replyData)
        {
        }

        private void ShowWarningScreen(string replyData)
        {
            try
            {
                if (faultDataList == null || faultDataList.Count <= 0)
                {
                    faultDataList = ArraysReader.GetFaultDataList();
                }
                if (faultDataList == null || faultDataList.Count <= 0) { return; }

                if (warningList == null)
                {
                    warningList = new ObservableCollection<WarningsModel>();
                }
                else
                {
                    warningList.Clear();
                }
                int data = 8;
                List<int> dataIntList = new List<int>();
                while (data < replyData.Length)
                {
                    dataIntList.Add(Convert.ToInt32(replyData.Substring(data, 2), 16));
                    data += 2;
                }
                dataIntList = dataIntList.Distinct().ToList();
                foreach (int item in dataIntList)
                {
                    if (item - 1 < faultDataList.Count)
                    {
                        string key = string.Empty;
                        if (item == 0)
                        {
                            key = faultDataList[0];
                        }
                        else
                        {
                            key = faultDataList[item - 1];
                        }
                        key = key.Replace("@string/", string.Empty);
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            var value = key.ProvideValue();
                            if (!string.IsNullOrWhiteSpace(value) && !warningList.Any(w => w.Warning.ToLower() == value.ToLower()))
                            {
                                warningList.Add(new WarningsModel(value, "ic_warning", true));
                            }
                        }
                    }
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (warningList.Count > 0)
                        {
                            var navStackCount = App.Current.MainPage.Navigation.NavigationStack.Count;
                            HideLoading();
                            StopFetching();
                            if (navStackCount > 0)
                            {
                                var lastPage = App.Current.MainPage.Navigation.NavigationStack.Last();
                                if (lastPage.GetType() == typeof(WarningsPage))
                                {
                                    App.Current.MainPage.Navigation.InsertPageBefore(new WarningsPage(warningList), lastPage);
                                    await App.Current.MainPage.Navigation.PopAsync(true);
                                }
                                else
                                {
                                    await App.Current.MainPage.Navigation.PushAsync(new WarningsPage(warningList), true);
                                }
                            }
                            else
                            {
                                await App.Current.MainPage.Navigation.PushAsync(new WarningsPage(warningList), true);
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                });


            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Abstract: Start and stop live data transmission

        /// <summary>
        /// Subclasses start and stop their live data transfer here. The sequence calls
        /// StartFetching when it ends without starting a periodic call.
        /// </summary>
        public abstract void StartFetching();
        public abstract void StopFetching();

        #endregion

        /// <summary>
        /// The HideLoadingAndPopToRoot message carries an empty response; the subscriber does the
        /// hiding and navigation.
        /// </summary>
        private void PerformHideLoadingAndPopToRoot()
        {
            MessagingCenter.Send(new ZensaVioConnectResponse(), "HideLoadingAndPopToRoot");
        }

        #region Firmware Upgrade
        /// <summary>
        /// Sends block 0 and sets the counter to 1. Each later reply sends the next block through
        /// OnBaseReceive, but only while the reply mode is SEQMODE. For example, with three blocks,
        /// the replies send blocks 1 and 2, and the third reply, at counter 3, sends the closing
        /// request.
        /// </summary>
        public void UpgradeZensaVioFirmware(List<string> firmwareUpgradeCommands)
        {
            if (App.SlClient != null && firmwareUpgradeCommands != null && firmwareUpgradeCommands.Count > 0)
            {
                this.firmWareCommandList = firmwareUpgradeCommands;
                if (!string.IsNullOrWhiteSpace(firmWareCommandList.FirstOrDefault()))
                {
                    OnSendCommand(3, Utility.HexStringToSByteArray(firmWareCommandList[0]), 0, Priority.HIGH);
                    sl_command_counter = 1;
                }
                ShowLoading("firmwareupgradeprogressmessage".ProvideValue());
            }
        }
        #endregion

        #region Process Navigation to menu items from right drawer

        /// <summary>
        /// With a client, it checks the DTCO version first and shows a combined message when the
        /// version is too low. Otherwise it switches to the target mode and requests the card
        /// identity: slot-1 full identification for 3.0 and above, the driver card number below
        /// that. Without a client, it starts the connect sequence through Reconnect using model_id.
        /// </summary>
        public void ProcessNavigation(int model_id, float dtco_ver_required, ReplyMode mode)
        {
            if (App.SlClient != null)
            {
                if (PreferencesUtil.DTCOVersion < dtco_ver_required)
                {
                    Utility.ShowMessage("dtcofeaturenotavailable1".ProvideValue() + " " + PreferencesUtil.DTCOVersionFull + ". " + GetDTCOFeatureUnavailableMessage(dtco_ver_required));
                }
                else
                {
                    App.RMode = mode;

                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)), Priority.HIGH);
                    }
                    else
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), Priority.HIGH);
                    }
                }
            }
            else
            {
                App.RMode = ReplyMode.SEQMODE;
                Reconnect(model_id);
            }
        }

        #endregion

        #region DTCO Feature Unavailable message
        /// <summary>
        /// Compares the required version with the constants by exact float equality. Values other
        /// than 1.3, 2.0 and 2.2 give an empty string, so the message above ends after the
        /// installed version.
        /// </summary>
        public static string GetDTCOFeatureUnavailableMessage(float dtco_ver_required)
        {
            string str = string.Empty;

            if (dtco_ver_required == DTCOConstants.DTCO_1_3)
            {
                str = "dtcofeaturenotavailable1_3".ProvideValue();
            }
            else if (dtco_ver_required == DTCOConstants.DTCO_2_0)
            {
                str = "dtcofeaturenotavailable2".ProvideValue();
            }
            else if (dtco_ver_required == DTCOConstants.DTCO_2_2)
            {
                str = "dtcofeaturenotavailable2_2".ProvideValue();
            }
            return str;
        }
        #endregion

        #region Search VRN 
        /// <summary>
        /// Runs only with a client, internet access, online mode, a user token and a stored VRN.
        /// The lookup runs on a background thread. The result is used only when the response holds
        /// a TGError with code 0 and a VRNParameter model. If the VRN is missing or expired, the
        /// user is asked, and agreeing passes the server's result code to AddVRN.
        /// </summary>
        private async void SearchVRN()
        {
            if (App.SlClient == null)
            {
                return;
            }

            if (!await ConnectionHelper.IsConnected())
            {
                return;
            }

            if (PreferencesUtil.AppConnectionType != ConnectionType.ONLINE)
            {
                return;
            }

            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(App.UserInfo.token) || string.IsNullOrWhiteSpace(PreferencesUtil.VRN))
            {
                return;
            }

            var request = new VRNParameter()
            {
                Type = (int)NotificationAction.Search,
                VRN = PreferencesUtil.VRN,
                VIN = PreferencesUtil.VIN,
                Key = App.UserInfo.token,
                Result = 0,
                ErrorMsg = String.Empty
            };
            var response = await Task.Run(() => APIManager.AddSearchVRNAPI(request));
            if (response == null) { return; }
            if (!response.ContainsKey(Constants.ERROR)) { return; }
            var error = response[Constants.ERROR] as TGError;
            if (error == null) { return; }
            if (error.code != 0) { return; }
            VRNParameter model = null;
            if (response.ContainsKey(Constants.MODEL))
            {
                model = response[Constants.MODEL] as VRNParameter;
            }
            if (model == null) { return; }
            if (model.Result == (int)APICode.VRN_NOT_PRESENT || model.Result == (int)APICode.EXPIRED_VRN)
            {
                var result = await Utility.UserAction("vc_vrn_not_found".ProvideValue(), "add_vrn".ProvideValue(), "ok".ProvideValue(), "zensavio_not_found_cancel".ProvideValue());
                if (result)
                {
                    AddVRN(model.Result);
                }
            }
        }

        /// <summary>
        /// Sends an Add request carrying the result code from the search. A success without a model
        /// counts as added. With a model, an expired-contract result reports an update, a new-VRN
        /// result reports an add, and anything else reports failure. Loading is hidden after the
        /// call and again in finally, so it is also cleared on exceptions.
        /// </summary>
        private async void AddVRN(int result_code)
        {
            try
            {
                if (App.UserInfo == null)
                {
                    App.GetUserInfo();
                }

                if (App.UserInfo == null)
                {
                    return;
                }

                Utility.ShowLoading("please_wait".ProvideValue());
                var request = new VRNParameter()
                {
                    Type = (int)NotificationAction.Add,
                    VRN = PreferencesUtil.VRN,
                    VIN = PreferencesUtil.VIN,
                    Key = App.UserInfo.token,
                    Result = result_code,
                    ErrorMsg = String.Empty
                };

                var response = await Task.Run(() => APIManager.AddSearchVRNAPI(request));
                Utility.HideLoading();

                if (response == null) { return; }

                if (!response.ContainsKey(Constants.ERROR)) { return; }

                if ((response[Constants.ERROR] as TGError).code == 0)
                {
                    if (!response.ContainsKey(Constants.MODEL))
                    {
                        Utility.ToastLong("vrn_added_successfuly".ProvideValue());
                        return;
                    }
                    VRNParameter model = null;
                    if (response.ContainsKey(Constants.MODEL))
                    {
                        model = response[Constants.MODEL] as VRNParameter;
                    }
                    if (model.Result == (int)APICode.EXPIRED_VRN_CONTRACT)
                    {
                        Utility.ToastLong("vrn_updated_successfuly".ProvideValue());
                    }
                    else if (model.Result == (int)APICode.NEW_VRN)
                    {
                        Utility.ToastLong("vrn_added_successfuly".ProvideValue());
                    }
                    else
                    {
                        Utility.ToastLong("vrn_adding_failed".ProvideValue());
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Utility.HideLoading();
            }
        }
        #endregion

        #region Card Belongs To User

        /// <summary>
        /// Offline, it always returns true. Online, it loads the user once if missing and returns
        /// false when none exists. A card that does not match is reported as a message box or a
        /// toast depending on ShowMsgBox, with a shorter text when no driver name is stored. Any
        /// exception returns false.
        /// </summary>
        public bool CheckCardBelongsToUser(bool ShowMsgBox = true)
        {
            try
            {
                if (PreferencesUtil.AppConnectionType != ConnectionType.ONLINE)
                {
                    return true;
                }

                if (App.UserInfo == null)
                {
                    App.GetUserInfo();
                }

                if (App.UserInfo == null)
                {
                    return false;
                }

                if (!App.UserInfo.ValidateUserCard())
                {
                    if (string.IsNullOrWhiteSpace(PreferencesUtil.DriverName))
                    {
                        if (ShowMsgBox)
                        {
                            Utility.ShowMessage("cards_match_status".ProvideValue());
                        }
                        else
                        {
                            Utility.ToastLong("cards_match_status".ProvideValue());
                        }

                    }
                    else
                    {
                        if (ShowMsgBox)
                        {
                            Utility.ShowMessage(string.Format($"{"card_validation_msg".ProvideValue()}", $"{PreferencesUtil.DriverName}", $"{PreferencesUtil.DriverCardNumber}", $"{ App.UserInfo.DriverName}", $"{App.UserInfo.GetFirstCard()}"));
                        }
                        else
                        {
                            Utility.ToastLong(string.Format($"{"card_validation_msg_toast".ProvideValue()}", $"{PreferencesUtil.DriverName}", $"{PreferencesUtil.DriverCardNumber}", $"{ App.UserInfo.DriverName}", $"{App.UserInfo.GetFirstCard()}"));
                        }

                    }
                }
                // Validation is run a second time to produce the return value.
                return App.UserInfo.ValidateUserCard();
            }
            catch (Exception)
            {

            }
            return false;
        }
        #endregion

        #region Handle PropertyChanged


        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one under the
        /// default comparer. Otherwise onChanged runs before PropertyChanged, so handlers already
        /// see its side effects.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
        #region Zensavio Connection
        /// <summary>
        /// While App.IsBglistner is set, the command is only stored in App.lastCommand with a wait
        /// overlay, and this method does not send it. Otherwise it is sent at once in GENERALMODE
        /// and any stored command is cleared.
        /// </summary>
        public void CheckLastCommand(string command)
        {
            if (App.IsBglistner)
            {
                ShowLoading("please_wait".ProvideValue());
                App.lastCommand = command;

            }
            else
            {
                App.RMode = ReplyMode.GENERALMODE;
                App.lastCommand = String.Empty;

                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(command)), Priority.HIGH);
                }
            }
        }
        #endregion
        #endregion
    }

}
