/*
 * Downloads a driver card's data through the connected ZensaVio client, uploads it to a web
 * service, and keeps a status list and progress figures bound to the UI. Tapping download adds
 * this object as the client's listener. SessionOpened then sends the first K-line request, and
 * Receive follows a chain of replies in which each recognised answer sends the next request until
 * card number, driver name and VRN are known. A block transfer fills dataList, which is joined
 * into PreferencesUtil.CalendarData, and a date-time reply hands off to GotDateTime. The upload
 * runs AuthenicateUser, TransferOpenRequestAsync and TransferFileRequestAsync in that order,
 * sharing client_ref and an import handle, and each failure goes through SetCardDownloadingFailed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.API;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using TachoGraphApp.OfflineDatabase;
using static SQLite.SQLite3;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.DTCOZensaVioLib.Kwp;
using TachoGraphApp.Views;
using TachoGraphApp.Views.DriverCardDownload;
using TachoGraphApp.Services;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using System.Runtime.CompilerServices;
using ZensavioConstants = TachoGraphApp.Utilities.ZensavioUtilities.Constants;

namespace TachoGraphApp.ViewModels.DriverCardDownload
{
    /// <summary>
    /// Implements ZensaVioListener, so the client calls the connection, session, Receive, Busy and
    /// Error methods below once this instance has been added with AddZensaVioListener.
    /// </summary>
    public class DriverCardDownloadViewModel : BaseViewModel, ZensaVioListener
    {
        #region Instance Variables
        /// <summary>
        /// Holds the RESULT entry of the authentication reply. TransferOpen, TransferFile and
        /// TransferClose all receive it, so AuthenicateUser must set it before those calls run.
        /// </summary>
        private string client_ref = string.Empty;

        /// <summary>
        /// Collects card presence, driver state, card number, name and VRN as the reply chain in
        /// Receive advances. It is created on the first DCD reply and reused by later sessions.
        /// </summary>
        public CalendarDataDetails DriverCardDetails { get; set; }

        private static IBackgroundTimer timer;
        /// <summary>
        /// Keeps the raw hex replies of the block transfer, one entry per reply. Only
        /// StartDownloading creates it, so Receive's transfer branch depends on StartDownloading
        /// having run first.
        /// </summary>
        private List<string> dataList;
        string fileDownloadUploadLabel = TranslateExtension.ProvideValue("dcd_file_downloading");
        
        /// <summary>
        /// Holds the four rows shown on screen. Initialize creates them once and afterwards only
        /// rewrites each row's Value, so bindings to the collection stay attached.
        /// </summary>
        private ObservableCollection<DriverCardDownloadModel> _driverCardData;
        public ObservableCollection<DriverCardDownloadModel> DriverCardData
        {
            get => _driverCardData;
            set
            {
                if (_driverCardData != value)
                {
                    _driverCardData = value;
                    OnPropertyChanged(nameof(DriverCardData));
                }
            }
        }

        public string FileDownloadUploadLabel
        {
            get => fileDownloadUploadLabel;
            set
            {
                if (value != fileDownloadUploadLabel)
                {
                    fileDownloadUploadLabel = value;
                    OnPropertyChanged(nameof(FileDownloadUploadLabel));
                }
            }
        }

        string operationTypeLabel = TranslateExtension.ProvideValue("dcd_downloading");
        public string OperationTypeLabel
        {
            get => operationTypeLabel;
            set
            {
                if (value != operationTypeLabel)
                {
                    operationTypeLabel = value;
                    OnPropertyChanged(nameof(OperationTypeLabel));
                }
            }
        }

        private bool isDownloading = false;
        /// <summary>
        /// Unlike the other properties, the setter raises change notification on every assignment,
        /// even when the value is unchanged. Several places in this class write the backing field
        /// directly instead, which changes state without touching the UI or the button style.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                return isDownloading;
            }
            set
            {
                isDownloading = value;
                OnPropertyChanged(nameof(IsDownloading));
                // Swaps the shared DownloadButtonStyle resource between the disabled and enabled
                // save-button styles on the UI thread. Going to false also zeroes the shared
                // progress value, so a finished or failed run leaves an empty bar.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (isDownloading)
                    {
                        Application.Current.Resources["DownloadButtonStyle"] = Application.Current.Resources["AddActivitySaveDisableButton"];
                    }
                    else
                    {
                        Application.Current.Resources["DownloadButtonStyle"] = Application.Current.Resources["AddActivitySaveEnableButton"];
                        GlobalResource.Current.ProgressValue = 0.0;
                    }
                });
            }
        }

        private bool isDownloadingAllowed = false;
        /// <summary>
        /// Initialize sets this to true unless the user's card download status is NO_DUE, and to
        /// false when no user info is available.
        /// </summary>
        public bool IsDownloadingAllowed
        {
            get
            {
                return isDownloadingAllowed;
            }
            set
            {
                if (value != isDownloadingAllowed)
                {
                    isDownloadingAllowed = value;
                    OnPropertyChanged(nameof(IsDownloadingAllowed));
                }
            }
        }

        /// <summary>
        /// Set by the first reply that has RESPONSE_DRIVER_CARD_TYPE at characters 2 to 5, or by
        /// SessionOpened when it starts the block transfer. Until then Receive treats every reply
        /// as part of the handshake and retry logic.
        /// </summary>
        private bool firstCommandReceive = false;
        /// <summary>
        /// Marks a user-started download that is waiting for its session. It keeps a second tap
        /// from adding the listener again and selects the first branch in SessionOpened.
        /// </summary>
        private bool downloadTapped = false;
        /// <summary>
        /// Receive checks this before acknowledging each full data block, so a cancel during the
        /// transfer takes effect at the next 255-byte reply.
        /// </summary>
        public bool cancelTapped = false;

        /// <summary>
        /// A new Command is built on each read of the property. Without a client, or while a tap is
        /// already pending, it does nothing; otherwise the session callbacks carry on the work.
        /// </summary>
        public ICommand DCDownloadCommand => new Command(() =>
        {
            if (App.SlClient != null && !downloadTapped)
            {
                ShowLoading();
                downloadTapped = true;
                App.SlClient.AddZensaVioListener(this);
            }
        },
        () => !isDownloading);

        /// <summary>
        /// When nothing is downloading, or an upload is running, the flags and both reply modes are
        /// reset and the app returns to the root page at once. During a download it only shows the
        /// loading indicator and leaves cancelTapped set for Receive to act on.
        /// </summary>
        public ICommand DCCancelDownloadCommand => new Command(() =>
        {
            cancelTapped = true;
            if (isDownloading == false || App.IsDCUploading)
            {
                HideLoading();
                cancelTapped = false;
                downloadTapped = false;
                App.LastMode = ReplyMode.NULL;
                App.RMode = ReplyMode.NULL;
                Application.Current.MainPage.Navigation.PopToRootAsync(true);
            }
            else
            {
                ShowLoading();
            }
        });
        #endregion

        #region constructor
        public DriverCardDownloadViewModel()
        {
            // Rebuilds the rows on the UI thread whenever the app raises its generic event with
            // the string "UserInfo" as sender, so the dates follow reloaded user data.
            App.GenericEventHandler += (s, e) =>
            {
                if (s is string && (s as string).Equals("UserInfo"))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Initialize();
                    });
                }
            };
        }

        /// <summary>
        /// Public entry that refreshes the rows from current user info. The error and failure paths
        /// call it to redisplay the dates and the stored status.
        /// </summary>
        public void GetDCDData()
        {
            Initialize();
        }
        #endregion

        private void Initialize()
        {
            // Both flags start at false, so a user that cannot be loaded leaves the download
            // disabled. Setting IsDownloading to false also clears the progress bar through its
            // setter.
            IsDownloading = IsDownloadingAllowed = false;
            // Loads user info if it has not been fetched yet. If it is still null afterwards,
            // every date row shows "NA".
            if (App.UserInfo == null)
                App.GetUserInfo();
            if (App.UserInfo != null)
            {
                if (App.UserInfo.GetCardDownloadStatus() == DOWNLOD_STATUS.NO_DUE)
                {
                    IsDownloadingAllowed = false;
                }
                else
                {
                    IsDownloadingAllowed = true;
                }
            }
            // On the first call the collection is built with one row per
            // DriverCardDownloadModelEnum value used here. The status row hides its BoxView while
            // the three date rows show it. The last and planned dates include hours and minutes,
            // but the mandatory date shows only the day.
            if (DriverCardData == null)
            {
                DriverCardData = new ObservableCollection<DriverCardDownloadModel>
                {
                   new DriverCardDownloadModel{
                      DataKey = TranslateExtension.ProvideValue("dcd_last_download_date"),
                       Value =  App.UserInfo == null ? "NA" : App.UserInfo.DCLastDownloadDate.ToString("dd.MM.yy HH:mm"),
                       CurrentModelType = DriverCardDownloadModelEnum.LAST_DOWNLOAD_DATE,
                       BoxViewVisibility = true
                   },
                   new DriverCardDownloadModel{
                       DataKey = TranslateExtension.ProvideValue("dcd_next_planned_download_date"),
                       Value = App.UserInfo == null ? "NA" : App.UserInfo.DCPlannedDownloadDate.ToString("dd.MM.yy HH:mm"),
                       CurrentModelType = DriverCardDownloadModelEnum.NEXT_PLANNED_DOWNLOAD_DATE,
                       BoxViewVisibility = true
                   },
                   new DriverCardDownloadModel{
                       DataKey = TranslateExtension.ProvideValue("dcd_next_download_date"),
                       Value =App.UserInfo == null ? "NA" : App.UserInfo.DCMandatoryDownloadDate.ToString("dd.MM.yy"),
                       CurrentModelType = DriverCardDownloadModelEnum.NEXT_DOWNLOAD_DATE,
                        BoxViewVisibility = true
                   },
                   new DriverCardDownloadModel{
                       DataKey = TranslateExtension.ProvideValue("dcd_last_download_status"),
                       Value = PreferencesUtil.DCDStatus.ToString(),
                       CurrentModelType = DriverCardDownloadModelEnum.DOWNLOAD_STATUS,
                        BoxViewVisibility = false

                   }
                };
            }
            else
            {
                // Later calls match rows by CurrentModelType rather than by position and refresh
                // the same values with the same formats as the first build.
                foreach (DriverCardDownloadModel driverCardDownloadModel in DriverCardData)
                {
                    switch (driverCardDownloadModel.CurrentModelType)
                    {
                        case DriverCardDownloadModelEnum.LAST_DOWNLOAD_DATE:
                            driverCardDownloadModel.Value = App.UserInfo == null ? "NA" : App.UserInfo.DCLastDownloadDate.ToString("dd.MM.yy HH:mm");
                            break;
                        case DriverCardDownloadModelEnum.NEXT_PLANNED_DOWNLOAD_DATE:
                            driverCardDownloadModel.Value = App.UserInfo == null ? "NA" : App.UserInfo.DCPlannedDownloadDate.ToString("dd.MM.yy HH:mm");
                            break;
                        case DriverCardDownloadModelEnum.NEXT_DOWNLOAD_DATE:
                            driverCardDownloadModel.Value = App.UserInfo == null ? "NA" : App.UserInfo.DCMandatoryDownloadDate.ToString("dd.MM.yy");
                            break;
                        case DriverCardDownloadModelEnum.DOWNLOAD_STATUS:
                            driverCardDownloadModel.Value = PreferencesUtil.DCDStatus.ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #region Zensavio methods

        /// <summary>
        /// On a failed connection the download state and progress are cleared, App.veiwModelNumber
        /// is set to 1, and the client icon shows as disconnected.
        /// </summary>
        public void ConnectionFailed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionFailed");
           IsDownloading = false;
            App.veiwModelNumber = 1;
            GlobalResource.Current.ProgressValue = 0.0;
            UpdateZensavioIcon(false);
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionEstablished");
            UpdateZensavioIcon(true);
        }
        
        /// <summary>
        /// Takes one of three paths. A pending tap outside a background listener sends the first
        /// K-line request, third byte 0x30, in DCD mode. Otherwise, when no upload is running and
        /// isDownloading was left set, the block transfer starts. With an upload running, only the
        /// labels switch to upload text and the busy state is shown.
        /// </summary>
        public async void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine("SessionOpened");
            HideLoading();
            // Both reply modes start at NULL. Only the branches below set DCD, so a session that
            // takes none of them leaves Receive's switch with no case to run.
            App.RMode = App.LastMode = ReplyMode.NULL;
            UpdateZensavioIcon(true);
            // Reset for each session, so the next reply must pass the handshake check again unless
            // the transfer branch below sets the flag.
            firstCommandReceive = false;
            if (downloadTapped)
            {
                if (!App.IsBglistner)
                {
                    // Sets the backing field without notification, so the button style does not
                    // change yet.
                    isDownloading = true;
                    App.RMode = ReplyMode.DCD;
                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x30 }));
                }
            }
            else if (!App.IsDCUploading)
            {
                if (isDownloading)
                {
                    HideLoading();
                    // Setting this here sends transfer replies straight to the DCD switch in
                    // Receive, skipping the handshake and retry logic.
                    firstCommandReceive = true;
                    FileDownloadUploadLabel = TranslateExtension.ProvideValue("dcd_file_downloading");
                    OperationTypeLabel = TranslateExtension.ProvideValue("dcd_downloading");
                    App.RMode = ReplyMode.DCD;
                    StartDownloading();
                }
            }
            else
            {
               // An upload already in progress keeps its screen in the busy state with upload
               // labels; no request is sent to the client.
               FileDownloadUploadLabel = TranslateExtension.ProvideValue("calendar_data_upload_progress_message");
                OperationTypeLabel = TranslateExtension.ProvideValue("dcd_uploading");
                IsDownloading = true;
            }
        }

        /// <summary>
        /// Entry point for every message from the client. It trims the hex text, runs the handshake
        /// and retry logic until firstCommandReceive is set, then dispatches by App.RMode. In DCD
        /// mode, K-line replies drive the card-identification chain and interface 1 replies carry
        /// the card data blocks. Any exception is logged and clears the loading indicator and
        /// App.IsSLListnerBusy.
        /// </summary>
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                string ReplyData = msg.ToHexString();
                // Keeps the hex text from character 10 up to, but not including, the last two
                // characters. For a 20-character string, Substring(10, 8) returns characters 10 to
                // 17. A string shorter than 12 characters gives a negative length and throws, and
                // the outer catch handles that.
                ReplyData = ReplyData.Substring(10, ReplyData.Length - 2 - 10);
                ConsoleManager.WriteLine("RMode : " + App.RMode.ToString() + " ReplyData : " + ReplyData + " firstCommandReceive " + firstCommandReceive.ToString());
                int interfaceValue = msg.Interface;
                // Before the handshake completes, replies are ignored unless a download tap is
                // pending.
                if (!firstCommandReceive)
                {
                    if (!downloadTapped)
                        return;
                    // The handshake completes only when characters 2 to 5 equal
                    // RESPONSE_DRIVER_CARD_TYPE; containing the code elsewhere is not enough. The
                    // length check keeps Substring(2, 4) in range.
                    if (ReplyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD_TYPE) && ReplyData.Length >= 6)
                    {
                        if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_CARD_TYPE))
                        {
                            App.retryCount = 0;
                            firstCommandReceive = true;
                            if (downloadTapped)
                                downloadTapped = false;

                        }
                    }
                    
                }
                // Each reply that is not accepted counts as a retry. Counts 1 to 3 resend the
                // first request after one second. The fourth clears the retry count and the tap,
                // sets App.IsReconnect and force-closes the session.
                if (!firstCommandReceive)
                {
                    App.retryCount++;
                    if (App.retryCount <= 3)
                    {
                        await Task.Delay(1000).ContinueWith(t =>
                        {
                            ConsoleManager.WriteLine("Send Session open command");
                            isDownloading = true;
                            App.RMode = ReplyMode.DCD;
                            App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x30 }));
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        downloadTapped = false;
                        App.retryCount = 0;
                        App.IsReconnect = true;
                        App.SlClient.ForceCloseSession();
                    }
                    return;
                }
                else if (ReplyData.Equals("7E"))
                {
                    // A reply of exactly "7E" force-closes the session with isDownloading left set
                    // and downloadTapped cleared. That state matches the SessionOpened branch that
                    // calls StartDownloading.
                    downloadTapped = false;
                    isDownloading = true;
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                    return;
                }

                // Only MANUALPINGMODE and DCD are handled; any other mode, including NULL, drops
                // the reply.
                switch (App.RMode)
                {
                    case ReplyMode.MANUALPINGMODE:
                        OnBaseReceive(interfaceValue, ReplyData, VIEW_MODEL.DRIVER_ACTIVITY_VIEW_MODEL);
                        break;
                    case ReplyMode.DCD:
                        if (DriverCardDetails == null)
                            DriverCardDetails = new CalendarDataDetails();
                        // The K-line branch first compares the whole reply with the two card-type
                        // constants, and otherwise uses characters 2 to 5 as the response code.
                        // Each recognised reply stores its data and, where the chain continues,
                        // sends the next request.
                        if (interfaceValue == ZensaVioConstatnts.KLINE)
                        {
                            if (App.SlClient != null)
                            {
                                // With a card present, the next request has third byte 0x03. With
                                // no card, GotDriverDetails runs at once and shows the no-card
                                // message.
                                if (ReplyData.Equals(DTCOConstants.CARD_TYPE_DRIVER_CARD))
                                {
                                    DriverCardDetails.IsDriverCardFound = true;
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x03 }));
                                }
                                else if (ReplyData.Equals(DTCOConstants.CARD_TYPE_DRIVER_CARD_NO))
                                    {
                                        DriverCardDetails.IsDriverCardFound = false;
                                        GotDriverDetails(DriverCardDetails);
                                    }
                                else if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_WORKING_STATE))
                                {

                                    // The app-wide status and the details' state both come from
                                    // the same parsed reply. The next request has third byte 0x16.
                                    App.DriverStatus = DTCOHelper.ReturnDriverStatus(ReplyData);
                                    DriverCardDetails.DriverStatus = DTCOHelper.ReturnDriverState(DTCOHelper.ReturnDriverStatus(ReplyData));
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x16 }));

                                }
                                else if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_CARD))
                                {
                                    // The parsed card number goes into both the preferences and
                                    // the details. An empty result repeats the 0x16 request, so
                                    // the chain loops until a number is read. A non-empty one
                                    // moves on with the 0x31 request.
                                    PreferencesUtil.DriverCardNumber = DriverCardDetails.CardNumber = DTCOHelper.ReturnCardNumber(ReplyData);
                                    ConsoleManager.WriteLine("Driver Card Number  : " + PreferencesUtil.DriverCardNumber);
                                    if (!string.IsNullOrEmpty(PreferencesUtil.DriverCardNumber))
                                    {
                                        if (App.SlClient != null)
                                            App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x31 }));
                                    }
                                    else
                                    {
                                        if (App.SlClient != null)
                                            App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x16 }));
                                    }
                                }
                                else if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_NAME, StringComparison.OrdinalIgnoreCase))
                                {
                                    // The name is parsed with false as the second argument. The
                                    // next request has third byte 0x7E.
                                    DriverCardDetails.DriverName = DTCOHelper.ReturnDriverNameWithEncoding(ReplyData, false);

                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x7E }));

                                }
                                else if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_REGISTRATION_NUMBER))
                                {
                                    // The VRN reply ends identification. Loading and the
                                    // downloading flag are cleared, and GotDriverDetails decides
                                    // whether to offer the download.
                                    HideLoading();
                                    //Extract VRN details  
                                    DriverCardDetails.Vrn = Utility.ReturnVRNWithEncoding(ReplyData);
                                    IsDownloading = false;
                                    GotDriverDetails(DriverCardDetails);
                                }
                                else if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_2_NAME) || ReplyData.EqualsIgnoreCase("7f2222"))
                                {
                                    // A RESPONSE_DRIVER_2_NAME reply and the text "7f2222", in any
                                    // case, both fail the download with the download_failed
                                    // message.
                                    HideLoading();
                                    ErrorInDownloading(TranslateExtension.ProvideValue("download_failed"));
                                }
                                else if (ReplyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_TIMEDATE))
                                {
                                    // Clears the mode before handing off, so later replies are no
                                    // longer processed as DCD. GotDateTime runs only while a
                                    // download is still marked active.
                                    string responseDate =  DTCOHelper.GetDTCODateTimeString(ReplyData);
                                    App.RMode = ReplyMode.NULL;
                                    if (IsDownloading)
                                        GotDateTime(responseDate);
                                }
                            }
                        }
                        // Data-transfer replies on interface 1 are handled only while
                        // IsDownloading is true.
                        if (interfaceValue == 1 && IsDownloading)
                        {
                            // These nine reply texts abort the transfer through ErrorInDownloading
                            // and return before anything is added to dataList.
                            if (ReplyData.EqualsIgnoreCase("7F3610") ||
                                ReplyData.EqualsIgnoreCase("7F3611") ||
                                ReplyData.EqualsIgnoreCase("7F3612") ||
                                ReplyData.EqualsIgnoreCase("7F3613") ||
                                ReplyData.EqualsIgnoreCase("7F3622") ||
                                ReplyData.EqualsIgnoreCase("7F3631") ||
                                ReplyData.EqualsIgnoreCase("7F3650") ||
                                ReplyData.EqualsIgnoreCase("7F36FA") ||
                                ReplyData.EqualsIgnoreCase("7F8331"))
                            {
                                try
                                {
                                    ErrorInDownloading(TranslateExtension.ProvideValue("download_failed"));
                                    return;
                                }
                                catch (Exception)
                                {
                                    return;
                                }
                            }
                            // "7F3678" and "7F8378" are neither stored nor treated as the final
                            // block. Every other reply that reaches this point is kept in arrival
                            // order.
                            if (string.Compare(ReplyData, "7F3678", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                                string.Compare(ReplyData, "7F8378", StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                dataList.Add(ReplyData);
                            }
                            // Two hex characters make one byte, so 510 characters count as a full
                            // 255-byte block.
                            int lenghtOfDataReceived = ReplyData.Length / 2;
                            if (lenghtOfDataReceived == 255)
                            {
                                // Full blocks advance the bar in shrinking steps: 0.003 below 0.9,
                                // 0.001 below 0.95 and 0.0002 above that. Once the value passes
                                // 0.99, full blocks add nothing. Starting from 0, 300 full blocks
                                // bring it to about 0.9.
                                if (GlobalResource.Current.ProgressValue <= 0.99)
                                {
                                    if (GlobalResource.Current.ProgressValue < 0.9)
                                    {
                                        GlobalResource.Current.ProgressValue += 0.003;
                                    }
                                    else if (GlobalResource.Current.ProgressValue < 0.95)
                                    {
                                        GlobalResource.Current.ProgressValue += 0.001;
                                    }
                                    else
                                    {
                                        GlobalResource.Current.ProgressValue += 0.0002;
                                    }
                                }
                            }
                            else if (string.Compare(ReplyData, "7F3678", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                                                                    string.Compare(ReplyData, "7F8378", StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                // A shorter block is treated as the last one, and the remaining
                                // gap to 1.0 is split evenly over the stored replies. With
                                // progress at 0.6 and four entries, each step adds 0.1, ending at
                                // 1.0.
                                double progress = (1.0 / dataList.Count) * (1.0 - GlobalResource.Current.ProgressValue);
                                for (uint i = 0; i < dataList.Count; i++)
                                {
                                    GlobalResource.Current.ProgressValue += progress;
                                    // Each entry loses its first eight hex characters. Entries of
                                    // eight characters or fewer become empty, so they add nothing
                                    // to the joined data.
                                    if (dataList[Convert.ToInt32(i)].Length > 8)
                                        dataList[Convert.ToInt32(i)] = dataList[Convert.ToInt32(i)].Substring(8, dataList[Convert.ToInt32(i)].Length - 8);
                                    else
                                        dataList[Convert.ToInt32(i)] = "";
                                }
                                string Data = "";
                                foreach (string value in dataList)
                                {
                                    Data += value;
                                }
                                
                                // Records which card the stored data came from, then saves the
                                // joined hex string. The upload later reads it back from
                                // PreferencesUtil.CalendarData.
                                PreferencesUtil.CalendarLastDriverCardNumber = PreferencesUtil.DriverCardNumber;
                                PreferencesUtil.CalendarData = Data;
                                
                                // After the data is saved, sends the request with third byte 0x0B
                                // if a client is present.
                                if (App.SlClient != null)
                                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -7, 0x0B }));
                            }
                            // A positive transfer reply whose msg.Length is 255 is acknowledged
                            // with the block counter read at offset 2 plus one, so counter 5 gives
                            // an acknowledgement for 6. A pending cancel stops here instead: state
                            // is reset and the app returns to the root page.
                            if (Download.IsPositiveResponseTransferData(msg))
                            {
                                int blockSeqCounter = msg.GetDataInt16(2);
                                if (msg.Length == 255)
                                {
                                    if (App.SlClient != null)
                                        if (!cancelTapped)
                                        {
                                            App.SlClient.Send(Download.AcknowledgeSubMessage(App.SlClient, blockSeqCounter + 1));
                                        }
                                        else
                                        {
                                            HideLoading();
                                            GlobalResource.Current.ProgressValue = 0.0;
                                               IsDownloading = false;
                                            
                                            cancelTapped = false;
                                            downloadTapped = false;
                                            App.LastMode = ReplyMode.NULL;
                                            App.RMode = ReplyMode.NULL;
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await Application.Current.MainPage.Navigation.PopToRootAsync(true).ConfigureAwait(false);
                                        });
                                        
                                    }
                                }
                            }
                            else
                            {
                                // Any reply that is not a positive transfer response ends the
                                // download display and zeroes the bar.
                                HideLoading();
                                GlobalResource.Current.ProgressValue = 0.0;
                                IsDownloading = false;
                            }
                            break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
                HideLoading();
                App.IsSLListnerBusy = false;
            }
        }

        /// <summary>
        /// A busy report from the client only logs and keeps the icon in the connected state.
        /// </summary>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine("Busy");
            UpdateZensavioIcon(true);
        }

        /// <summary>
        /// A closed session clears the downloading flag, loading indicator and progress, and shows
        /// the icon as disconnected.
        /// </summary>
        public void SessionClosed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("SessionClosed");
            IsDownloading = false;
            HideLoading();
            GlobalResource.Current.ProgressValue = 0.0;
            UpdateZensavioIcon(false);
        }


        /// <summary>
        /// Synchronized locks on this instance, so Error cannot run at the same time as
        /// ErrorInDownloading or another Error call on the same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Error(ZensaVioClient client, ZensaVioError slError)
        {
            HideLoading();
            ConsoleManager.WriteLine("Error - " + slError?.Code);
            downloadTapped = false;
            App.IsDCUploading = false;
            isDownloading = false;
            App.IsSLListnerBusy = false;
            // Beyond resetting the flags, a non-null error in DCD mode zeroes progress, refreshes
            // the rows and shows the error code and text on the UI thread.
            if (slError != null)
            {
                if (App.RMode == ReplyMode.DCD)
                {
                    GlobalResource.Current.ProgressValue = 0.0;
                    GetDCDData();
                    Device.BeginInvokeOnMainThread(() => Utility.ShowMessage(TranslateExtension.ProvideValue("errorDownload") + Environment.NewLine + Environment.NewLine + "Error Code: '" + slError.Code + "' - " + slError.ToString(), null));
                }
            }
        }

        /// <summary>
        /// A lost connection is handled like a failed one: state and progress are cleared,
        /// App.veiwModelNumber is set to 1, and the icon shows disconnected.
        /// </summary>
        public void ConnectionLost(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionLost");
            IsDownloading = false;
            GlobalResource.Current.ProgressValue = 0.0;
            App.veiwModelNumber = 1;
            UpdateZensavioIcon(false);
        }
        #endregion

        /// <summary>
        /// Empty override. The download here is started by DCDownloadCommand and advanced by the
        /// listener callbacks.
        /// </summary>
        public override void StartFetching()
        {
            
        }
        public override void StopFetching()
        {
        }

        /// <summary>
        /// Shared failure path for the transfer. It clears the upload, download and busy flags,
        /// refreshes the rows, and shows the message on the UI thread only when the message is not
        /// blank.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ErrorInDownloading(string errorMessage)
        {
            App.IsDCUploading = false;
            isDownloading = false;
            App.IsSLListnerBusy = false;
            HideLoading();
            GetDCDData();
            GlobalResource.Current.ProgressValue = 0.0;
            Device.BeginInvokeOnMainThread(() =>
                   {
                       if (!string.IsNullOrWhiteSpace(errorMessage))
                           Utility.ShowMessage(errorMessage, null);

                   });
        }

        /// <summary>
        /// With a card found, CheckCardBelongsToUser(true) must return true before the user is
        /// asked to download. Without a card, the no-card message appears unless a background
        /// listener is active.
        /// </summary>
        private void GotDriverDetails(CalendarDataDetails driverCardDetails)
        {
            if (driverCardDetails.IsDriverCardFound)
            {
                var result = CheckCardBelongsToUser(true);
                if (!result)
                {
                    return;
                }
                DownloadCalendarData();
            }
            else
            {
                if (!App.IsBglistner)
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("dni_text"), null);
                }
            }
        }

        /// <summary>
        /// Clears the reply mode while the confirmation dialog is open, so replies that arrive
        /// meanwhile are dropped. Confirming sets the busy and downloading flags and adds the
        /// listener; cancelling leaves IsDownloading false.
        /// </summary>
        private async void DownloadCalendarData()
        {
            App.RMode = ReplyMode.NULL;
            var userResponse = await Utility.UserAction(TranslateExtension.ProvideValue("drivercard_data_download_upload_title"), TranslateExtension.ProvideValue("drivercard_data_download_upload_message"), TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")).ConfigureAwait(true);
            IsDownloading = userResponse;
            if (userResponse)
            {
                App.IsSLListnerBusy = true;
                cancelTapped = false;
                IsDownloading = true;
                App.SlClient.AddZensaVioListener(this);
                if (App.IsBglistner)
                {
                    ShowLoading();   
                }
            }
        }

        /// <summary>
        /// Starts the block transfer with a fresh dataList, so replies from an earlier run never
        /// mix into the new data. Without a client nothing happens.
        /// </summary>
        private void StartDownloading()
        {
            if (App.SlClient != null)
            {
                dataList = new List<string>();
                App.SlClient.Send(Download.RequestCard(App.SlClient));
            }
        }

        /// <summary>
        /// Marks the download as complete, saves the DTCO time and sets App.IsDCUploading. Online,
        /// the upload runs on a background task. Offline, the run is marked failed, both messages
        /// are shown, and the data is stored for later.
        /// </summary>
        private async void GotDateTime(string dateTime)
        {
            GlobalResource.Current.ProgressValue = 1.0f;
            HideLoading();
            PreferencesUtil.CalendarDownloadDate = dateTime;
            App.IsSLListnerBusy = false;
            App.IsDCUploading = true;
            var isConnected = await ConnectionHelper.IsConnected().ConfigureAwait(false);
            if (isConnected)
            {
                GlobalResource.Current.ProgressValue = 0.0;
                await Task.Run(() => StartSendingDriverCardToTisWeb(dateTime)).ConfigureAwait(false);
            }
            else
            {
                SetCardDownloadingFailed();
                Utility.ShowMessage(TranslateExtension.ProvideValue("dc_upload_time_out"), null);
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));

                // The offline record holds the user token (an empty string if no user loads), the
                // hex data and the DTCO time. Its due and success dates start empty.
                var calendarData = new CalendarData();
                if (App.UserInfo == null)
                    App.GetUserInfo();
                var token = App.UserInfo == null ? "" : App.UserInfo.token;
                calendarData.Token = token;
                calendarData.Data = PreferencesUtil.CalendarData;
                calendarData.DTCODateTime = dateTime.ToString();
                calendarData.DueDate = "";
                calendarData.SuccessDate = "";
                await CalenedarDB.InsertRecordAsync(calendarData).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Converts the stored hex text to bytes while moving progress up to 0.5, then builds the
        /// file name and starts authentication. Any exception, including one from the name parts,
        /// marks the run failed.
        /// </summary>
        private async void StartSendingDriverCardToTisWeb(string dateTime)
        {
            try
            {
                GlobalResource.Current.ProgressValue = 0.0;
                FileDownloadUploadLabel = TranslateExtension.ProvideValue("calendar_data_upload_progress_message");
                OperationTypeLabel = TranslateExtension.ProvideValue("dcd_uploading");
                // Each hex pair becomes one byte: "1F" gives 1 shifted left four bits plus 15,
                // which is 31. Pairs above "7F" wrap when cast to sbyte, so "FF" gives -1. The
                // BlockCopy to byte[] below keeps the bit pattern and turns it back into 255.
                sbyte[] sbData = new sbyte[PreferencesUtil.CalendarData.Length / 2];
                // Hex conversion fills half the bar: 1000 hex characters give 500 bytes, each
                // adding 0.001.
                var progressVal = 1.0 / ((double)PreferencesUtil.CalendarData.Length / 2) * 0.5;
                for (int x = 0; x < PreferencesUtil.CalendarData.Length / 2; x++)
                {
                    GlobalResource.Current.ProgressValue += progressVal;
                    // The check keeps each two-char read inside the string, final pair included.
                    if (PreferencesUtil.CalendarData.Length >= (x * 2 + 2))
                    {
                        string resultString = PreferencesUtil.CalendarData.Substring(x * 2, 2);
                        if (!string.IsNullOrWhiteSpace(resultString))
                            sbData[x] = (sbyte)((Convert.ToInt32(resultString[0].ToString(), 16) << 4) + Convert.ToInt32(resultString[1].ToString(), 16));
                    }
                }

                // Progress is then set to exactly 0.5, which removes any rounding drift left by
                // the loop.
                GlobalResource.Current.ProgressValue = 0.5;
                var CalendarData = new byte[sbData.Length];
                Buffer.BlockCopy(sbData, 0, CalendarData, 0, sbData.Length);
                // Keeps only the digits of the card number for use in the file name.
                var newString = new string(PreferencesUtil.DriverCardNumber.Where(c => char.IsDigit(c)).ToArray());
                // The file name is built as C_<DTCO time>_<first initial>_<last name>_<first 14
                // digits of card number>.DDD. Substring throws when fewer than 14 digits or no
                // first name are present, and the catch below marks the upload as failed.
                var DCDFileName = "C_" + dateTime + "_" + PreferencesUtil.DriverFirstName.Substring(0, 1) + "_" + PreferencesUtil.DriverLastName + "_" + newString.Substring(0, 14) + ".DDD";
                await Task.Run(() => AuthenicateUser(DCDFileName, CalendarData)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(string.Format("{0}", ex));
                SetCardDownloadingFailed();
                Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
            }
        }

        /// <summary>
        /// This function Updates UI and Local variables when Driver Card testing fails
        /// </summary>
        private void SetCardDownloadingFailed()
        {
            // Hides loading, zeroes progress, clears the upload, download and tap flags, and saves
            // Failed as the status. It then refreshes the rows so the status row shows the
            // failure.
            HideLoading();
            GlobalResource.Current.ProgressValue = 0.0;
            App.IsDCUploading = false;
            IsDownloading = false;
            downloadTapped = false;
            PreferencesUtil.DCDStatus = DCDStatus.Failed;
            GetDCDData();
        }

        /// <summary>
        /// This function is used to Authenticate User.This should be called always before upload data to tisWeb.
        /// </summary>
        private async void AuthenicateUser(string DCDFileName, byte[] CalendarData)
        {
            // The run fails when no user info can be loaded, or when the file name is blank or the
            // data is empty.
            if (App.UserInfo == null)
                App.GetUserInfo();

            if (App.UserInfo == null)
            {
                SetCardDownloadingFailed();
                return;
            }

            if (string.IsNullOrWhiteSpace(DCDFileName) || CalendarData.Length == 0)
            {
                SetCardDownloadingFailed();
                return;
            }

            try
            {
                // SetReadInwith is called with TACHOIDVALUE before authentication.
                await Task.Run(() => TachoGraphWebServiceManager.Instance.SetReadInwith(ZensavioConstants.TACHOIDVALUE)).ConfigureAwait(false);
                ConsoleManager.WriteLine("Req - AuthenticateAppUser");
                // Authenticates with the saved login account, user name, password and driver card
                // number. A null reply fails the run.
                var authResult = await Task.Run(() => TachoGraphWebServiceManager.Instance.AuthenticateAppUser(PreferencesUtil.LoginAccount, PreferencesUtil.LoginUserName, PreferencesUtil.LoginPassword, PreferencesUtil.DriverCardNumber)).ConfigureAwait(false);
                if (authResult == null)
                {
                    SetCardDownloadingFailed();
                    Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
                    return;
                }
                // STATUS defaults to 0 when the reply lacks it, and that value falls into the
                // default message below.
                int Status = 0;
                if (authResult.ContainsKey("STATUS"))
                    Status = (int)authResult["STATUS"];

                if (authResult.ContainsKey("RESULT"))
                    client_ref = authResult["RESULT"].ToString();

                // Only status 1011 continues: progress gains 0.05 and the transfer opens. Every
                // other code fails the run and then shows a message chosen by code. Codes 1006,
                // 1007 and unknown codes share dc_account_not_found, and 1009 and 1015 share
                // dc_upload_persmission_no.
                if (Status == 1011)
                {
                    ConsoleManager.WriteLine("AUTHENTICATE_POSITIVE_RESPONSE - AuthenticateAppUser");
                    GlobalResource.Current.ProgressValue = GlobalResource.Current.ProgressValue + 0.05;
                    await Task.Run(() => TransferOpenRequestAsync(DCDFileName, CalendarData)).ConfigureAwait(false);
                }
                else
                {
                    ConsoleManager.WriteLine("AUTHENTICATE_NEGATIVE_RESPONSE - AuthenticateAppUser");
                    SetCardDownloadingFailed();
                    switch (Status)
                    {
                        case 1006:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_account_not_found"), null);
                            break;
                        case 1008:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_grace_over"), null);
                            break;
                        case 1007:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_account_not_found"), null);
                            break;
                        case 1009:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_upload_persmission_no"), null);
                            break;
                        case 1010:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fleet_app_permission"), null);
                            break;
                        case 1015:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_upload_persmission_no"), null);
                            break;
                        default:
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dc_account_not_found"), null);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(ex.StackTrace);
                SetCardDownloadingFailed();
                Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
            }
        }

        /// <summary>
        /// Opens the transfer with client_ref, the data length, the file name and the account. The
        /// RESULT entry becomes the import handle, or -1 if it is missing. Only
        /// POSITIVE_RESPONSE_SERVER goes on to send blocks, adding another 0.05 of progress.
        /// </summary>
        private async void TransferOpenRequestAsync(string DCDFileName, byte[] CalendarData)
        {
            if (string.IsNullOrWhiteSpace(DCDFileName) || CalendarData.Length == 0)
            {
                SetCardDownloadingFailed();
                return;
            }
            try
            {
                var TransferOpenResult = await Task.Run(() => TachoGraphWebServiceManager.Instance.TransferOpen(client_ref, CalendarData.Length, DCDFileName, PreferencesUtil.LoginAccount)).ConfigureAwait(false);
                if (TransferOpenResult == null)
                {
                    SetCardDownloadingFailed();
                    Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
                    return;
                }
                int Status = 0;
                int importHandle = -1;
                if (TransferOpenResult.ContainsKey("STATUS"))
                    Status = (int)TransferOpenResult["STATUS"];

                if (TransferOpenResult.ContainsKey("RESULT"))
                    importHandle = (int)TransferOpenResult["RESULT"];

                if (Status == ZensavioConstants.POSITIVE_RESPONSE_SERVER)
                {
                    ConsoleManager.WriteLine("POSITIVE_RESPONSE_SERVER- TransferOpenRequestAsync");
                    GlobalResource.Current.ProgressValue = GlobalResource.Current.ProgressValue + 0.05;
                    await Task.Run(() => TransferFileRequestAsync(importHandle, DCDFileName, CalendarData)).ConfigureAwait(false);
                }
                else
                {
                    ConsoleManager.WriteLine("NEGATIVE_RESPONSE_SERVER- TransferOpenRequestAsync");
                    SetCardDownloadingFailed();
                    Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(ex.StackTrace);
                SetCardDownloadingFailed();
                Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
            }
        }

        /// <summary>
        /// Sends the data in DATA_BYTE_SIZE blocks, then the remainder, then closes the transfer.
        /// Every failure path calls SetCardDownloadingFailed and shows a message.
        /// </summary>
        private async void TransferFileRequestAsync(int importHandle, string DCDFileName, byte[] CalendarData)
        {
            if (string.IsNullOrWhiteSpace(DCDFileName) || CalendarData.Length == 0)
            {
                SetCardDownloadingFailed();
                return;
            }
            //Sending transfer file request
            int Status = 1;
            bool blockFailed = false;
            int DataPerBlockSize = 0;
            int CalendarDataLength = CalendarData.Length;
            // The block count rounds up. If DATA_BYTE_SIZE were 1000, 2500 bytes would give 3
            // blocks.
            int CalendarDataBlock = CalendarDataLength / ZensavioConstants.DATA_BYTE_SIZE;
            if (CalendarDataLength % ZensavioConstants.DATA_BYTE_SIZE != 0)
                CalendarDataBlock += 1;
            try
            {
                // The full blocks share 35% of the bar between them. The loop sends every block
                // except the last, which in the example above means offsets 0 and 1000.
                var progressVal = 1.0 / ((double)CalendarDataBlock - 1) * 0.35;
                for (int bIndex = 0; bIndex < CalendarDataBlock - 1; bIndex++)
                {
                    GlobalResource.Current.ProgressValue = GlobalResource.Current.ProgressValue + progressVal;
                    int i = 0;
                    // Each block is a full DATA_BYTE_SIZE array, and that size is passed to
                    // TransferFile together with the block's start offset.
                    var bArray = new byte[ZensavioConstants.DATA_BYTE_SIZE];
                    DataPerBlockSize = bIndex * ZensavioConstants.DATA_BYTE_SIZE;
                    for (int sIndex = DataPerBlockSize; sIndex < DataPerBlockSize + ZensavioConstants.DATA_BYTE_SIZE && sIndex < CalendarDataLength; sIndex++)
                    {
                        bArray[i] = CalendarData[sIndex];
                        i++;
                    }
                    string base64string = Convert.ToBase64String(bArray, 0, bArray.Length);
                    var TransferFileResult = await Task.Run(() => TachoGraphWebServiceManager.Instance.TransferFile(client_ref, importHandle, base64string, ZensavioConstants.DATA_BYTE_SIZE, DataPerBlockSize)).ConfigureAwait(false);
                    // STATUS is 1 when the reply is null or lacks the key. For a block, only 0
                    // counts as success and moves on; any other value sets blockFailed and stops
                    // the loop.
                    Status = 1;
                    if (TransferFileResult != null && TransferFileResult.ContainsKey("STATUS"))
                        Status = (int)TransferFileResult["STATUS"];

                    if (Status == 0)
                        continue;

                    Status = 1;
                    blockFailed = true;
                    break;
                }
                // This assumes the loop ran to the end, so the offset points just past the last
                // full block. After an early break, the tail is not sent.
                DataPerBlockSize += ZensavioConstants.DATA_BYTE_SIZE;
                // In the example, the offset moves from 1000 to 2000, leaving 500 bytes. These are
                // sent as a last block sized to the remainder, adding 0.04 of progress. With 2000
                // bytes the count is 2, and the tail is a full 1000 sent from offset 1000.
                int RemainingDataCount = CalendarDataLength - DataPerBlockSize;
                if (RemainingDataCount > 0 && !blockFailed)
                {
                    var bArray = new byte[RemainingDataCount];
                    int i = 0;
                    GlobalResource.Current.ProgressValue = GlobalResource.Current.ProgressValue + 0.04;
                    for (int sIndex = DataPerBlockSize; sIndex < CalendarDataLength; sIndex++)
                    {
                        bArray[i] = CalendarData[sIndex];
                        i++;
                    }
                    string base64string = Convert.ToBase64String(bArray, 0, bArray.Length);
                    var TransferFileResult = await Task.Run(() => TachoGraphWebServiceManager.Instance.TransferFile(client_ref, importHandle, base64string, RemainingDataCount, DataPerBlockSize)).ConfigureAwait(false);
                    Status = 1;
                    if (TransferFileResult != null && TransferFileResult.ContainsKey("STATUS"))
                        Status = (int)TransferFileResult["STATUS"];
                }
                // Status now holds the last TransferFile result. POSITIVE_RESPONSE_SERVER leads to
                // TransferClose; any other value fails the run.
                if (Status == ZensavioConstants.POSITIVE_RESPONSE_SERVER)
                {
                    GlobalResource.Current.ProgressValue = 1;
                    // Closes with false as the third argument. STATUS defaults to 1 if the reply
                    // or the key is missing.
                    var TransferCloseResult = await Task.Run(() => TachoGraphWebServiceManager.Instance.TransferClose(client_ref, importHandle, false)).ConfigureAwait(false);
                    Status = 1;
                    string Result = string.Empty;
                    if (TransferCloseResult != null)
                    {
                        if (TransferCloseResult.ContainsKey("STATUS"))
                            Status = (int)TransferCloseResult["STATUS"];

                        if (TransferCloseResult.ContainsKey("RESULT"))
                            Result = TransferCloseResult["RESULT"].ToString();
                    }
                    // A positive close finishes the cycle. It clears the upload, tap and
                    // downloading flags, calls LoginViewModel.LoginExtendedAPI, stores Success and
                    // clears CalendarDownloadDate.
                    if (Status == ZensavioConstants.POSITIVE_RESPONSE_SERVER)
                    {
                        ConsoleManager.WriteLine("POSITIVE_RESPONSE_SERVER- TransferFileRequestAsync");
                        GlobalResource.Current.ProgressValue = 1;
                        App.IsDCUploading = false;
                        downloadTapped = false;
                        IsDownloading = false;
                        await Task.Run(() => LoginViewModel.LoginExtendedAPI()).ConfigureAwait(false);
                        PreferencesUtil.DCDStatus = DCDStatus.Success;
                            PreferencesUtil.CalendarDownloadDate = "";
                        Utility.ShowMessage(TranslateExtension.ProvideValue("dc_success"), null);
                    }
                    else
                    {
                        // After failing the run, close status 301 shows dmm_package_not_assigned,
                        // 403 shows no_response_from_assigned_dmm, and any other code shows
                        // dc_fail.
                        if (Status == 301)
                        {
                            SetCardDownloadingFailed();
                            Utility.ShowMessage(TranslateExtension.ProvideValue("dmm_package_not_assigned"), null);
                        }
                        else
                        {
                            if (Status == 403)
                            {
                                SetCardDownloadingFailed();
                                Utility.ShowMessage(TranslateExtension.ProvideValue("no_response_from_assigned_dmm"), null);
                            }
                            else
                            {
                                SetCardDownloadingFailed();
                                Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
                            }

                        }

                    }
                }
                else
                {
                    SetCardDownloadingFailed();
                    Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
                }
            }
            catch (Exception)
            {
                SetCardDownloadingFailed();
                Utility.ShowMessage(TranslateExtension.ProvideValue("dc_fail"), null);
            }
        }
    }
}
