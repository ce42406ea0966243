/*
 * Runs the screens for finding, pairing and connecting a ZensaVio Bluetooth device, and receives
 * the client's callbacks once a session exists. When the page appears, InitMe either reconnects to
 * the device kept encrypted in preferences or scans and fills the paired and available lists.
 * Picking a device looks up its encrypted address in the local device table. A known device is
 * connected with its stored PIN; an unknown one replaces the current page with the PIN page, which
 * is bound to this same view model. Connecting only sends a ZensaVioConnectRequest message; the
 * session callbacks that follow save the device, start the serial-number command, and count failed
 * replies in shared App state.
 */
using System;
using System.Linq;
using DLToolkit.Forms.Controls;
using System.Windows.Input;
using TachoGraphApp.Localisation;
using Xamarin.Forms;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Messages;
using System.Threading.Tasks;
using TachoGraphApp.Utilities;
using TachoGraphApp.DependencyInterfaces;
using System.Collections.ObjectModel;
using TachoGraphApp.Models;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Interfaces;
using DTCOUtilities = TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Views.AppSupport;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Enum;
using TachoGraphApp.Services;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using System.Reactive.Linq;
using System.Reactive.Concurrency;

namespace TachoGraphApp.ViewModels.AppSupport
{
    /// <summary>
    /// Preserve(AllMembers) stops the Xamarin linker from removing members that are reached only
    /// through bindings or reflection.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ConnectZensavioViewModel : BaseViewModel, ZensaVioListener, IZensaVioFirmwareUpgradeCommand
    {
        /// <summary>
        /// should handle 3 page scenarios
        /// 1. First ZensaVio added
        /// 2. deviceBonded and connect
        /// 3. fails connection , do pair again and connect 
        /// </summary>
        public bool IsFromPairPage = false;
        /// <summary>
        /// Set to true by the ConnectionFailed and ConnectionLost callbacks, and IsConnectionFailed
        /// also by the wrong-PIN error path in Error.
        /// </summary>
        public bool IsConnectionLost,
            IsConnectionFailed;
        public bool disConnect = false;
        /// <summary>
        /// When true, CheckPreferencesConnectOrLoadDevices ignores the device saved in preferences
        /// and always scans.
        /// </summary>
        public bool slList = false;

        /// <summary>
        /// When true, InitMe skips the saved-device reconnect entirely and goes straight to
        /// LoadDevices.
        /// </summary>
        public bool IsConnectionFailedOrDeviceNotFound;

        private bool _pairedListVisibility;
        /// <summary>
        /// The list is replaced as a whole rather than edited in place, so the setter raises the
        /// change that rebinds the UI.
        /// </summary>
        public ObservableCollection<BluetoothDevicesModel> PairedDeviceLists
        {
            get
            {
                return _pairedDeviceLists;
            }
            set
            {
                _pairedDeviceLists = value;
                OnPropertyChanged("PairedDeviceLists");
            }
        }
        public bool PairedListVisibility
        {
            get
            {
                return _pairedListVisibility;
            }
            set
            {
                _pairedListVisibility = value;
                OnPropertyChanged("PairedListVisibility");
            }
        }

        private bool _availableListVisibility;
        /// <summary>
        /// Besides raising the change, the setter derives AvailableListVisibility from the new
        /// count, so it needs a non-null collection.
        /// </summary>
        public ObservableCollection<BluetoothDevicesModel> AvailableDeviceLists
        {
            get
            {
                return _availableDeviceLists;
            }
            set
            {
                _availableDeviceLists = value;

                if (AvailableDeviceLists.Count > 0)
                {
                    AvailableListVisibility = true;
                }
                else
                {
                    AvailableListVisibility = false;
                }

                OnPropertyChanged("AvailableDeviceLists");
            }
        }
        public bool AvailableListVisibility
        {
            get
            {
                return _availableListVisibility;
            }
            set
            {
                _availableListVisibility = value;
                OnPropertyChanged("AvailableListVisibility");
            }
        }

        private string _zensavioPIN;
        public string ZensavioPIN
        {
            get
            {
                return _zensavioPIN;
            }
            set
            {
                _zensavioPIN = value;
                OnPropertyChanged("ZensavioPIN");
            }
        }

        /// <summary>
        /// The button starts as the plain pair label; it switches to the connecting label on submit
        /// and back again on failure.
        /// </summary>
        private string _connectButtonText = TranslateExtension.ProvideValue("pairing_pair");
        public string ConnectButtonText
        {
            get
            {
                return _connectButtonText;
            }
            set
            {
                _connectButtonText = value;
                OnPropertyChanged("ConnectButtonText");
            }
        }

        /// <summary>
        /// Reads CurrentBluetoothDevice directly, so that device must be set before the pairing
        /// page binds to this property.
        /// </summary>
        public string PairingPageDeviceName
        {
            get {
                return CurrentBluetoothDevice.DeviceName;
            }
        }
        private string _pairingPageDeviceName = TranslateExtension.ProvideValue("pairing_pair");

        /// <summary>
        /// Holds the encrypted name, address and PIN exactly as they are written to the device
        /// table and to preferences.
        /// </summary>
        public BluetoothDevice CurrentDeviceFromDB
        {
            get;set;
        }

        /// <summary>
        /// The device being connected, in plain text; the stored PIN or the typed PIN is copied
        /// into it before connecting.
        /// </summary>
        public BluetoothDevicesModel CurrentBluetoothDevice
        {
            get;set;
        }

        /// <summary>
        /// Both arguments select what InitMe does. The subscription below handles the message that
        /// ends a successful connect flow.
        /// </summary>
        public ConnectZensavioViewModel(bool _slList,bool _IsConnectionFailedOrDeviceNotFound)
        {
            slList = _slList;
            IsConnectionFailedOrDeviceNotFound = _IsConnectionFailedOrDeviceNotFound;
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "HideLoadingAndPopToRoot");
            MessagingCenter
                .Subscribe<ZensaVioConnectResponse>(this, "HideLoadingAndPopToRoot", (root) =>
                {
                    // Background jobs are added only when periodic services are not running yet:
                    // an online connection adds the counter job, and a tachograph version of at
                    // least DTCO_2_2 adds the warning and card-check jobs.
                    if (!App.IsPeriodicServiceRunning)
                    {
                        bool startBackGroundService = false;
                        if(PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                        {
                            startBackGroundService = true;
                            BackgroundAggregatorService.Add(() => new PeriodicCallQUARIREXCounter());
                        }

                        if (PreferencesUtil.DTCOVersion >= DTCOUtilities.DTCOConstants.DTCO_2_2)
                        {
                            startBackGroundService = true;
                            BackgroundAggregatorService.Add(() => new PeriodicCallWarning());
                            BackgroundAggregatorService.Add(() => new PeriodicCallCardCheck());
                        }

                        // The service starts only when at least one job was added. With an offline
                        // connection and an older tachograph, nothing starts.
                        if(startBackGroundService)
                        {
                            ConsoleManager.WriteLine("Background Services started ");
                             BackgroundAggregatorService.StartBackgroundService();
                        }
                    }

                    HideLoading();

                    // The pop is not awaited, so the handler returns before navigation completes.
                    Application.Current.MainPage.Navigation.PopToRootAsync(true);
                });
        }

        /// <summary>
        /// Called each time the view appears. It resets both list flags and the button text, then
        /// either rescans (after a failed connect or no device found) or tries the saved device
        /// first.
        /// </summary>
        public async void InitMe()
        {
            // The session metadata singleton is fetched only once per view model instance.
            if (metaData == null)
            {
                metaData = SessionMetaData.GetInstance();
            }
            AvailableListVisibility = false;
            PairedListVisibility = false;

            ConnectButtonText = TranslateExtension.ProvideValue("pairing_pair");
            try
            {
                if(IsConnectionFailedOrDeviceNotFound)
                {
                    await LoadDevices();
                }
                else
                {
                    await CheckPreferencesConnectOrLoadDevices();

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reconnects without user input only when preferences hold a non-empty decrypted address
        /// and slList is false. In every other case it scans.
        /// </summary>
        private async Task CheckPreferencesConnectOrLoadDevices()
        {
          
            try
            {
                  if ((!string.IsNullOrEmpty(EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress))) && !slList)
                {
                    BluetoothDevice result = new BluetoothDevice
                    {
                        DeviceAddress = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress),
                        DevicePIN = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin),
                        DeviceName = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioName)
                    };

                    CurrentBluetoothDevice = new BluetoothDevicesModel(result.DeviceName, result.DeviceAddress, result.DevicePIN);
                    if (result != null)
                    {
                        // A connect is started only when no client exists yet. If a client already
                        // exists, nothing is shown and no scan runs.
                        if (App.SlClient == null)
                        {
                            var dependency = DependencyService.Get<IBluetoothDeviceScanning>();
                            // Bluetooth must be on before a connect is sent. If it is off, the
                            // user gets a message and no scan takes place.
                            if (dependency.IsBluetoothEnabled())
                            {
                                ShowLoading(TranslateExtension.ProvideValue("activity_indicator_zensavio_connecting"));
                                ConnectZensavioFromPair(CurrentBluetoothDevice);
                            }
                            else
                            {
                                Utility.ShowMessage(TranslateExtension.ProvideValue("zensavio_bluetooth_off"));
                            }
                        }
                    }
                    else
                    {
                        await LoadDevices();
                    }
                }
                else
                {
                    // There is no saved device, or a list was requested, so it falls back to
                    // scanning.
                    await LoadDevices();
                }
            }
            catch (Exception ex)
            {
            }
        
        }


