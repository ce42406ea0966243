/*
 * Runs the daily vehicle check. It reads the registration and odometer from a connected tachograph
 * and may ask the driver to switch the recorded activity to working. It then downloads the
 * checklist for that registration, collects item results, comments and up to two photos, and
 * uploads them, keeping a copy in preferences until the server accepts it. Tachograph replies
 * arrive in Receive and the session callbacks, which update shared fields such as callingPurpose,
 * OldStatus, isForward and IsChecklistDownloaded and send the next request. A second part lists
 * past checks and shows one, with its photos.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Runtime.CompilerServices;

using Xamarin.Essentials;
using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;

using Newtonsoft.Json;

using SkiaSharp;

using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.Localisation;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Views.VehicleCheck;
using TachoGraphApp.PlatformPermissions;
using TachoGraphApp.PopupPages;
using TachoGraphApp.API;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.ViewModels.VehicleCheck
{
    /// <summary>
    /// View model for the daily vehicle check screens. It also acts as the ZensaVio listener, so
    /// tachograph replies arrive in Receive and drive the same state that the buttons use.
    /// </summary>
    public class VehicleCheckViewModel : BaseViewModel, ZensaVioListener
    {
        #region Private Variables
        /// <summary>
        /// Payload of the latest tachograph reply as a hex string. Receive strips the reply header
        /// and the final byte before any reply code is compared.
        /// </summary>
        private string replyData = string.Empty;
        /// <summary>
        /// The two photo slots of the check. UploadVehicleCheckListAPIAsync sends a slot only when
        /// its VCImage has a non-blank FileName.
        /// </summary>
        private VCImage image1;
        private VCImage image2;
        /// <summary>
        /// Set by the Image1/Image2 setters and the delete commands: true when the slot holds no
        /// file, false once a photo with a file name is in it.
        /// </summary>
        private bool isImage1Present;
        private bool isImage2Present;
        private bool isCommentExpandable;
        /// <summary>
        /// Checklist items with status 2 that the add-comment page edits. AddCommentCommand
        /// rebuilds this list each time the page opens.
        /// </summary>
        private ObservableCollection<VehicleCheckParameter> vehicleCheckCommentList;
        private bool addCommentSaveButton;
        private ImageSource image1Source;
        private ImageSource image2Source;
        /// <summary>
        /// The past check chosen from the history list. GetHistoricalVehicleCheckDataAsync stores
        /// the downloaded full record on this same object.
        /// </summary>
        private VehicleCheckHistoryData vehicleCheckHistoricalData;
        private ObservableCollection<VehicleCheckParameter> historicalvehicleCheckCommentList;
        private ObservableCollection<VehicleCheckHistoryData> historicalVehicleCheckList;
        private ObservableCollection<VehicleCheckModel> vehicleCheckHistoryList;
        private string vRNText;
        /// <summary>
        /// Rounded distance taken from the high-resolution distance reply, or typed in. See the
        /// Odometer setter for how it switches the save button.
        /// </summary>
        private long odometer;
        private bool isVRNOdometerEnabled;
        private Style odometerStyle;
        private bool isSaveEnabled;
        private ObservableCollection<VehicleCheckModel> vehicleCheckList;
        private Style addCommentButtonStyle;
        private bool isAddCommentEnabled;
        private Style sendChecklistButtonStyle;
        private bool isSendChecklistEnabled;
        private bool isSaveButtonVisible;
        private Style saveOdometerButtonStyle;
        private bool isSearchVisible;
        private bool isReadOnlySearchVisible;
        /// <summary>
        /// Becomes true after a successful upload, which lets the back command leave without the
        /// unsaved-data prompt.
        /// </summary>
        private bool sendCheckList;
        #endregion

        #region Public Port

        /// <summary>
        /// Activity value appended to the set-activity string built for DTCO 3.0 and later.
        /// ChangeCurrentStatusOnOpen sets it to ActivityType.Working, and the ON_CLOSE path sets it
        /// to 0 or 1.
        /// </summary>
        private byte SelectedActivityType;
        /// <summary>
        /// Activity type read from the first working-state reply on DTCO 3.0 and later. 0xFF means
        /// it has not been read yet, and once set it is never overwritten, so it keeps the activity
        /// the driver had on entry.
        /// </summary>
        public byte OldActivityType;
        /// <summary>
        /// Driver status from the first working-state reply, where -1 means not read yet. The close
        /// path compares later statuses against it to decide whether the entry status must be
        /// restored.
        /// </summary>
        public int OldStatus = -1;
        /// <summary>
        /// False until a reply carrying the vehicle registration number arrives. Until then Busy,
        /// Error and Receive keep resending the VRN request, and SessionOpened sets it back to
        /// false on every fresh session.
        /// </summary>
        private bool firstCommandReceive;
        /// <summary>
        /// Values for callingPurpose, which tells the working-state and conversion branches of
        /// Receive what the current status query is for: an entry check, a runtime change,
        /// privilege handling or a close.
        /// </summary>
        private readonly int RUNTIME_STATUS_CHANGE = 2;
        private readonly int PRIVILEGE_HANDLING = 1;
        private readonly int ENTRY_TIME_STATUS_CHECK = 3;
        private readonly int ON_CLOSE = 4;
        /// <summary>
        /// Reply code compared with characters 2 to 5 of the payload. When it matches, the
        /// checklist download starts without any activity change.
        /// </summary>
        private readonly string REPLY_DRIVER_CARD_NOT_PRESENT = "2222";
        private int callingPurpose;
        /// <summary>
        /// Driver status decoded from the latest working-state reply by Utility.ReturnDriverStatus.
        /// ChangeCurrentStatusOnOpen maps 1 to 4 to the Driving, Rest, Work and Available texts.
        /// </summary>
        private int currentStatus;
        private string current_State;
        /// <summary>
        /// Tracks the multi-step conversion on the "0101" reply. It starts at 0, becomes 4 after
        /// the first step from Rest, becomes 3 when the conversion ends, and is set to 2 when no
        /// entry-time change is running.
        /// </summary>
        private int convertedStatus;
        /// <summary>
        /// Set when the entry-time check finds status 2 or 4. Later replies use it to tell an
        /// entry-time change, which ends in the checklist download, apart from other cases.
        /// </summary>
        private bool isForward;
        /// <summary>
        /// Keeps ChangeCurrentStatusOnOpen from asking the driver more than once for the life of
        /// this view model.
        /// </summary>
        private bool isChangeActivityPopupShown;
        public bool IsPairCardPageShown;
        /// <summary>
        /// True once the activity was changed during this check. The back command then goes through
        /// ChangeCurrentStatusOnClosing to offer restoring the entry status.
        /// </summary>
        public bool IsDTCOStatusChanged;
        public bool IsFromDisappearing;
        /// <summary>
        /// Guards the VRN read in SessionOpened, so that repeated session-open callbacks start it
        /// only once.
        /// </summary>
        public bool IsSessionOpenRun;
        /// <summary>
        /// Deferred actions. When App.IsBglistner is true, the open and close paths only show
        /// loading and set one of these flags. The next SessionOpened then sends the pending
        /// request and clears the flag.
        /// </summary>
        private bool dtcoStatusOpen;
        private bool dtcoStatusClosing;
        /// <summary>
        /// Checklist downloaded for VRNText. The same object, filled with the answers, times and
        /// odometer, is serialised to preferences and uploaded.
        /// </summary>
        public VehicleCheckData VehicleData;
        /// <summary>
        /// Guards each automatic call of GetVehicleCheckListAPIAsync. Callers set it to true before
        /// calling, so the many reply paths in Receive start at most one download; SearchVRN sets
        /// it to false to force a new one.
        /// </summary>
        public bool IsChecklistDownloaded;
        /// <summary>
        /// Set to false by each download. The first UpdateButtonStatus call after that restarts
        /// VehicleData.TimeStamp and sets it back to true.
        /// </summary>
        public bool IsTimeChangeRequired;
        #endregion

        public VehicleCheckViewModel()
        {
            // Starts with the checklist not downloaded, no pair-card page and the comment and save
            // buttons disabled, which also applies their disabled styles through the setters.
            replyData = string.Empty;
            IsChecklistDownloaded = IsPairCardPageShown = IsAddCommentEnabled = IsSaveEnabled = false;
            // The registration and odometer are read from the tachograph only while a ZensaVio
            // client exists. Without one, the stored VRN is not loaded and the odometer style
            // shows as disabled.
            IsVRNOdometerEnabled = (App.SlClient != null);
            // 0xFF marks OldActivityType as unread; Receive fills it from the first working-state
            // reply.
            OldActivityType = 0xFF;
            // The chained assignment gives both properties one shared empty VCImage. Its blank
            // FileName makes both setters mark their slots as empty.
            Image1 = Image2 = new VCImage();
            if (IsVRNOdometerEnabled)
            {
                VRNText = PreferencesUtil.VRN;
            }
        }

        #region Public Properties

        public VCImage Image1
        {
            get => image1;
            set
            {
                image1 = value;
                // A null image, or one without a file name, counts as empty and sets
                // IsImage1Present to true; an image with a file name sets it to false.
                if (image1 == null || string.IsNullOrWhiteSpace(image1.FileName))
                {
                    IsImage1Present = true;
                }
                else
                {
                    IsImage1Present = false;
                }
                OnPropertyChanged("Image1");
            }
        }

        public VCImage Image2
        {
            get => image2;
            set
            {
                image2 = value;
                // Same rule as Image1 for the second slot.
                if (image2 == null || string.IsNullOrWhiteSpace(image2.FileName))
                {
                    IsImage2Present = true;
                }
                else
                {
                    IsImage2Present = false;
                }
                OnPropertyChanged("Image2");
            }
        }

        public bool IsImage1Present
        {
            get => isImage1Present;
            set
            {
                // Raises a change only when the value actually differs, so repeated assignments
                // from the delete command and the setter cause no extra UI updates.
                if (value != isImage1Present)
                {
                    isImage1Present = value;
                    OnPropertyChanged("IsImage1Present");
                }
            }
        }

        public bool IsImage2Present
        {
            get => isImage2Present;
            set
            {
                if (value != isImage2Present)
                {
                    isImage2Present = value;
                    OnPropertyChanged("IsImage2Present");
                }
            }
        }

        public bool IsCommentExpandable
        {
            get => isCommentExpandable;
            set
            {
                if (value != isCommentExpandable)
                {
                    isCommentExpandable = value;
                    OnPropertyChanged("IsCommentExpandable");
                }
            }
        }

        public ObservableCollection<VehicleCheckParameter> VehicleCheckCommentList
        {
            get => vehicleCheckCommentList;
            set
            {
                vehicleCheckCommentList = value;
                OnPropertyChanged("VehicleCheckCommentList");
            }
        }
        #endregion

        #region Commands

        public ICommand AddCommentCommand => new Command(async () =>
        {
            // Gathers, across all groups, the items whose status is 2 (the test that
            // UpdateButtonStatus and the upload also use for warnings). It then opens the comment
            // page bound to this view model, so edits land on these items.
            VehicleCheckCommentList = new ObservableCollection<VehicleCheckParameter>(VehicleCheckList.SelectMany(s => s.VehicleCheckParameterList).Where(p => p.VehcileCheckPointStatus == 2));
            await Application.Current.MainPage.Navigation.PushAsync(new VehicleCheckAddComment(this));
        });

        public ICommand AddCommentCancelCommand => new Command(async () =>
        {
            if ((VehicleCheckCommentList != null) && (VehicleCheckCommentList.Count > 0))
            {
                // Clears the description of each listed item and empties both photo slots before
                // leaving, so a cancel discards what was entered on the page.
                VehicleCheckCommentList.ToList().ForEach(vc => vc.Description = string.Empty);
            }
            // As in the constructor, both slots receive one shared empty VCImage.
            Image1 = Image2 = new VCImage();
            await Application.Current.MainPage.Navigation.PopAsync();
        });

        public ICommand AddCommentSaveCommand => new Command(async () =>
        {
            // Leaves the descriptions and photos in place for the upload; the flag is only raised
            // here.
            AddCommentSaveButton = true;
            await Application.Current.MainPage.Navigation.PopAsync();
        });

        public ICommand EditImage1Command => new Command(async () =>
        {
            // CheckCameraPermission returns false right after requesting access, so the tap that
            // triggers the permission prompt takes no photo and the user has to tap again.
            if (await CheckCameraPermission())
            {
                var mediaFile = await OpenCamera();
                // OpenCamera gives null when there is no camera, taking photos is not supported,
                // the capture was cancelled or an exception occurred; the slot is then left
                // unchanged.
                if (mediaFile == null)
                {
                    return;
                }
                Image1 = new VCImage()
                {
                    Source = mediaFile.Path,
                    FileName = Path.GetFileName(mediaFile.Path),
                    FilePath = mediaFile.Path,
                };

                // The preview reopens the media file through GetStream each time the image source
                // loads, instead of using the bytes read below.
                Image1.ImgSource = ImageSource.FromStream(() =>
                {
                    return mediaFile.GetStream();
                });
                // The whole file is also read into ImageBytes, which the upload passes on to
                // ICompressImageAndSend.
                FileStream fs = File.OpenRead(mediaFile.Path);
                byte[] b = new byte[fs.Length];
                fs.Read(b, 0, (int)b.Length);
                fs.Close();
                Image1.ImageBytes = b;
            }
        });

        public ICommand DeleteImage1Command => new Command(async () =>
        {
            // Asks for confirmation first. On yes the existing VCImage is reset in place, not
            // replaced, and the slot is marked empty.
            if (await Utility.UserAction(TranslateExtension.ProvideValue("vc_delete_image_title"), TranslateExtension.ProvideValue("vc_delete_image_confirmation"), TranslateExtension.ProvideValue("yes"), TranslateExtension.ProvideValue("no")))
            {
                Image1.Reset();
                IsImage1Present = true;
            }
        });

        public ICommand EditImage2Command => new Command(async () =>
        {
            // Same flow as EditImage1Command for the second photo slot.
            if (await CheckCameraPermission())
            {
                var mediaFile = await OpenCamera();
                if (mediaFile == null)
                {
                    return;
                }
                Image2 = new VCImage()
                {
                    Source = mediaFile.Path,
                    FileName = Path.GetFileName(mediaFile.Path),
                    FilePath = mediaFile.Path,
                };

                Image2.ImgSource = ImageSource.FromStream(() =>
                {
                    return mediaFile.GetStream();
                });

                FileStream fs = System.IO.File.OpenRead(mediaFile.Path);
                byte[] b = new byte[fs.Length];
                fs.Read(b, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                Image2.ImageBytes = b;
            }
        });

        public ICommand DeleteImage2Command => new Command(async () =>
        {
            // Same confirmation and reset as DeleteImage1Command, for the second slot.
            if ((await Utility.UserAction(TranslateExtension.ProvideValue("vc_delete_image_title"), TranslateExtension.ProvideValue("vc_delete_image_confirmation"), TranslateExtension.ProvideValue("yes"), TranslateExtension.ProvideValue("no"))))
            {
                Image2.Reset();
                IsImage2Present = true;
            }
        });

        #endregion

        #region Private Functions

        /// <summary>
        /// Returns true only when the camera permission is already granted. Otherwise it requests
        /// the permission and returns false whatever the answer. Any exception is logged and also
        /// gives false.
        /// </summary>
        async Task<bool> CheckCameraPermission()
        {
            try
            {
                TGPlatformPermissionStatus status = await DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync<CameraPermission>();
                if (status == TGPlatformPermissionStatus.Granted)
                {
                    return true;
                }
                else
                {
                    await DependencyService.Get<IPlatformPermissions>().RequestPermissionAsync<CameraPermission>();
                    return false;
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }

            return false;
        }

        async Task<Plugin.Media.Abstractions.MediaFile> OpenCamera()
        {
            // Initialises the media plugin before each use, then returns null when the device has
            // no camera or cannot take photos, so callers only need a null check.
            await Plugin.Media.CrossMedia.Current.Initialize();

            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                return null;
            }
            try
            {
                // Rear camera, medium size, 50 percent compression quality and custom size, with a
                // copy saved to the album; any exception from the capture is logged and yields
                // null.
                var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "TachoGraphVC",
                    SaveToAlbum = true,
                    CompressionQuality = 50,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                });
                return file;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }

            return null;
        }

        public bool AddCommentSaveButton
        {
            get => addCommentSaveButton;
            set
            {
                addCommentSaveButton = value;
                OnPropertyChanged("AddCommentSaveButton");
            }
        }

        /// <summary>
        /// Photos of a past check, decoded from Base64 by GetHistoricalVehicleCheckImagesAsync;
        /// null while loading or when absent.
        /// </summary>
        public ImageSource Image1Source
        {
            get => image1Source;
            set
            {
                image1Source = value;
                OnPropertyChanged("Image1Source");
            }
        }

        public ImageSource Image2Source
        {
            get => image2Source;
            set
            {
                image2Source = value;
                OnPropertyChanged("Image2Source");
            }
        }
        #endregion

        #region Historical Region

        public ICommand VCHistoryCommand => new Command(() =>
        {
            // Starts the history download without awaiting it. GetHistoricalVehicleCheckListAsync
            // is async void and reports its outcome through toasts and navigation.
            GetHistoricalVehicleCheckListAsync();
        });

        public ICommand LatestHistoryBackCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        });


        public VehicleCheckHistoryData VehicleCheckHistoricalData
        {
            get => vehicleCheckHistoricalData;
            set
            {
                if (value != vehicleCheckHistoricalData)
                {
                    vehicleCheckHistoricalData = value;
                    OnPropertyChanged("VehicleCheckHistoricalData");
                }
            }
        }

        public ObservableCollection<VehicleCheckParameter> HistoricalVehicleCheckCommentList
        {
            get => historicalvehicleCheckCommentList;
            set
            {
                historicalvehicleCheckCommentList = value;
                OnPropertyChanged("HistoricalVehicleCheckCommentList");
            }
        }

        public ObservableCollection<VehicleCheckHistoryData> HistoricalVehicleCheckList
        {
            get => historicalVehicleCheckList;
            set
            {
                if (value != historicalVehicleCheckList)
                {
                    historicalVehicleCheckList = value;
                    OnPropertyChanged("HistoricalVehicleCheckList");
                }
            }
        }

        public ObservableCollection<VehicleCheckModel> VehicleCheckHistoryList
        {
            get => vehicleCheckHistoryList;
            set
            {
                vehicleCheckHistoryList = value;
                OnPropertyChanged("VehicleCheckHistoryList");
            }
        }

        /// <summary>
        /// Requires a VRN, a connection and a user token, checked in that order; each failed check
        /// ends the method, the first two with a toast. It empties the list, calls the history API
        /// off the UI thread behind a loading indicator, and opens the list page only if that page
        /// is not already on top.
        /// </summary>
        private async void GetHistoricalVehicleCheckListAsync()
        {
            if (string.IsNullOrWhiteSpace(VRNText))
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_enter_valid_vrn"));
                return;
            }
            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
                return;
            }
            // GetUserInfo is tried once when no user is cached. If UserInfo is still null, or has
            // no token, the method ends without a message.
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(App.UserInfo.token))
            {
                return;
            }

            // The existing collection is cleared rather than replaced when present, so a page
            // already bound to it empties at once.
            if (HistoricalVehicleCheckList == null)
            {
                HistoricalVehicleCheckList = new ObservableCollection<VehicleCheckHistoryData>();
            }
            else
            {
                HistoricalVehicleCheckList.Clear();
            }

            VCLatestListRequest request = new VCLatestListRequest()
            {
                Key = App.UserInfo.token,
                VRN = VRNText
            };

            ShowLoading(TranslateExtension.ProvideValue("vc_downloading_history_waiting_text"));
            Dictionary<string, object> apiResponse = await Task.Run(() => APIManager.GetVehicleCheckHistoricalListAPI(request));
            HideLoading();

            // The API returns a dictionary with an ERROR entry holding a TGError and a MODEL entry
            // with the payload. A missing ERROR entry ends the method, a TGError with a non-zero
            // code shows a retry toast, and a null TGError counts as success.
            if (apiResponse == null)
            {
                return;
            }
            if (!apiResponse.ContainsKey("ERROR"))
            {
                return;
            }
            var apiErrorModel = apiResponse["ERROR"] as TGError;
            if (apiErrorModel != null)
            {
                if (apiErrorModel.code != 0)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("try_again_later"));
                    return;
                }
            }

            VCHistoryList model = null;
            if (apiResponse.ContainsKey("MODEL"))
            {
                model = apiResponse["MODEL"] as VCHistoryList;
            }

            // A missing or empty list shows a not-found message and leaves the current page
            // unchanged.
            if ((model == null) || (model.ListofLatestVehicleCheck.Count <= 0))
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("vc_historical_checklist_not_found"), TranslateExtension.ProvideValue("vehiclecheck"));
                return;
            }

            HistoricalVehicleCheckList = new ObservableCollection<VehicleCheckHistoryData>(model.ListofLatestVehicleCheck);

            // Compares the type of the top page, so a second refresh updates the list in place
            // instead of pushing a second list page.
            if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(VehicleCheckHistoryListPage))
            {
                await Application.Current.MainPage.Navigation.PushAsync(new VehicleCheckHistoryListPage(this));
            }
        }

        public async void GetHistoricalVehicleCheckDataAsync(VehicleCheckHistoryData vehicleCheckHistoryData)
        {
            // Loads the full data of one past check, groups it for display and opens the details
            // page. A null argument, no connection or no token end it early.
            if (vehicleCheckHistoryData == null)
            {
                return;
            }

            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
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

            if (string.IsNullOrWhiteSpace(App.UserInfo.token))
            {
                return;
            }

            // The previous detail and comment lists are emptied first, so a failed download does
            // not leave another check's data on screen.
            if (VehicleCheckHistoryList != null)
            {
                VehicleCheckHistoryList.Clear();
            }

            if (HistoricalVehicleCheckCommentList != null)
            {
                HistoricalVehicleCheckCommentList.Clear();
            }

            VehicleCheckHistoricalData = vehicleCheckHistoryData;

            VCCompleteListRequest request = new VCCompleteListRequest()
            {
                ErrorMsg = string.Empty,
                Key = App.UserInfo.token,
                Result = 0,
                VehicleCheckID = VehicleCheckHistoricalData.VehicleCheckID
            };

            ShowLoading(TranslateExtension.ProvideValue("vc_checklist_download"));
            Dictionary<string, object> apiResponse = await Task.Run(() => APIManager.GetVehicleCheckHistoricalDataAPI(request));
            HideLoading();

            if (apiResponse == null)
            {
                return;
            }
            if (!apiResponse.ContainsKey("ERROR"))
            {
                return;
            }
            var apiErrorModel = apiResponse["ERROR"] as TGError;
            if (apiErrorModel != null)
            {
                if (apiErrorModel.code != 0)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("try_again_later"));
                    return;
                }
            }

            if (apiResponse.ContainsKey("MODEL"))
            {
                // The MODEL is stored on the chosen history entry itself, so
                // VehicleCheckHistoricalData carries the data the details page shows.
                VehicleCheckHistoricalData.VehicleCheckData = apiResponse["MODEL"] as OfflineDatabase.VehicleCheckData;
            }

            if (VehicleCheckHistoricalData.VehicleCheckData == null)
            {
                return;
            }

            // Result 0 marks a usable record; any other value shows the download-failed message
            // and opens no page.
            if (VehicleCheckHistoricalData.VehicleCheckData.Result == 0)
            {
                // ProcessVehicleCheckHistoricalData replaces VehicleCheckHistoryList only when the
                // record has parameters. The count check below therefore catches both an empty
                // record and a failed grouping.
                ProcessVehicleCheckHistoricalData();
                if ((VehicleCheckHistoryList == null) || (VehicleCheckHistoryList.Count <= 0))
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("vc_checklist_download_failed"), TranslateExtension.ProvideValue("vehiclecheck"));
                    return;
                }
                HistoricalVehicleCheckCommentList = new ObservableCollection<VehicleCheckParameter>();
                foreach (VehicleCheckModel vc in VehicleCheckHistoryList)
                {
                    if (vc.VehicleCheckParameterList == null)
                    {
                        continue;
                    }
                    // Items whose PrevResult is 2 go to the comment list. This reads the stored
                    // PrevResult, not the live VehcileCheckPointStatus used by the current
                    // checklist.
                    var items = vc.VehicleCheckParameterList.Where(r => (r.PrevResult == 2)).ToList();
                    if (items != null)
                    {
                        items.ForEach(i => HistoricalVehicleCheckCommentList.Add(i));
                    }
                }
                if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(VehicleCheckHistoryDetailsPage))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new VehicleCheckHistoryDetailsPage(this, VehicleCheckHistoricalData));
                }
                // Photos load after the page is shown. Image1Source and Image2Source are set when
                // that download completes and reach the page through property change
                // notifications.
                await Task.Run(() => GetHistoricalVehicleCheckImagesAsync(VehicleCheckHistoricalData.VehicleCheckID));
            }
            else
            {
                Utility.ShowMessage(TranslateExtension.ProvideValue("vc_checklist_download_failed"), TranslateExtension.ProvideValue("vehiclecheck"));
            }
        }

        /// <summary>
        /// Groups the parameters of the chosen past check into collapsible sections, as
        /// ProcessVehicleCheckData does for the live checklist, but keeps each item's stored status
        /// instead of setting it to 1. Any exception is logged and leaves the previous list in
        /// place.
        /// </summary>
        private void ProcessVehicleCheckHistoricalData()
        {
            try
            {
                if (VehicleCheckHistoricalData == null)
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("vc_vrn_not_found"), TranslateExtension.ProvideValue("vehiclecheck"));
                    return;
                }

                if (VehicleCheckHistoricalData.VehicleCheckData == null)
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("vc_vrn_not_found"), TranslateExtension.ProvideValue("vehiclecheck"));
                    return;
                }

                if ((VehicleCheckHistoricalData.VehicleCheckData.VehicleCheckParamList == null) || (VehicleCheckHistoricalData.VehicleCheckData.VehicleCheckParamList.Count <= 0))
                {
                    return;
                }

                ObservableCollection<VehicleCheckModel> _vehicleCheckHistoryList = new ObservableCollection<VehicleCheckModel>();

                // Sorting by VehicleCheckTypeID makes items of one type adjacent, which the loop
                // relies on, because a new section starts only when the type ID changes. OrderBy
                // is stable, so items keep their order within a type.
                VehicleCheckHistoricalData.VehicleCheckData.VehicleCheckParamList = VehicleCheckHistoricalData
                                                                                        .VehicleCheckData
                                                                                        .VehicleCheckParamList
                                                                                        .OrderBy(p => p.VehicleCheckTypeID)
                                                                                        .ToList();

                int vcCategory = -1;
                VehicleCheckModel vcModel = null;
                foreach (VehicleCheckParameter vcparam in VehicleCheckHistoricalData.VehicleCheckData.VehicleCheckParamList)
                {
                    // Example: type IDs 3, 1, 3 sort to 1, 3, 3 and give two sections, each headed
                    // by the VehicleCheckType text of its first item. The start value -1 makes the
                    // first item open a section.
                    if (vcCategory != vcparam.VehicleCheckTypeID)
                    {
                        vcCategory = vcparam.VehicleCheckTypeID;
                        vcModel = new VehicleCheckModel();
                        _vehicleCheckHistoryList.Add(vcModel);

                        // New sections start collapsed; Reset and ResetHistorical expand one at a
                        // time.
                        vcModel.IsExpanded = false;
                        vcModel.HeaderText = vcparam.VehicleCheckType;
                        vcModel.VehicleCheckParameterList.Add(vcparam);
                    }
                    else
                    {
                        vcModel.VehicleCheckParameterList.Add(vcparam);
                    }
                }

                // The finished collection is assigned in one step, so bound views see a single
                // change instead of one per section.
                VehicleCheckHistoryList = _vehicleCheckHistoryList;
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));
            }
        }

        private async void GetHistoricalVehicleCheckImagesAsync(int VehicleCheckID)
        {
            // Both sources are cleared first, so the photos of a previously viewed check never
            // show on this one.
            Image1Source = Image2Source = null;
            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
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

            if (string.IsNullOrWhiteSpace(App.UserInfo.token))
            {
                return;
            }

            try
            {
                object request = new
                {
                    Key = App.UserInfo.token,
                    VehicleCheckID = VehicleCheckID
                };
                Dictionary<string, object> result = await Task.Run(() => APIManager.VehicleCheckDownloadImageAPI(request));

                if (result == null)
                {
                    return;
                }

                if (!result.ContainsKey("ERROR"))
                {
                    return;
                }

                // Unlike the list and data downloads, a non-zero error code ends this method
                // without a toast; the page simply shows no photos.
                TGError error = result["ERROR"] as TGError;
                if (error != null)
                {
                    if (error.code != 0)
                    {
                        return;
                    }
                }

                List<VehicleImages> images = null;
                if (result.ContainsKey("MODEL"))
                {
                    images = result["MODEL"] as List<VehicleImages>;
                }


                if ((images == null) || (images.Count <= 0))
                {
                    return;
                }

                // Only the first two images in the response are used, the first for Image1Source
                // and the second for Image2Source; any further ones are skipped.
                int index = 0;
                foreach (VehicleImages image in images)
                {
                    if (index == 0)
                    {
                        Image1Source = ImageFromBase64(image.Image);
                    }
                    if (index == 1)
                    {
                        Image2Source = ImageFromBase64(image.Image);
                    }
                    index += 1;
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));
            }
        }

        private ImageSource ImageFromBase64(string base64Image)
        {
            // Returns null for blank input and, through the catch below, for text that is not
            // valid Base64.
            if (string.IsNullOrWhiteSpace(base64Image))
            {
                return null;
            }
            try
            {
                byte[] Base64Stream = Convert.FromBase64String(base64Image);

                // The bytes are decoded once. The factory wraps them in a new MemoryStream on each
                // load, so the image can be drawn more than once.
                return ImageSource.FromStream(() => new MemoryStream(Base64Stream));
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));
            }

            return null;
        }

        public void ResetHistorical(VehicleCheckModel model)
        {
            // Accordion behaviour for the history sections. All sections are collapsed, then the
            // one whose HeaderText matches the tapped one gets the opposite of the state it had
            // before the tap. Tapping an open section closes everything, and tapping a closed one
            // opens it alone. The match takes the first section with that header.
            bool isExpanded = (model != null) && model.IsExpanded;
            if ((VehicleCheckHistoryList != null) && (model != null))
            {
                VehicleCheckHistoryList.ToList().ForEach(d => d.IsExpanded = false);
                int position = VehicleCheckHistoryList.ToList().FindIndex(d => d.HeaderText == model.HeaderText);
                if ((position >= 0) && (position < VehicleCheckHistoryList.Count))
                {
                    VehicleCheckHistoryList[position].IsExpanded = !isExpanded;
                }
            }
        }
        #endregion
        #region VehicleCheck

        public ICommand VCNavBackCommand => new Command(async () =>
        {
            // Three exits. After an activity change it hands over to ChangeCurrentStatusOnClosing,
            // after a successful upload it leaves at once, and otherwise it asks the driver to
            // confirm losing unsaved data.
            if (IsDTCOStatusChanged)
            {
                ChangeCurrentStatusOnClosing();
            }
            else if (SendCheckList)
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else if (await Utility.UserAction(TranslateExtension.ProvideValue("vehiclecheck"), TranslateExtension.ProvideValue("vc_data_not_saved"), TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")))
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        });

        public async void ChangeCurrentStatusOnClosing()
        {
            // Offers to restore the activity the driver had on entry. Without a valid user card
            // the page is simply popped.
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }
            if ((App.UserInfo == null) || !App.UserInfo.ValidateUserCard())
            {
                await Application.Current.MainPage.Navigation.PopAsync();
                return;
            }

            // Only an entry status of 2 (Rest) or 4 (Available) leads to the prompt; any other
            // entry status, or a cancel, just leaves the page.
            if ((OldStatus == 2) || (OldStatus == 4))
            {
                // ON_CLOSE makes the working-state reply in Receive restore the entry status and
                // pop the page, instead of treating the reply as an entry check.
                callingPurpose = ON_CLOSE;

                string message = string.Empty;

                if (OldStatus == 2)
                {
                    message = TranslateExtension.ProvideValue("vc_status_revert_rest");
                }
                if (OldStatus == 4)
                {
                    message = TranslateExtension.ProvideValue("vc_status_revert_available");
                }

                // The message joins the translated status label, the working text and the Rest or
                // Available revert text chosen above.
                if (await Utility.UserAction(TranslateExtension.ProvideValue("change_activity_title"), TranslateExtension.ProvideValue("dtco_status") + " " + TranslateExtension.ProvideValue("add_activity_Working") + Environment.NewLine + message, TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")).ConfigureAwait(false))
                {

                    IsFromDisappearing = true;
                    // DTCO 3.0 and later need an enabled HMI session to change the activity;
                    // without one the page is left with the activity unchanged.
                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                    {
                        if (PreferencesUtil.IsHMISessionEnabled)
                        {
                            // With a background listener the status query waits for the next
                            // SessionOpened, which finds dtcoStatusClosing set; otherwise it is
                            // sent at once.
                            if (App.IsBglistner)
                            {
                                ShowLoading();
                                dtcoStatusClosing = true;
                            }
                            else
                            {
                                CheckDtcoStatus();
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                    }
                    else
                    {
                        if (App.IsBglistner)
                        {
                            ShowLoading();
                            dtcoStatusClosing = true;
                        }
                        else
                        {
                            CheckDtcoStatus();
                        }
                    }
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
                }
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
            }
        }

        private void ConvertStatus()
        {
            // Sends the conversion request only for DTCO 2.0 up to below 3.0, and only when a
            // client exists; on other versions it does nothing. The "0101" branch of Receive,
            // which calls it again, tracks the steps.
            if ((PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_0) && (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0))
            {
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { -69, 1, 1 }), 2);
                }
            }
        }

        private async void ChangeCurrentStatusOnOpen()
        {
            // Assumes App.UserInfo is set; Receive only calls this after loading it.
            if (!App.UserInfo.ValidateUserCard())
            {
                return;
            }

            current_State = "";

            try
            {
                // Picks the translated name of the current status for the prompt text; an unknown
                // status leaves it empty.
                switch (currentStatus)
                {
                    case 1:
                        current_State = TranslateExtension.ProvideValue("Driving");
                        break;

                    case 2:
                        current_State = TranslateExtension.ProvideValue("Rest");
                        break;

                    case 3:
                        current_State = TranslateExtension.ProvideValue("Work");
                        break;

                    case 4:
                        current_State = TranslateExtension.ProvideValue("Available");
                        break;
                }

                // Status 3 already reads as Work and needs no prompt. For versions below 2.0
                // neither inner branch applies, so nothing happens here. Any exception ends the
                // method without a message.
                if ((currentStatus > 0) && (currentStatus != 3) && !isChangeActivityPopupShown)
                {
                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                    {
                        if (PreferencesUtil.IsHMISessionEnabled)
                        {
                            isChangeActivityPopupShown = true;
                            // Change current status to working
                            if (await Utility.UserAction(TranslateExtension.ProvideValue("change_activity_title"), string.Format(TranslateExtension.ProvideValue("vc_change_current_activity_to_working"), current_State), TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")).ConfigureAwait(false))
                            {
                                // On DTCO 3.0 and later the change is a direct set-activity
                                // request with Working selected; the reply handling in Receive
                                // downloads the checklist after the confirmation.
                                callingPurpose = RUNTIME_STATUS_CHANGE;
                                SelectedActivityType = (byte)ActivityType.Working;

                                // With a background listener the request waits for the next
                                // SessionOpened, which sees dtcoStatusOpen and sends it.
                                if (App.IsBglistner)
                                {
                                    ShowLoading();
                                    dtcoStatusOpen = true;
                                }
                                else if (App.SlClient != null)
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 34, -2, 4 }), 2);
                                }
                            }
                            else if (!IsChecklistDownloaded)
                            {
                                // Allow user to download checklist
                                IsChecklistDownloaded = true;
                                GetVehicleCheckListAPIAsync();
                            }
                        }
                        else if (!IsChecklistDownloaded)
                        {
                            // Allow user to download checklist
                            IsChecklistDownloaded = true;
                            GetVehicleCheckListAPIAsync();
                        }
                    }
                    else if ((PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_0) && (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0))
                    {
                        isChangeActivityPopupShown = true;
                        // Change current status to working
                        if (await Utility.UserAction(TranslateExtension.ProvideValue("change_activity_title"), string.Format(TranslateExtension.ProvideValue("vc_change_current_activity_to_working"), current_State), TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")))
                        {
                            // On 2.0 up to below 3.0 the change starts with a status query. The
                            // RUNTIME_STATUS_CHANGE branch of the working-state reply then calls
                            // ConvertStatus when the status is not yet driving.
                            callingPurpose = RUNTIME_STATUS_CHANGE;

                            if (App.IsBglistner)
                            {
                                ShowLoading();
                                dtcoStatusOpen = true;
                            }
                            else
                            {
                                CheckDtcoStatus();
                            }
                        }
                        else if (!IsChecklistDownloaded)
                        {
                            // Allow user to download checklist
                            IsChecklistDownloaded = true;
                            GetVehicleCheckListAPIAsync();
                        }
                    }
                }
                else
                {
                    // Allow user to download checklist
                    if (!IsChecklistDownloaded)
                    {
                        IsChecklistDownloaded = true;
                        GetVehicleCheckListAPIAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void CheckDtcoStatus()
        {
            // Sends the status query used by every status check in this class; it does nothing
            // without a client.
            if (App.SlClient != null)
            {
                App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 34, -7, 3 }), 2);
            }
        }

        private void CheckVRNCommand()
        {
            // Starts the read sequence; the registration number reply is what sets
            // firstCommandReceive in Receive.
            ConsoleManager.WriteLine("Check VRN Command");
            if (App.SlClient != null)
            {
                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckVRN), 2);
            }
        }
        #endregion

        #region OVERRIDE METHODS TO HANDLE ALL THE CORNER CASES AND RESTART SESSION IF COMMANDS ARE IGNORED BZ ZENSAVIO

        /// <summary>
        /// Override methods to handle busy case and send command
        /// </summary>
        /// <param name="client"></param>
        /// <param name="msg"></param>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Before the first registration reply, a busy report marks the tachograph link as
            // active, switches to the read-only VRN display and resends the VRN request. After
            // that reply it is only logged.
            ConsoleManager.WriteLine("Busy " + msg.Interface.ToString());
            if (!firstCommandReceive)
            {
                UpdateZensavioIcon(true);
                IsSaveButtonVisible = IsSearchVisible = false;
                IsReadOnlySearchVisible = true;
                CheckVRNCommand();
            }
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
        }

        public void ConnectionLost(ZensaVioClient client)
        {
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // Before the first registration reply, up to three errors are answered by resending
            // the VRN request, each raising the shared App.retryCount. After that, or once the
            // first reply has arrived, OnBaseError handles the error. Example: counts 0, 1 and 2
            // retry, and at 3 the base handler runs.
            HideLoading();
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            if (!firstCommandReceive && App.retryCount < 3)
            {
                App.retryCount++;
                UpdateZensavioIcon(true);
                IsSaveButtonVisible = IsSearchVisible = false;
                IsReadOnlySearchVisible = true;
                CheckVRNCommand();
            }
            else
            {
                OnBaseError(client, ex);
            }
        }

        /// <summary>
        /// Receive Handler
        /// </summary>
        /// <param name="client"></param>
        /// <param name="msg"></param>
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Every reply passes through here. The hex text loses its first 10 characters and last
            // 2, so a 20-character reply keeps characters 10 to 17. Before the registration reply,
            // other replies only schedule a VRN resend. A payload of 7E resends the last command,
            // and anything else is matched on its reply code.
            replyData = msg.ToHexString();
            // To remove reply header
            replyData = replyData.Substring(10, replyData.Length - 2 - 10);
            ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + replyData + " firstCommandReceive " + firstCommandReceive);
            // The reply code is characters 2 to 5 of the trimmed payload; for "7101F005" it is
            // "01F0". A payload shorter than 6 characters cannot set firstCommandReceive.
            if (!firstCommandReceive && (replyData.Length >= 6) && (replyData.Substring(2, 4).EqualsIgnoreCase(DTCOConstants.RESPONSE_VEHICLE_REGISTRATION_NUMBER)))
            {
                App.retryCount = 0;
                firstCommandReceive = true;
            }

            // Until the registration reply arrives, each other reply schedules a VRN resend after
            // one second. When App.retryCount, raised by Error and the 7E branch, exceeds 3, the
            // session is force-closed with IsReconnect set instead.
            if (!firstCommandReceive)
            {
                if (App.retryCount > 3)
                {
                    App.retryCount = 0;
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                }
                else
                {
                    ConsoleManager.WriteLine("Wait for 1 sec...");
                    // The resend runs in a continuation after the delay and re-checks
                    // App.SlClient, which may have been cleared in the meantime.
                    await Task.Delay(1000).ContinueWith(t =>
                    {
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.CheckVRN), 2);
                        }
                    }).ConfigureAwait(false);
                }
            }
            else if (replyData.Equals("7E"))
            {
                // Counts 7E replies in the shared App.retryCount. The first three resend the
                // command kept in CommandResend, and the fourth closes the session for a
                // reconnect. Any reply handled in the branch below resets the count to 0.
                App.retryCount++;
                if (App.retryCount > 3)
                {
                    App.retryCount = 0;
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                }
                else
                {
                    OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                }
            }
            else
            {
                App.retryCount = 0;
                try
                {
                    // A driver-name reply starts the entry-time check. It keeps ON_CLOSE if a
                    // close is under way, and with a valid user card it sends the status query.
                    // Without a valid card it skips the activity change and downloads the
                    // checklist.
                    if (replyData.Substring(2, 4).EqualsIgnoreCase(DTCOConstants.RESPONSE_DRIVER_1_NAME))
                    {
                        if (callingPurpose != ON_CLOSE)
                        {
                            callingPurpose = ENTRY_TIME_STATUS_CHECK;
                        }
                        if (App.UserInfo == null)
                        {
                            App.GetUserInfo();
                        }

                        if (App.UserInfo == null)
                        {
                            return;
                        }
                        if (App.UserInfo.ValidateUserCard())
                        {
                            CheckDtcoStatus();
                        }
                        else
                        {
                            App.IsBusy = false;
                            if (!IsChecklistDownloaded)
                            {
                                IsChecklistDownloaded = true;
                                GetVehicleCheckListAPIAsync();
                            }
                        }
                    }
                    // Registration reply: shows the VRN and requests the high-resolution distance,
                    // which continues the read sequence.
                    if (replyData.Substring(2, 4).EqualsIgnoreCase(DTCOConstants.RESPONSE_VEHICLE_REGISTRATION_NUMBER))
                    {
                        VRNText = Utility.ReturnVRNWithEncoding(replyData);
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_HIGH_RES_VEH_DIS)), 2);
                        }
                        return;
                    }
                    // Distance reply: the text from Util.GetHighResDistance is parsed and rounded,
                    // so 12345.6 becomes 12346, and a failed parse gives 0. The value is stored as
                    // the odometer preference before the next request is sent.
                    if (replyData.Substring(2, 4).Equals(DTCOConstants.RESOPNSE_HIGH_RES_VEH_DIS))
                    {
                        ConsoleManager.WriteLine("Vehicle Distance Reply Data: " + replyData);
                        double cumVehicleDis2;
                        double.TryParse(Util.GetHighResDistance(replyData), out cumVehicleDis2);
                        Odometer = (long)Math.Round(cumVehicleDis2, 0);

                        PreferencesUtil.VCNonZensavioOdometer = Odometer;
                        // User Identification
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 34, -7, 49 }), 2);
                        }
                        return;
                    }
                    if (replyData.Substring(2, 4).EqualsIgnoreCase(DTCOConstants.RESPONSE_DRIVER_1_NAME))
                    {
                        if (callingPurpose != ON_CLOSE)
                        {
                            callingPurpose = ENTRY_TIME_STATUS_CHECK;
                        }
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 34, -7, 3 }), 2);
                        }
                        return;
                    }
                    // Working-state reply. The first one also fixes OldStatus and, on DTCO 3.0 and
                    // later, OldActivityType. callingPurpose then decides what the status means
                    // for the current step.
                    if (replyData.Substring(2, 4).EqualsIgnoreCase(DTCOConstants.RESPONSE_DRIVER_1_WORKING_STATE))
                    {
                        currentStatus = Utility.ReturnDriverStatus(replyData);
                        if (OldStatus == -1)
                        {
                            OldStatus = currentStatus;
                        }
                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                        {
                            if (OldActivityType == 0xFF)
                            {
                                OldActivityType = (byte)currentStatus;
                            }
                        }
                        // Entry-time check. For status 2 or 4 the change to working is offered
                        // once. Otherwise the checklist is downloaded, preceded by a toast when
                        // the stored driver and card do not match the user card.
                        if (callingPurpose == ENTRY_TIME_STATUS_CHECK)
                        {
                            App.IsBusy = false;

                            // At the Time of Login Driver is in Rest mode or Available mode we need to convert to working mode
                            if ((currentStatus == 2) || (currentStatus == 4))
                            {
                                isForward = true;
                                if (!isChangeActivityPopupShown)
                                {
                                    ChangeCurrentStatusOnOpen();
                                }
                            }
                            else
                            {
                                // Allow user to download checklist
                                if (!IsChecklistDownloaded)
                                {
                                    IsChecklistDownloaded = true;

                                    if (!App.UserInfo.ValidateUserCard())
                                    {
                                        Utility.ToastLong(string.Format(TranslateExtension.ProvideValue("activity_change_validation_toast"), PreferencesUtil.DriverName, PreferencesUtil.DriverCardNumber, App.UserInfo.DriverName, App.UserInfo.GetFirstCard()));
                                    }
                                    GetVehicleCheckListAPIAsync();
                                }
                            }
                        }
                        else if (callingPurpose == PRIVILEGE_HANDLING)
                        {
                            // Privilege handling ends the flow: an entry-time change continues to
                            // the checklist, and any other case closes open popups.
                            App.IsBusy = false;
                            IsDTCOStatusChanged = false;
                            if (isForward)
                            {
                                IsDTCOStatusChanged = false;
                                // Allow user to download checklist
                                if (!IsChecklistDownloaded)
                                {
                                    IsChecklistDownloaded = true;
                                    GetVehicleCheckListAPIAsync();
                                }
                            }
                            else
                            {
                                Utility.RemoveAllPopups();
                            }
                        }
                        else if (callingPurpose == ON_CLOSE)
                        {
                            // Close path on DTCO 2.0 to 2.2. Once the status equals the entry
                            // status, the page is popped on the main thread; otherwise
                            // ConvertStatus is sent again.
                            if ((PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_0) && (PreferencesUtil.DTCOVersion <= DTCOConstants.DTCO_2_2))
                            {
                                if (currentStatus == OldStatus)
                                {
                                    App.IsBusy = false;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
                                    });
                                }
                                else
                                {
                                    callingPurpose = ON_CLOSE;
                                    ConvertStatus();
                                }
                            }
                            else if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                            {
                                // Close path on DTCO 3.0 and later. Only a Rest or Available entry
                                // activity is restored, by selecting 0 for Rest or 1 for Available
                                // and sending the set-activity request. Any other entry activity
                                // leaves the flow here.
                                if ((OldActivityType == ((byte)DriverState.DriverStateRest)) || (OldActivityType == ((byte)DriverState.DriverStateAvailable)))
                                {
                                    switch (OldActivityType)
                                    {
                                        case (byte)DriverState.DriverStateRest:
                                            SelectedActivityType = 0;
                                            break;
                                        case (byte)DriverState.DriverStateAvailable:
                                            SelectedActivityType = 1;
                                            break;
                                    }
                                    if (App.SlClient != null)
                                    {
                                        App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 34, -2, 4 }), 2);
                                    }
                                }
                            }
                        }
                        else if (callingPurpose == RUNTIME_STATUS_CHANGE)
                        {
                            // Runtime change: a driving status ends the flow with a toast, and any
                            // other status sends another conversion step.
                            if (currentStatus == (int)DriverState.DriverStateDriving)
                            {
                                App.IsBusy = false;
                                Utility.ToastLong(TranslateExtension.ProvideValue("status_changed_driving"));
                                IsDTCOStatusChanged = false;
                                if (isForward)
                                {
                                    IsDTCOStatusChanged = false;
                                    // Allow user to download checklist
                                    if (!IsChecklistDownloaded)
                                    {
                                        IsChecklistDownloaded = true;
                                        GetVehicleCheckListAPIAsync();
                                    }
                                }
                                else
                                {
                                    Utility.RemoveAllPopups();
                                }
                            }
                            else
                            {
                                ConvertStatus();
                            }
                        }
                        else
                        {
                            // Any other purpose only clears the busy state.
                            App.IsBusy = false;
                        }
                        return;
                    }
                    // Conversion reply, handled step by step through convertedStatus. From Rest
                    // (status 2), the first reply sets 4 and sends another step, and the next
                    // finds 4, sets 3, marks the activity as changed and downloads the checklist.
                    // From Available, the first reply goes straight to the final branch.
                    if (replyData.Substring(2, 4).EqualsIgnoreCase("0101"))
                    {
                        if (isForward)
                        {
                            if (convertedStatus == 4)  // Available Converted to Work
                            {
                                App.IsBusy = false;
                                convertedStatus = 3;
                                if (!IsDTCOStatusChanged)
                                {
                                    IsDTCOStatusChanged = true;
                                    // Allow user to download checklist
                                    if (!IsChecklistDownloaded)
                                    {
                                        IsChecklistDownloaded = true;
                                        GetVehicleCheckListAPIAsync();
                                    }
                                }

                            }
                            else
                            {
                                if (currentStatus == 2) // Rest Converted to Work
                                {
                                    convertedStatus = 4;
                                    ConvertStatus();
                                }
                                else
                                {
                                    // During a close the page is popped whether or not the status
                                    // differs. When the entry status was Available, one more
                                    // conversion step is sent first, and convertedStatus and
                                    // OldStatus are set to 4.
                                    if (currentStatus != OldStatus && callingPurpose == ON_CLOSE)
                                    {
                                        callingPurpose = ON_CLOSE;
                                        if (OldStatus == 4)
                                        {
                                            ConvertStatus();
                                            convertedStatus = OldStatus = 4;
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                App.IsBusy = false;
                                                await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
                                            });
                                        }
                                        else
                                        {
                                            App.IsBusy = false;
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
                                            });
                                        }
                                    }
                                    else if (currentStatus == OldStatus && callingPurpose == ON_CLOSE)
                                    {
                                        callingPurpose = ON_CLOSE;
                                        App.IsBusy = false;
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
                                        });
                                    }
                                    else
                                    {
                                        App.IsBusy = false;
                                        convertedStatus = 3;
                                        if (!IsDTCOStatusChanged)
                                        {
                                            IsDTCOStatusChanged = true;
                                            // Allow user to download checklist
                                            if (!IsChecklistDownloaded)
                                            {
                                                IsChecklistDownloaded = true;
                                                GetVehicleCheckListAPIAsync();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without an entry-time change the reply only records convertedStatus
                            // 2, and clears popups if the activity had been changed.
                            App.IsBusy = false;
                            convertedStatus = 2;
                            if (IsDTCOStatusChanged)
                            {
                                Utility.RemoveAllPopups();
                            }
                        }
                        return;
                    }
                    if (replyData.Substring(2, 4).EqualsIgnoreCase(REPLY_DRIVER_CARD_NOT_PRESENT))
                    {
                        // With no driver card the activity cannot be changed, so the checklist is
                        // downloaded as it is.
                        App.IsBusy = false;
                        // Allow user to download checklist
                        if (!IsChecklistDownloaded)
                        {
                            IsChecklistDownloaded = true;
                            GetVehicleCheckListAPIAsync();
                        }
                        return;
                    }
                    // The replies below are compared as whole payloads and apply only to DTCO 3.0
                    // and later.
                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                    {
                        if (replyData.EqualsIgnoreCase("7101F005"))
                        {
                            // Set-activity confirmation: marks the activity as changed. During a
                            // close it leaves the page when SelectedActivityType differs from
                            // OldStatus; during an entry or runtime change it downloads the
                            // checklist once.
                            App.IsBusy = false;
                            IsDTCOStatusChanged = true;

                            if (SelectedActivityType != OldStatus && callingPurpose == ON_CLOSE)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(false);
                                });
                            }

                            if (((callingPurpose == ENTRY_TIME_STATUS_CHECK) || (callingPurpose == RUNTIME_STATUS_CHANGE)) && (!IsChecklistDownloaded && IsDTCOStatusChanged))
                            {
                                // Allow user to download checklist
                                IsChecklistDownloaded = true;
                                GetVehicleCheckListAPIAsync();
                            }

                        }
                        else if (replyData.EqualsIgnoreCase("7F3135"))
                        {
                            // This reply turns the HMI session preference off and deletes the
                            // stored session record for the card held in SessionMetaData. Later
                            // checks therefore take the non-HMI branches.
                            App.IsBusy = false;
                            PreferencesUtil.IsHMISessionEnabled = false;
                            if (metaData == null)
                            {
                                metaData = SessionMetaData.GetInstance();
                            }
                            TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                            if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await OfflineDatabase.HMISessionDB.DeleteRecordAsync(metaData.CardNumber).ConfigureAwait(true);
                                });
                            }
                        }
                        else if (replyData.EqualsIgnoreCase("7F3121"))
                        {
                            // These replies only clear the busy state and show a message; no
                            // request follows.
                            App.IsBusy = false;
                            TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("clear_token"));
                        }
                        else if (replyData.EqualsIgnoreCase("7F3122"))
                        {
                            App.IsBusy = false;
                            TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                        }
                        else if (replyData.EqualsIgnoreCase("7F3137")
                                || replyData.EqualsIgnoreCase("7F3131")
                                || replyData.EqualsIgnoreCase("7F3178"))
                        {
                            App.IsBusy = false;
                            TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("general_message"));
                        }
                        else
                        {
                            // Any other reply goes to the base HMI handler. When it contains the
                            // timestamp, HMI status or open-session response, a set-activity
                            // string is prepared as well; with SelectedActivityType 0 it is
                            // "3101F0050000".
                            var SetActivity = string.Empty;
                            if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP)
                                || replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE)
                                || replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
                            {
                                SetActivity = "3101F00500" + SelectedActivityType.ToString("00");
                            }
                            OnBaseReceiveHMI(replyData, SetActivity);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void SessionClosed(ZensaVioClient client)
        {
            // Marks the tachograph link as inactive in the UI.
            UpdateZensavioIcon(false);
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            // A pending deferred action takes precedence. dtcoStatusOpen resends the set-activity
            // request (3.0 and later with an HMI session) or the status query; dtcoStatusClosing
            // sends the status query. Each flag is cleared before use so it runs once. Without
            // one, a fresh session resets firstCommandReceive and starts the VRN read.
            HideLoading();
            ConsoleManager.WriteLine("Session Open");

            if (dtcoStatusOpen)
            {
                dtcoStatusOpen = false;
                App.IsBusy = true;
                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                {
                    if (PreferencesUtil.IsHMISessionEnabled)
                    {
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 34, -2, 4 }), 2);
                        }
                    }
                    else
                    {
                        // Without an HMI session on 3.0 and later, the pending action is dropped
                        // and the busy state cleared.
                        App.IsBusy = false;
                    }
                }
                else
                {
                    CheckDtcoStatus();
                }
            }
            else if (dtcoStatusClosing)
            {
                dtcoStatusClosing = false;
                App.IsBusy = true;
                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                {
                    if (PreferencesUtil.IsHMISessionEnabled)
                    {
                        CheckDtcoStatus();
                    }
                    else
                    {
                        App.IsBusy = false;
                    }
                }
                else
                {
                    CheckDtcoStatus();
                }
            }
            else
            {
                firstCommandReceive = false;
                UpdateZensavioIcon(true);
                // IsSessionOpenRun stops a repeated open from starting the read twice. With a
                // background listener it is reset and only loading is shown, so a later open
                // starts the read.
                if (IsSessionOpenRun)
                {
                    return;
                }

                if (!IsSessionOpenRun)
                {
                    IsSessionOpenRun = true;
                }

                // Below version 2.0 no automatic read starts, and the visibility flags stay as
                // they were.
                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_0)
                {
                    IsSaveButtonVisible = IsSearchVisible = false;
                    IsReadOnlySearchVisible = true;
                    if (App.IsBglistner)
                    {
                        IsSessionOpenRun = false;
                        ShowLoading();
                        return;
                    }
                    HideLoading();
                    App.IsBusy = true;
                    CheckVRNCommand();
                }
            }
        }
        #endregion
        #region Non zensavio variables

        public string VRNText
        {
            get { return vRNText; }
            set
            {
                if (value != vRNText)
                {
                    vRNText = value;
                    OnPropertyChanged("VRNText");
                }
            }
        }

        public long Odometer
        {
            get { return odometer; }
            set
            {
                // Assigning the current value disables saving and raises no change. A new value is
                // stored, announced and enables the save button, so re-reading an unchanged
                // odometer leaves nothing to save.
                if (value == odometer)
                {
                    IsSaveEnabled = false;
                    return;
                }
                odometer = value;
                OnPropertyChanged("Odometer");
                IsSaveEnabled = true;
            }
        }

        public bool IsVRNOdometerEnabled
        {
            get { return isVRNOdometerEnabled; }
            set
            {
                isVRNOdometerEnabled = value;
                OnPropertyChanged("IsVRNOdometerEnabled");
                // Also picks the odometer style from the application resources; both keys must
                // exist there, or the lookup fails.
                if (value)
                {
                    OdometerStyle = (Style)Application.Current.Resources["OdometerEnabledStyle"];
                }
                else
                {
                    OdometerStyle = (Style)Application.Current.Resources["OdometerDisabledStyle"];
                }
            }
        }
        public Style OdometerStyle
        {
            get { return odometerStyle; }
            set
            {
                odometerStyle = value;
                OnPropertyChanged("OdometerStyle");
            }
        }

        public bool IsSaveEnabled
        {
            get { return isSaveEnabled; }
            set
            {
                isSaveEnabled = value;
                if (value)
                {
                    // The odometer save button and the send button share the AddActivitySave
                    // styles.
                    SaveOdometerButtonStyle = (Style)Application.Current.Resources["AddActivitySaveEnableButton"];
                }
                else
                {
                    SaveOdometerButtonStyle = (Style)Application.Current.Resources["AddActivitySaveDisableButton"];
                }
                OnPropertyChanged("IsSaveEnabled");
            }
        }

        /// <summary>
        /// Replaced by ProcessVehicleCheckData, cleared before a search and after an upload, and
        /// set to null after an upload without photos, so readers must check for null.
        /// </summary>
        public ObservableCollection<VehicleCheckModel> VehicleCheckList
        {
            get { return vehicleCheckList; }
            set
            {
                if (value != vehicleCheckList)
                {
                    vehicleCheckList = value;
                    OnPropertyChanged("VehicleCheckList");
                }
            }
        }

        public Style AddCommentButtonStyle
        {
            get { return addCommentButtonStyle; }
            set
            {
                addCommentButtonStyle = value;
                OnPropertyChanged("AddCommentButtonStyle");
            }
        }


        public bool IsAddCommentEnabled
        {
            get { return isAddCommentEnabled; }
            set
            {
                isAddCommentEnabled = value;
                OnPropertyChanged("IsAddCommentEnabled");
                // Enabled by UpdateButtonStatus when at least one item has status 2, and disabled
                // after each upload.
                if (value)
                {
                    AddCommentButtonStyle = (Style)Application.Current.Resources["AddCommentbtnStyle"];
                }
                else
                {
                    AddCommentButtonStyle = (Style)Application.Current.Resources["AddCommentDisablebtnStyle"];
                }
            }
        }


        public Style SendChecklistButtonStyle
        {
            get { return sendChecklistButtonStyle; }
            set
            {
                if (value != sendChecklistButtonStyle)
                {
                    sendChecklistButtonStyle = value;
                    OnPropertyChanged("SendChecklistButtonStyle");
                }
            }
        }

        public bool IsSendChecklistEnabled
        {
            get { return isSendChecklistEnabled; }
            set
            {
                isSendChecklistEnabled = value;
                // Turned off at the start of every download and on only when the download produced
                // sections.
                if (value)
                {
                    SendChecklistButtonStyle = (Style)Application.Current.Resources["AddActivitySaveEnableButton"];
                }
                else
                {
                    SendChecklistButtonStyle = (Style)Application.Current.Resources["AddActivitySaveDisableButton"];
                }
                OnPropertyChanged("IsSendChecklistEnabled");
            }
        }

        public bool IsSaveButtonVisible
        {
            get { return isSaveButtonVisible; }
            set
            {
                isSaveButtonVisible = value;
                OnPropertyChanged("IsSaveButtonVisible");
            }
        }

        public Style SaveOdometerButtonStyle
        {
            get { return saveOdometerButtonStyle; }
            set
            {
                if (value != saveOdometerButtonStyle)
                {
                    saveOdometerButtonStyle = value;
                    OnPropertyChanged("SaveOdometerButtonStyle");
                }
            }
        }

        public bool IsSearchVisible
        {
            get { return isSearchVisible; }
            set
            {
                isSearchVisible = value;
                OnPropertyChanged("IsSearchVisible");
            }
        }

        public bool IsReadOnlySearchVisible
        {
            get { return isReadOnlySearchVisible; }
            set
            {
                // Read-only VRN display, shown instead of the search field while the VRN comes
                // from the tachograph.
                isReadOnlySearchVisible = value;
                OnPropertyChanged("IsReadOnlySearchVisible");
            }
        }
        #endregion

        #region Commands

        public ICommand InfoCommand => new Command(async () =>
        {
            // Shown as a popup over the current page through the Rg.Plugins.Popup navigation
            // extension.
            await Application.Current.MainPage.Navigation.PushPopupAsync(new VehicleCheckInfoPopup());
        });

        public ICommand SaveOdometerCommand => new Command(() =>
        {
            // Writes the same preference that the distance reply writes, then disables the button
            // until the value changes again.
            PreferencesUtil.VCNonZensavioOdometer = Odometer;
            IsSaveEnabled = false;
        });

        /// <summary>
        /// CanExecute flag for SearchVRNCommand. The command is cached in searchVRNCommand so that
        /// ChangeCanExecute reaches the button bound to it; the other commands are created anew on
        /// every read.
        /// </summary>
        bool IsSearchInProgress = true;
        Command searchVRNCommand;
        public ICommand SearchVRNCommand => searchVRNCommand ?? (searchVRNCommand = new Command(async () =>
        {
            // The button stays disabled for the whole search plus two seconds, so quick repeated
            // taps start one search. The old checklist is cleared first, the UI list on the main
            // thread.
            SetSearchVRNRunning(false);
            if ((VehicleData != null) && (VehicleData.VehicleCheckParamList != null))
            {
                VehicleData.VehicleCheckParamList.Clear();
            }

            if ((VehicleCheckList != null))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    VehicleCheckList.Clear();
                });
            }
            await SearchVRN().ConfigureAwait(false);

            await Task.Delay(2000);
            SetSearchVRNRunning(true);

        }, () => IsSearchInProgress));

        private void SetSearchVRNRunning(bool progress)
        {
            IsSearchInProgress = progress;
            (SearchVRNCommand as Command).ChangeCanExecute();
        }

        /// <summary>
        /// Flag guard: a tap during the upload, or in the two seconds after it, is ignored.
        /// </summary>
        bool IsCheckListSending = true;
        public ICommand SendChecklistCommand => new Command(async () =>
        {
            if (IsCheckListSending)
            {
                IsCheckListSending = false;
                await UploadVehicleCheckListAPIAsync().ConfigureAwait(false);
                await Task.Delay(2000);
                IsCheckListSending = true;
            }
        });

        public void UpdateButtonStatus()
        {
            try
            {
                // Called after an item's status changes. Add comment is enabled when any item has
                // status 2. Exceptions, for example with no VehicleData, are swallowed.
                var warnings = VehicleData.VehicleCheckParamList.Where(w => w.VehcileCheckPointStatus == 2);
                // The first call after a download restarts VehicleData.TimeStamp, so UploadTime
                // measures from the first answer rather than from the download.
                if (!IsTimeChangeRequired)
                {
                    IsTimeChangeRequired = true;
                    // Counts seconds from 1970-01-01 on the local clock, using the same
                    // calculation as the download and the upload.
                    TimeSpan span = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0));
                    VehicleData.TimeStamp = (long)span.TotalSeconds;
                }
                IsAddCommentEnabled = false;
                if ((warnings != null) && (warnings.Count() > 0))
                {
                    IsAddCommentEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }


        private async Task SearchVRN()
        {
            // Checks the connection, VRN and user token, then asks the server whether the VRN is
            // known.
            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
                return;
            }

            if (string.IsNullOrWhiteSpace(VRNText))
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_enter_valid_vrn"));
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

            if (string.IsNullOrWhiteSpace(App.UserInfo.token))
            {
                return;
            }


            object request = new
            {
                key = App.UserInfo.token,
                VRN = VRNText,
                ErrorMsg = string.Empty,
                Result = 0
            };

            ShowLoading(TranslateExtension.ProvideValue("vc_checklist_vrn_search"));
            Dictionary<string, object> apiResponse = await Task.Run(() => APIManager.VCSearchVRNAPI(request)).ConfigureAwait(false);

            HideLoading();

            if (apiResponse == null)
            {
                return;
            }
            if (!apiResponse.ContainsKey("ERROR"))
            {
                return;
            }
            var apiErrorModel = apiResponse["ERROR"] as TGError;
            if (apiErrorModel != null)
            {
                if (apiErrorModel.code != 0)
                {
                    // Error toasts from this request appear only when App.veiwModelNumber is 8; in
                    // every case the method ends.
                    if (App.veiwModelNumber == 8)
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("try_again_later"));
                    }
                    return;
                }
            }

            VehicleCheckRequestResponse model = null;
            if (apiResponse.ContainsKey("MODEL"))
            {
                model = apiResponse["MODEL"] as VehicleCheckRequestResponse;
            }

            if (model == null)
            {
                return;
            }

            // Result 1 clears IsChecklistDownloaded and forces a new checklist download; any other
            // Result shows the not-found message.
            if ((model.Result == 1))
            {
                IsChecklistDownloaded = false;
                GetVehicleCheckListAPIAsync();
            }
            else
            {
                TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("vc_vrn_not_found"), TranslateExtension.ProvideValue("vehiclecheck"));
            }
        }

        public async void GetVehicleCheckListAPIAsync()
        {
            // Sending stays disabled until this download produces sections, so an answer sheet
            // from an earlier VRN cannot be sent meanwhile.
            IsSendChecklistEnabled = false;
            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
                return;
            }

            if (string.IsNullOrWhiteSpace(VRNText))
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_please_enter_valid_vrn"));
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

            if (string.IsNullOrWhiteSpace(App.UserInfo.token))
            {
                return;
            }

            // Lets the first status change after this download restart the timestamp in
            // UpdateButtonStatus.
            IsTimeChangeRequired = false;
            object request = new
            {
                key = App.UserInfo.token,
                VRN = VRNText,
                Result = 0,
                ErrorMsg = string.Empty
            };

            ShowLoading(TranslateExtension.ProvideValue("vc_checklist_download"));
            Dictionary<string, object> apiResponse = await Task.Run(() => APIManager.VehicleCheckDownloadAPI(request));

            HideLoading();

            if (apiResponse == null)
            {
                return;
            }
            if (!apiResponse.ContainsKey("ERROR"))
            {
                return;
            }
            var apiErrorModel = apiResponse["ERROR"] as TGError;
            if (apiErrorModel != null)
            {
                if (apiErrorModel.code != 0)
                {
                    if (App.veiwModelNumber == 8)
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("download_failed"));
                    }
                    return;
                }
            }

            if (apiResponse.ContainsKey("MODEL"))
            {
                this.VehicleData = apiResponse["MODEL"] as VehicleCheckData;
            }

            if (VehicleData == null)
            {
                return;
            }

            // Stamps the download time; UpdateButtonStatus may move it to the first answer, and
            // the upload computes UploadTime from it.
            TimeSpan span = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0));
            VehicleData.TimeStamp = (long)span.TotalSeconds;

            // Result 0 builds the live sections; any other value shows the failure message and
            // leaves VehicleCheckList as it was.
            if (VehicleData.Result == 0)
            {
                ProcessVehicleCheckData(false);
            }
            else
            {
                TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("vc_checklist_download_failed"), TranslateExtension.ProvideValue("vehiclecheck"));
            }
            // Also reached after a failed Result, so a list still present from earlier re-enables
            // sending.
            if ((VehicleCheckList != null) && (VehicleCheckList.Count > 0))
            {
                IsChecklistDownloaded = true;
                IsSendChecklistEnabled = true;
            }
        }

        private async Task UploadVehicleCheckListAPIAsync()
        {
            // Builds the final record and sends it. Without a user, VehicleData or a checklist it
            // returns at once.
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo == null)
            {
                return;
            }

            if ((VehicleData == null) || (VehicleCheckList == null))
            {
                return;
            }

            VCImageUpload ImageUploadFirst = null;
            VCImageUpload ImageUploadSecond = null;
            // Parameters are flattened back from the sections, so the record carries each item's
            // current status and description.
            VehicleData.VehicleCheckParamList = VehicleCheckList.SelectMany(vc => vc.VehicleCheckParameterList).ToList();
            if (App.GpsLocation != null)
            {
                VehicleData.Latitude = App.GpsLocation.Latitude;
                VehicleData.Longitude = App.GpsLocation.Longitude;
            }
            // The photo count is rebuilt from zero, so repeated sends never add up earlier counts.
            VehicleData.ImageCount = 0;
            // Only photos with a file name are counted and uploaded, each tagged with the user
            // token.
            if (Image1 != null && !string.IsNullOrWhiteSpace(Image1.FileName))
            {
                VehicleData.ImageCount += 1;
                ImageUploadFirst = new VCImageUpload()
                {
                    Source = Image1.ImgSource,
                    Image = Image1.ImageBytes,
                    ImageName = Image1.FileName,
                    ImagePath = Image1.FilePath,
                    key = App.UserInfo.token,
                };
            }

            if (Image2 != null && !string.IsNullOrWhiteSpace(Image2.FileName))
            {
                VehicleData.ImageCount += 1;
                ImageUploadSecond = new VCImageUpload()
                {
                    Source = Image2.ImgSource,
                    Image = Image2.ImageBytes,
                    ImageName = Image2.FileName,
                    ImagePath = Image2.FilePath,
                    key = App.UserInfo.token,
                };
            }

            VehicleData.EpochTime = (long)(DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds;
            // Example: a timestamp of 1,000 s and a send at 1,300 s give an UploadTime of 300.
            VehicleData.UploadTime = VehicleData.EpochTime - VehicleData.TimeStamp;
            VehicleData.OdometerValue = Odometer;
            VehicleData.NoOfCheckPointParam = VehicleData.VehicleCheckParamList.Count;
            // Any item with status 2 marks the whole check as Warnings.
            VehicleData.VehicleCheckStatus = VehicleData.VehicleCheckParamList.Any(vc => vc.VehcileCheckPointStatus == 2) ? (int)VehicleCheckStatus.Warnings : (int)VehicleCheckStatus.NoWarnings;

            // The record is saved to preferences before the connection check, so with no
            // connection it stays stored and a saved toast is shown.
            SaveVehicleDataPreference(ImageUploadFirst, ImageUploadSecond);

            if (!await ConnectionHelper.IsConnected())
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_checklist_saved"));
                return;
            }

            ShowLoading(TranslateExtension.ProvideValue("vc_checklist_uploading"));
            Dictionary<string, object> apiResponse = await Task.Run(() => APIManager.VCUpdateCheckPointDataAPI(VehicleData)).ConfigureAwait(false);

            HideLoading();

            if (apiResponse == null)
            {
                return;
            }
            if (!apiResponse.ContainsKey("ERROR"))
            {
                return;
            }
            var apiErrorModel = apiResponse["ERROR"] as TGError;
            if (apiErrorModel != null)
            {
                if (apiErrorModel.code != 0)
                {
                    if (App.veiwModelNumber == 8)
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("try_again_later"));
                    }
                    return;
                }
            }

            VehicleCheckRequestResponse model = null;
            if (apiResponse.ContainsKey("MODEL"))
            {
                model = apiResponse["MODEL"] as VehicleCheckRequestResponse;
            }

            if (model == null)
            {
                return;
            }

            // Result 1 is success and supplies the VehicleCheckID that the photos need. On any
            // other result the saved copy in preferences is kept.
            if (model.Result != 1)
            {
                Utility.ToastLong(TranslateExtension.ProvideValue("vc_checklist_upload_failed"));
            }
            else
            {
                // Remove risk of infinite post
                PreferencesUtil.VehicleCheckData = string.Empty;
                // Without photos the upload is complete. The record is marked sent, the buttons
                // are disabled, each section's items are cleared and the list set to null, and the
                // method returns before the shared clean-up below.
                if (ImageUploadFirst == null && ImageUploadSecond == null)
                {
                    PreferencesUtil.VCLastSentDate = DateTime.Now;

                    Utility.ToastLong(TranslateExtension.ProvideValue("vc_checklist_upload_success"));
                    SendCheckList = true;
                    IsSendChecklistEnabled = false;
                    IsAddCommentEnabled = false;

                    if (VehicleCheckList != null)
                    {
                        foreach (var vehiclecheck in VehicleCheckList)
                        {
                            vehiclecheck.VehicleCheckParameterList?.Clear();
                        }
                        VehicleCheckList = null;
                    }
                    return;
                }

                // Each photo is compressed and sent separately after the record, tagged with the
                // returned VehicleCheckID.
                var images = new List<VCImageUpload>();
                var imageStatus = false;
                if (ImageUploadFirst != null)
                {
                    ImageUploadFirst.VehicleCheckID = model.VehicleCheckID;
                    images.Add(ImageUploadFirst);
                    ShowLoading(TranslateExtension.ProvideValue("vc_checklist_uploading"));
                    imageStatus = await DependencyService.Get<ICompressImageAndSend>().SendCompressImage(ImageUploadFirst).ConfigureAwait(false);
                }
                if (ImageUploadSecond != null)
                {
                    // imageStatus ends up true only if every photo sent has succeeded.
                    var firstStatus = (ImageUploadFirst == null) || imageStatus;
                    ImageUploadSecond.VehicleCheckID = model.VehicleCheckID;
                    images.Add(ImageUploadSecond);
                    imageStatus = await DependencyService.Get<ICompressImageAndSend>().SendCompressImage(ImageUploadSecond).ConfigureAwait(false) && firstStatus;
                }
                HideLoading();

                if (images != null)
                {
                    // The photo list is written to preferences again before the result is checked,
                    // so a failed photo upload stays stored.
                    PreferencesUtil.VehicleCheckImageData = JsonConvert.SerializeObject(images);
                }

                // Only when every photo succeeded are both stored copies cleared and the photo
                // slots set to null.
                if (!imageStatus)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("vc_checklist_upload_failed"));
                }
                else
                {
                    // Remove risk of infinite post

                    PreferencesUtil.VehicleCheckData = string.Empty;

                    PreferencesUtil.VehicleCheckImageData = string.Empty;


                    PreferencesUtil.VCLastSentDate = DateTime.Now;

                    Utility.ToastLong(TranslateExtension.ProvideValue("vc_checklist_upload_success"));
                    Image1 = Image2 = null;
                    SendCheckList = true;
                }
            }

            // Clean-up after photo uploads, success or not: the list is cleared on the main thread
            // and the send and comment buttons are disabled.
            if (VehicleCheckList != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    VehicleCheckList.Clear();
                });
            }
            IsSendChecklistEnabled = false;
            IsAddCommentEnabled = false;
        }

        public bool SendCheckList
        {
            get => sendCheckList;
            set
            {
                sendCheckList = value;
                OnPropertyChanged("SendCheckList");
            }
        }

        private void SaveVehicleDataPreference(VCImageUpload ImageUploadFirst, VCImageUpload ImageUploadSecond)
        {
            // Writes the record as JSON to preferences and sets VCLastSentDate. The photo JSON is
            // written only when at least one photo exists, so with no photos an earlier value is
            // left as it is.
            if (VehicleData != null)
            {
                PreferencesUtil.VehicleCheckData = JsonConvert.SerializeObject(VehicleData);
                PreferencesUtil.VCLastSentDate = DateTime.Now;
            }

            List<VCImageUpload> images = null;
            if (ImageUploadFirst != null)
            {
                if (images == null)
                {
                    images = new List<VCImageUpload>();
                }
                images.Add(ImageUploadFirst);
            }
            if (ImageUploadSecond != null)
            {
                if (images == null)
                {
                    images = new List<VCImageUpload>();
                }

                images.Add(ImageUploadSecond);
            }
            if (images != null)
            {
                PreferencesUtil.VehicleCheckImageData = JsonConvert.SerializeObject(images);
            }
        }

        private void ProcessVehicleCheckData(bool is_historical)
        {
            // Builds the live checklist from VehicleData. A null VehicleData shows the not-found
            // message, and an empty parameter list leaves the current lists untouched. Any
            // exception is logged.
            try
            {
                if (VehicleData == null)
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("vc_vrn_not_found"), TranslateExtension.ProvideValue("vehiclecheck"));
                    return;
                }

                if ((VehicleData.VehicleCheckParamList == null) || (VehicleData.VehicleCheckParamList.Count <= 0))
                {
                    return;
                }

                ObservableCollection<VehicleCheckModel> _vehicleCheckList = new ObservableCollection<VehicleCheckModel>();

                // Every item starts with status 1, so a fresh download carries no warnings until
                // the driver marks some.
                VehicleData.VehicleCheckParamList.ForEach(vc => vc.VehcileCheckPointStatus = 1);
                // Sorting by type ID makes equal IDs adjacent; consecutive equal IDs form one
                // collapsed section, as in ProcessVehicleCheckHistoricalData.
                VehicleData.VehicleCheckParamList = VehicleData.VehicleCheckParamList.OrderBy(p => p.VehicleCheckTypeID).ToList();

                int vcCategory = -1;
                VehicleCheckModel vcModel = null;
                foreach (VehicleCheckParameter vcparam in VehicleData.VehicleCheckParamList)
                {
                    if (vcCategory != vcparam.VehicleCheckTypeID)
                    {
                        vcCategory = vcparam.VehicleCheckTypeID;
                        vcModel = new VehicleCheckModel();
                        _vehicleCheckList.Add(vcModel);

                        vcModel.IsExpanded = false;
                        vcModel.HeaderText = vcparam.VehicleCheckType;
                        vcModel.VehicleCheckParameterList.Add(vcparam);
                    }
                    else
                    {
                        vcModel.VehicleCheckParameterList.Add(vcparam);
                    }
                }

                // is_historical picks the target list; the download passes false.
                if (is_historical)
                {
                    VehicleCheckHistoryList = _vehicleCheckList;
                }
                else
                {
                    VehicleCheckList = _vehicleCheckList;
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));
            }
        }

        public void Reset(VehicleCheckModel model)
        {
            // Same accordion toggle as ResetHistorical, applied to the live checklist.
            bool isExpanded = (model != null) && model.IsExpanded;
            if ((VehicleCheckList != null) && (model != null))
            {
                VehicleCheckList.ToList().ForEach(d => d.IsExpanded = false);
                int position = VehicleCheckList.ToList().FindIndex(d => d.HeaderText == model.HeaderText);
                if ((position >= 0) && (position < VehicleCheckList.Count))
                {
                    VehicleCheckList[position].IsExpanded = !isExpanded;
                }
            }
        }

        /// <summary>
        /// Overrides of base members that do no work for this screen.
        /// </summary>
        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
        #endregion
    }
}