        private ObservableCollection<BluetoothDevicesModel> _pairedDeviceLists;
        private ObservableCollection<BluetoothDevicesModel> _availableDeviceLists;
        /// <summary>
        /// Cleared when each session opens and set once a reply with a 16-character payload
        /// arrives. Until then, Receive treats every reply as a failed attempt.
        /// </summary>
        bool firstCommandReceive = false;


        /// <summary>
        /// On Android it scans for a fixed time and shows both discovered and paired devices. On
        /// other platforms it waits, then shows paired devices only. In both cases, finding no
        /// device at all leads to a purchase prompt.
        /// </summary>
        public async Task LoadDevices()
        {
            try
            {
                AvailableDeviceLists = new ObservableCollection<BluetoothDevicesModel>();
                PairedDeviceLists = new ObservableCollection<BluetoothDevicesModel>();

                if (Device.RuntimePlatform == Device.Android)
                {
                    App.IsDisconnectFromMenu = true;
                    ShowLoading(TranslateExtension.ProvideValue("activity_indicator_scanning_available_zensavio"));
                    
                    var dependency = DependencyService.Get<IBluetoothDeviceScanning>();
                    dependency.Init();
                    dependency.StartScanning();
                    // The scan runs for a fixed 12 seconds; both lists are read from the scanning
                    // service only after this window and before scanning stops.
                    await Task.Delay(12000);
                    AvailableDeviceLists = dependency.AvailableDevices;
                    PairedDeviceLists = dependency.PairedDevices;
                    dependency.StopScanning();

                    HideLoading();

                    if (AvailableDeviceLists.Count > 0)
                    {
                        AvailableListVisibility = true;
                    }
                    else
                    {
                        AvailableListVisibility = false;
                    }

                    if (PairedDeviceLists.Count > 0)
                    {
                        PairedListVisibility = true;
                    }
                    else
                    {
                        PairedListVisibility = false;
                    }

                    // Both lists empty means no device was seen at all, so the user is offered a
                    // purchase instead of a list.
                    if (AvailableDeviceLists.Count == 0 && PairedDeviceLists.Count == 0)
                    {
                        HideLoading();
                        if (await Utility.UserAction(TranslateExtension.ProvideValue("zensavio_not_found_purchase_popup_title"),
                            TranslateExtension.ProvideValue("zensavio_not_found_purchase_popup_message"),
                            TranslateExtension.ProvideValue("zensavio_not_found_purchase_popup_buynow"),
                            TranslateExtension.ProvideValue("cancel")))
                        {
                            var connected = await ConnectionHelper.IsConnected();

                            // Without internet, open popups are closed and a message is shown
                            // instead of starting the purchase.
                            if (!connected)
                            {
                                await Application.Current.MainPage.Navigation.PopAllPopupAsync(true);
                                Utility.ShowMessage(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
                                return;
                            }
                            Utility.BuyNowZensavio();
                        }
                    }
                }
                else
                {
                    ShowLoading(TranslateExtension.ProvideValue("activity_indicator_scanning_available_zensavio"));
                    // After a fixed 5-second wait only the paired list is loaded, and the
                    // available list stays hidden.
                    await Task.Delay(5000);
                    AvailableDeviceLists = new ObservableCollection<BluetoothDevicesModel>();
                    PairedDeviceLists = new ObservableCollection<BluetoothDevicesModel>();
                    AvailableListVisibility = false;
                    DependencyService.Get<IBluetoothDeviceScanning>().Init();
                    PairedDeviceLists = DependencyService.Get<IBluetoothDeviceScanning>().PairedDevices;
                    HideLoading();

                    if (PairedDeviceLists.Count > 0)
                    {
                        PairedListVisibility = true;
                    }

                    // With no paired device, a purchase popup is pushed rather than the confirm
                    // dialog used on Android.
                    if (PairedDeviceLists.Count == 0)
                    {
                        HideLoading();
                        var sp = new ZensaVioPurchasePopup();
                        await Application.Current.MainPage.Navigation.PushPopupAsync(sp);
                    }
                }             
            }
            catch (Exception ex)
            {
                // Any failure during scanning still removes the loading indicator, so the screen
                // is not left blocked.
                HideLoading();
            }
        }

        public ICommand RefreshDeviceListCommand
        {
            get
            {
                // Builds a new command on every get; each run rescans from scratch.
                return new Xamarin.Forms.Command(async () => {
                    await LoadDevices();
                });
            }
        }


        private ICommand _connectZensavioFromPairCommand;

        /// <summary>
        /// from Pair page on Connect
        /// </summary>
        public ICommand ConnectZensavioFromPairCommand
        {
            get
            {
                // The command is created once and cached, so ChangeCanExecute in EnablePairCommand
                // reaches the same instance the page is bound to.
                return _connectZensavioFromPairCommand ?? (_connectZensavioFromPairCommand = new Xamarin.Forms.Command(async (command) =>
                {
                    // The button stays disabled while the PIN is checked and for 2 seconds
                    // afterwards, whatever the outcome, which keeps repeated taps from sending
                    // several connect requests.
                    EnablePairCommand(false);
                    if (string.IsNullOrEmpty(ZensavioPIN))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("pleaseenterthebluetoothpassword"));
                    }
                    else if (!string.IsNullOrEmpty(ZensavioPIN) && ZensavioPIN.Length < 6)
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("pincannotbeempty"));
                    }
                    else
                    {
                        CurrentBluetoothDevice.DevicePIN = ZensavioPIN;
                        ConnectButtonText = TranslateExtension.ProvideValue("pairing_pair_connecting");
                        ConnectZensavioFromPair(CurrentBluetoothDevice);
                    }
                    await Task.Delay(2000);
                    EnablePairCommand(true);
                },
                (command) =>
                {
                    // CanExecute reads the flag that EnablePairCommand sets.
                    return IsCommandEnabled;
                }
                ));


            }
        }



        private bool IsCommandEnabled = true;

        /// <summary>
        /// Stores the enabled flag and then re-queries CanExecute on the main thread, because bound
        /// buttons must be updated from the UI thread.
        /// </summary>
        private void EnablePairCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() => {
                (this.ConnectZensavioFromPairCommand as Command).ChangeCanExecute();
            });
        }

        public ICommand CancelFromPairCommand
        {
            get
            {
                // Inserts a fresh device list page below the current page and then pops, so the
                // pairing page is replaced instead of being stacked on top.
                return new Xamarin.Forms.Command(() => {
                    Device.BeginInvokeOnMainThread(async () => {
                        var page = new ConnectZensavioView();

                        var currentPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
                        Application.Current.MainPage.Navigation.InsertPageBefore(page, currentPage);
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                    });
                });
            }
        }

        public ICommand CheckPINAndConnectCommand
        {
            get
            {
                return new Xamarin.Forms.Command<BluetoothDevicesModel>(async (device) =>
                {

                    // A tap does nothing while a client already exists.
                    if (App.SlClient == null)
                    {
                        await CheckAndConnectZensaVio(device);
                    }
                });
            }
        }

        /// <summary>
        /// The device table is keyed by encrypted values, so the address is encrypted before the
        /// lookup. A device with no record is sent to the PIN page; a known device is decrypted and
        /// connected with its stored PIN.
        /// </summary>
        private async Task CheckAndConnectZensaVio(BluetoothDevicesModel device)
        {
            try
            {
                if (device == null) return;
                CurrentBluetoothDevice = device;
                BluetoothDevice result = await BluetoothDeviceDB.GetRecordAsync(EncryptionUtility.Encrypt(device.DeviceAddress));

                if (result == null)
                {
                    // Marks that the PIN page is shown. Swapping the top page for
                    // PairingSmarlinkView keeps the stack depth the same.
                    IsFromPairPage = true;
                    var page = Application.Current.MainPage.Navigation.NavigationStack.Last();
                    Application.Current.MainPage.Navigation.InsertPageBefore(new PairingSmarlinkView(this), page);
                    await Application.Current.MainPage.Navigation.PopAsync(true);

                }
                else
                {
                    CurrentBluetoothDevice = DecyptToCurrentDeviceFromDB(result);
                    ConnectZensavioFromPair(CurrentBluetoothDevice);
                }
            }
            catch (Exception ex)
            {

            }
        }

        public ICommand PairDeviceCommand
        {
            get
            {
                // Pairs a device chosen from the available list, waits for the bond, then reuses
                // the normal connect path.
                return new Xamarin.Forms.Command<BluetoothDevicesModel>(async (device) =>
                {
                    try
                    {
                        if (device == null) return;
                        BluetoothDevice result = await BluetoothDeviceDB.GetRecordAsync(EncryptionUtility.Encrypt(device.DeviceAddress));
                        //if result found delete
                        if (result != null)
                        {
                            await BluetoothDeviceDB.DeleteRecordAsync(result);
                        }

                        // If the bond request is rejected, the device's switch in the list is
                        // turned back off.
                        if (!DependencyService.Get<IBluetoothDeviceScanning>().PairDevice(device))
                        {
                            Utility.ShowMessage(TranslateExtension.ProvideValue("unable_create_bond_Zensavio"));
                            ResetToggledDevice(device.DeviceAddress);
                            return;
                        }

                        // Polls the pairing state every 500 ms for up to 20 tries, which is about
                        // 10 seconds, and stops at the first check that reports the device as
                        // paired.
                        var parining_count = 0;
                        Utility.ShowLoading(TranslateExtension.ProvideValue("please_wait_create_bond_Zensavio"));
                        bool isSuccessfull = false;
                        do
                        {
                            await Task.Delay(500);
                            parining_count++;
                            if (DependencyService.Get<IBluetoothDeviceScanning>().IsDevicePaired(device.DeviceAddress))
                            {
                                isSuccessfull = true;
                                break;
                            }
                        } while (parining_count != 20);

                        Utility.HideLoading();

                        if (!isSuccessfull)
                        {
                            Utility.ShowMessage(TranslateExtension.ProvideValue("unable_create_bond_Zensavio"));
                            ResetToggledDevice(device.DeviceAddress);
                            return;
                        }

                        CurrentBluetoothDevice = device;

                        // The available-list flag is recomputed after pairing, from the current
                        // count.
                        if (AvailableDeviceLists.Count > 0)
                        {
                            AvailableListVisibility = true;
                        }
                        else
                        {
                            AvailableListVisibility = false;
                        }

                        // The connect follows only when no client exists. Because the record was
                        // deleted earlier, it normally ends on the PIN page.
                        if (App.SlClient == null)
                        {                            
                            await CheckAndConnectZensaVio(device);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }

        }

        /// <summary>
        /// Turns off the switch of the first available device whose address matches, ignoring case.
        /// A blank address or no match changes nothing.
        /// </summary>
        private void ResetToggledDevice(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return;

            BluetoothDevicesModel toReset = AvailableDeviceLists.Where(p => p.DeviceAddress.Equals(address, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (toReset != null)
            {
                toReset.IsSwitchedToggled = false;
            }
        }

        /// <summary>
        /// Builds a plain-text model from a stored record by decrypting each of the three fields.
        /// </summary>
        private BluetoothDevicesModel DecyptToCurrentDeviceFromDB(BluetoothDevice result)
        {
            return new BluetoothDevicesModel(EncryptionUtility.Decrypt(result.DeviceName),
                                             EncryptionUtility.Decrypt(result.DeviceAddress),
                                             EncryptionUtility.Decrypt(result.DevicePIN));
        }


        /// <summary>
        /// Does not connect by itself: it posts a ZensaVioConnectRequest carrying the name, address
        /// and PIN, and the receiver of that message does the connecting. Listener callbacks then
        /// report the outcome.
        /// </summary>
        private void ConnectZensavioFromPair(BluetoothDevicesModel result)
        {
            try
            {
                MessagingCenter.Send(new ZensaVioConnectRequest
                {
                    Name = result.DeviceName,
                    SLAddr = result.DeviceAddress,
                    SLPin = result.DevicePIN
                }, "ZensaVioConnectRequest");
              
                ShowLoading(TranslateExtension.ProvideValue("activity_indicator_zensavio_connecting"));
            }
            catch (Exception)
            {
                // If sending fails, the button goes back to the pair label so the user can try
                // again.
                ConnectButtonText = TranslateExtension.ProvideValue("pairing_pair"); 
            }
        }


        /// <summary>
        /// Runs from SessionOpened without being awaited. A PIN typed on the pairing page takes
        /// priority over the PIN already held in the device model.
        /// </summary>
        private async void AddZensavioToDB()
        {
            if (CurrentBluetoothDevice == null) return;

            try
            {
                if (!string.IsNullOrEmpty(ZensavioPIN))
                {
                    CurrentDeviceFromDB = new BluetoothDevice
                    {
                        DeviceAddress = EncryptionUtility.Encrypt(CurrentBluetoothDevice.DeviceAddress),
                        DeviceName = EncryptionUtility.Encrypt(CurrentBluetoothDevice.DeviceName),
                        DevicePIN = EncryptionUtility.Encrypt(ZensavioPIN)
                    };
                }
                else
                {
                    CurrentDeviceFromDB = new BluetoothDevice
                    {
                        DeviceAddress = EncryptionUtility.Encrypt(CurrentBluetoothDevice.DeviceAddress),
                        DeviceName = EncryptionUtility.Encrypt(CurrentBluetoothDevice.DeviceName),
                        DevicePIN = EncryptionUtility.Encrypt(CurrentBluetoothDevice.DevicePIN)
                    };
                }

                // The record is stored only when all three encrypted fields are non-empty.
                if (!String.IsNullOrEmpty(CurrentDeviceFromDB.DevicePIN) && !String.IsNullOrEmpty(CurrentDeviceFromDB.DeviceAddress) && !String.IsNullOrEmpty(CurrentDeviceFromDB.DeviceName))
                {
                    var result = await BluetoothDeviceDB.InsertRecordAsync(CurrentDeviceFromDB);

                    // Preferences are updated only after a successful insert, and they are what
                    // CheckPreferencesConnectOrLoadDevices reads on the next start to reconnect
                    // automatically.
                    if (result > 0)
                    {

                        PreferencesUtil.ZensaVioAddress = CurrentDeviceFromDB.DeviceAddress;
                        PreferencesUtil.ZensaVioName = CurrentDeviceFromDB.DeviceName;
                        PreferencesUtil.ZensaVioPin = CurrentDeviceFromDB.DevicePIN;
                    }

                    ConsoleManager.WriteLine("Device Insert: " + CurrentDeviceFromDB.DeviceName);
                }
            }
            catch (Exception ex) { }

        }



        /// <summary>
        /// Detaches this listener first, so no further client callbacks reach this view model, then
        /// hides loading and returns to the root page on the main thread.
        /// </summary>
        public void HideLoadingAndPopToRoot()
        {
            if (App.SlClient != null)
            {
                App.SlClient.RemoveZensaVioListener(this);
            }

            Device.BeginInvokeOnMainThread(async () => {

                HideLoading();

                await Application.Current.MainPage.Navigation.PopToRootAsync(true);
            });
        }

        public void Busy(ZensaVioClient p0, ZensaVioMessage p1)
        {
            HideLoading();
            ConsoleManager.WriteLine("Busy");
        }

        public void ConnectionEstablished(ZensaVioClient p0)
        {
            ConsoleManager.WriteLine("ConnectionEstablished");
        }

        /// <summary>
        /// Saves the device and marks it connected, then clears firstCommandReceive for the new
        /// session. A NULL reply mode defaults to SEQMODE, which starts the serial-number command;
        /// any other mode returns to the root page.
        /// </summary>
        public void SessionOpened(ZensaVioClient p0, int p1)
        {
            ConsoleManager.WriteLine("SessionOpened RMode : " + App.RMode);
            AddZensavioToDB();
            UpdateZensavioIcon(true);

            firstCommandReceive = false;
            if (App.RMode == ReplyMode.NULL)
            {
                App.RMode = ReplyMode.SEQMODE;
            }

            if (App.RMode == ReplyMode.SEQMODE)
            {
                StartConfigSerialNumberCommand();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => {
                    Application.Current.MainPage.Navigation.PopToRootAsync();
                });
            }
            PreferencesUtil.LastConnectionTime = DateTime.Now;
        }


        /// <summary>
        /// Resets both reply modes, so the next session opens in SEQMODE.
        /// </summary>
        public void SessionClosed(ZensaVioClient p0)
        {
           ConsoleManager.WriteLine("SessionClosed");

            App.RMode = ReplyMode.SEQMODE;
            App.LastMode = ReplyMode.NULL;

            HideLoading();

            UpdateZensavioIcon(false);
        }



        /// <summary>
        /// All handling runs on the main thread. The payload decides between three cases: a retry
        /// before the first valid reply, a resend after a 7E reply, or passing the data to the base
        /// handler.
        /// </summary>
        public void Receive(ZensaVioClient p0, ZensaVioMessage msg)
        {
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    var result_message = msg.ToHexString();

                    string ReplyData = result_message.ToString();
                    // Drops the first 10 and the last 2 hex characters. For example, a
                    // 28-character string gives a 16-character payload. A string shorter than 12
                    // characters makes Substring throw, which leads to the catch path.
                    ReplyData = ReplyData.Substring(10, ReplyData.Length - 10 - 2);
                    ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + ReplyData + " firstCommandReceive " + firstCommandReceive);

                    int iface = msg.GetInterface();

                    // Only a 16-character payload counts as the first valid reply of a session; it
                    // also clears the shared retry count.
                    if (!firstCommandReceive && (ReplyData.Length == 16))
                    {
                        App.retryCount = 0;
                        firstCommandReceive = true; 
                    }

                    if (!firstCommandReceive)
                    {
                        // Each reply before the first valid one adds a retry. On the fourth, the
                        // count resets, IsReconnect is set and the session is force-closed;
                        // otherwise the start command is sent again after 1 second.
                        App.retryCount = App.retryCount + 1;
                        if (App.retryCount > 3)
                        {
                            App.retryCount = 0;
                            App.IsReconnect = true;
                            App.SlClient.ForceCloseSession();
                        }
                        else
                        {
                            ConsoleManager.WriteLine("Wait for 1 sec...");
                            await Task.Delay(1000).ContinueWith(t =>
                            {
                                if (App.RMode == ReplyMode.NULL)
                                {
                                    App.RMode = ReplyMode.SEQMODE;
                                }

                                if (App.RMode == ReplyMode.SEQMODE)
                                {
                                    StartConfigSerialNumberCommand();
                                }
                                else
                                {
                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                                        Application.Current.MainPage.Navigation.PopToRootAsync();
                                    });
                                }

                            }).ConfigureAwait(false);
                        }
                    }
                    else if (ReplyData.Equals("7E"))
                    {
                        // A 7E reply uses the same counter: up to three times the last command
                        // stored in CommandResend is sent again, and the fourth forces the session
                        // closed.
                        App.retryCount = App.retryCount + 1;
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
                        // A normal reply clears the retry count and is passed to the base handler,
                        // tagged with this view model.
                        App.retryCount = 0;
                        OnBaseReceive(iface, ReplyData, VIEW_MODEL.CONNECT_SMART_LINK_VIEW_MODEL);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while handling a reply resets the view model number and the
                    // sequence number, then leaves the connect flow.
                    App.veiwModelNumber = 2;
                    seq_no = 0;
                    HideLoadingAndPopToRoot();
                }
            });
        }


        public void ConnectionFailed(ZensaVioClient p0)
        {
            ConsoleManager.WriteLine("ConnectionFailed");
            IsConnectionFailed = true;
            HideLoading();
        }


        public void ConnectionLost(ZensaVioClient p0)
        {
            ConsoleManager.WriteLine("ConnectionLost");
            IsConnectionLost = true;
            HideLoading();
        }

        public void Error(ZensaVioClient client, ZensaVioError error)
        {
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", error.Code));
            // Code -13 is handled as a wrong PIN, but only while a client exists. It shows a
            // toast, flags the failure, restores the button text and sends the stop message. Every
            // other code is passed to the base error handler.
            if (error.Code == -13)
            {
                if (App.SlClient != null)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("bluetooth_dlg_wrong_pin"));
                    IsConnectionFailed = true;
                    ConnectButtonText = TranslateExtension.ProvideValue("pairing_pair");
                    MessagingCenter.Send(new StopZensaVioTaskMessage(), "StopZensaVioTaskMessage");
                }

            }
            else
            {
                base.OnBaseError(client, error);
            }
        }

        /// <summary>
        /// Both overrides are empty; this view model does no periodic fetching of its own.
        /// </summary>
        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
