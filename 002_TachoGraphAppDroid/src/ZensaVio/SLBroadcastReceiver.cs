/*
 * Drives Bluetooth discovery and automatic reconnection for a saved device, reacting to ACL
 * disconnect, device-found and discovery start/finish broadcasts. A disconnect from the saved
 * address unbinds the client service and starts discovery. Found devices either fill the selection
 * list or, during reconnect, trigger a bind to ZensaVioService. When discovery finishes without a
 * match, it restarts at once or, after 40 seconds, waits through up to three growing delays. The
 * fourth pass gives up and opens ConnectZensavioView. The static fields and the App flags hold the
 * reconnect state across broadcasts, so the handlers depend on each other's updates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using TachoGraphApp.Droid.DependencyImplement;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Views.AppSupport;

#pragma warning disable XA4212 // Receiver attemps to access non-existent android.app.Activity
namespace TachoGraphApp.Droid.ZensaVio
{
    /// <summary>
    /// Receives Bluetooth broadcasts and keeps the reconnect attempt state in static fields, so the
    /// values persist across OnReceive calls.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SLBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Number of 40-second discovery windows that ended without finding the saved device; 1 to
        /// 3 choose a wait delay and 4 ends automatic reconnection.
        /// </summary>
        public static int startDiscoveryCount = 0;
        /// <summary>
        /// Start of the current discovery window, reset on disconnect and after each delayed
        /// restart; the finished handler measures elapsed seconds from it.
        /// </summary>
        public static DateTime startDiscoveryDate = DateTime.Now;
        /// <summary>
        /// Set once the saved bonded device is found during reconnect, so the discovery-finished
        /// handler does not restart discovery.
        /// </summary>
        public static bool IsDiscovered;
        /// <summary>
        /// Kept in an instance field so a model loaded or created on one pass can be reused if the
        /// stored preference is empty later.
        /// </summary>
        ReconnectModel reconnectModel;

        /// <summary>
        /// OnReceive is async void, so everything after an await runs after Android has already
        /// seen the method return.
        /// </summary>
        public override async void OnReceive(Context context, Intent intent)
        {
            // May be null for adapter-level actions such as discovery started or finished, which
            // carry no device extra.
            var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
            switch (intent.Action)
            {
                case BluetoothDevice.ActionAclDisconnected:
                    // Skipped while the device list screen is open or when the user disconnected
                    // from the menu, so only unexpected link drops start a reconnect.
                    if (!App.IsZensaVioList && !App.IsDisconnectFromMenu)
                    {
                        if (device == null)
                            break;
                        // The saved address is stored encrypted and is decrypted before being
                        // compared with the broadcast device, ignoring case.
                        string zensaVioAddress = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress);
                        if (string.IsNullOrWhiteSpace(zensaVioAddress))
                            break;

                        if (device.Address.Equals(zensaVioAddress, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A non-null client means the service is still bound; unbinding first
                            // and marking the connection unbound keeps a later BindService from
                            // pairing with a stale binding.
                            if (App.SlClient != null)
                            {
                                ConsoleManager.WriteLine($" ZensaVioManager - ActionAclDisconnected - UnbindService");
                                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.UnbindService(MainActivity.serviceConnection);
                                (MainActivity.serviceConnection as SLServiceConnection).IsServiceBonded = false;
                            }
                            // A one-second pause lets the unbind and link teardown settle before
                            // the adapter is checked and discovery starts.
                            await Task.Delay(1000);
                            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                                BluetoothAdapter.DefaultAdapter.Enable();
                            // If Enable has not taken effect yet, the reconnect is not started on
                            // this broadcast.
                            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                                break;
                            // Starts a fresh reconnect cycle: flag on, not yet found, window
                            // starting now, and no failed windows counted.
                            App.IsReconnect = true;
                            IsDiscovered = false;
                            startDiscoveryDate = DateTime.Now;
                            startDiscoveryCount = 0;
                            ConsoleManager.WriteLine("Disconnect - Start Discovery Date : " + startDiscoveryDate.ToString("MM/dd/yyyy HH:mm:ss"));
                            BluetoothAdapter.DefaultAdapter.StartDiscovery();
                        }


                    }
                    break;
                // Devices found while no client exists serve two purposes: filling the selection
                // list or finding the saved device during reconnect.
                case BluetoothDevice.ActionFound:

                    ConsoleManager.WriteLine("SLBroadcastReceiver -Action found");
                    if (App.SlClient == null)
                    {
                        if (App.IsZensaVioList && App.SlClient == null)
                        {
                            // Only unbonded devices whose lowercase name contains the product
                            // constant are offered in the list.
                            if (device.BondState != Bond.Bonded && device != null && !string.IsNullOrEmpty(device.Name) && !string.IsNullOrEmpty(device?.Address))
                            {
                                if (device.Name.ToLower().Contains(ZensaVioConstatnts.ZensavioBluetoothDeviceNameContains))
                                {

                                    DroidBluetooth.UpdateAvailableDeviceList(new BluetoothDevicesModel(device.Name, device.Address));
                                    break;
                                }
                            }
                        }
                        else if (App.IsReconnect)
                        {

                            // A return here ends handling without reaching the trailing break,
                            // which has the same effect.
                            if (App.IsDisconnectFromMenu)
                                return;

                            if (device == null)
                                return;

                            string zensaVioAddress = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress);
                            if (string.IsNullOrWhiteSpace(zensaVioAddress))
                            {
                                return;
                            }
                            ConsoleManager.WriteLine("BOND STATE: " + device.BondState.ToString());
                            // Reconnect requires the device to be bonded and to match the
                            // decrypted saved address.
                            if (device.BondState == Bond.Bonded && device.Address.Equals(zensaVioAddress, StringComparison.InvariantCultureIgnoreCase))
                            {

                                // Success clears the failure counter, and IsDiscovered stops the
                                // finished handler from restarting discovery after the cancel
                                // below.
                                startDiscoveryCount = 0;
                                if (BluetoothAdapter.DefaultAdapter.IsEnabled)
                                {
                                    IsDiscovered = true;
                                    BluetoothAdapter.DefaultAdapter.CancelDiscovery();

                                    // The discovery service is stopped here because the saved
                                    // device has been found.
                                    Intent discoveryService = new Intent(Application.Context, typeof(BTDiscoveryService));
                                    Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StopService(discoveryService);
                                }

                                ConsoleManager.WriteLine("SLBroadcastReceiver - Reconnecting to device: " + device.Address);
                                if (App.SlClient == null)
                                {
                                    // The address and decrypted PIN go to ZensaVioService as the
                                    // SLAddr and SLPin extras, and the service is created on
                                    // demand through BindService.
                                    string pin = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin);

                                    // A connection object is created if MainActivity has none, so
                                    // BindService has a callback target.
                                    if (MainActivity.serviceConnection == null)
                                    {
                                        MainActivity.serviceConnection = new SLServiceConnection(Application.Context);
                                    }


                                    // Any exception from binding is caught and ignored, so the
                                    // receiver keeps handling later broadcasts.
                                    try
                                    {
                                        Intent broadcastIntent = new Intent(Application.Context, typeof(ZensaVioService));
                                        broadcastIntent.PutExtra("SLAddr", zensaVioAddress);
                                        broadcastIntent.PutExtra("SLPin", pin);
                                        Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.BindService(
                                            broadcastIntent,
                                            MainActivity.serviceConnection, Bind.AutoCreate | Bind.AdjustWithActivity);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                }
                            }
                        }
                    }
                    break;
                case BluetoothAdapter.ActionDiscoveryStarted:
                    ConsoleManager.WriteLine("SLBroadcastReceiver -Action discovery started");
                    break;
                case BluetoothAdapter.ActionDiscoveryFinished:
                    ConsoleManager.WriteLine("SLBroadcastReceiver -Action discovery finished");
                    // Discovery is only restarted during reconnect when no client exists, the list
                    // screen is closed and the user has not disconnected from the menu.
                    if (App.SlClient == null)
                    {
                        if (App.IsReconnect)
                        {
                            if (!App.IsZensaVioList)
                            {
                                if (App.IsDisconnectFromMenu)
                                    return;

                                if (!IsDiscovered)
                                {
                                    if (App.IsReconnect)
                                    {
                                        // A window shorter than 40 seconds falls through to an
                                        // immediate restart; once 40 seconds have passed, the
                                        // window counts as a failure and a delay is chosen.
                                        if ((DateTime.Now - startDiscoveryDate).TotalSeconds >= 40)
                                        {
                                            startDiscoveryCount++;

                                            // Delays come from a stored JSON ReconnectModel; if
                                            // none is stored or readable, defaults of 45 seconds,
                                            // 1 minute and 2 minutes are saved and used.
                                            string strReconnectModel = PreferencesUtil.ReconnectModel;
                                            if (!string.IsNullOrWhiteSpace(strReconnectModel))
                                            {
                                                reconnectModel = Newtonsoft.Json.JsonConvert.DeserializeObject<ReconnectModel>(strReconnectModel);
                                            }
                                            if (reconnectModel == null)
                                            {
                                                reconnectModel = new ReconnectModel
                                                {
                                                    Reconnect_First = TimeSpan.FromSeconds(45),
                                                    Reconnect_Second = TimeSpan.FromMinutes(1),
                                                    Reconnect_Third = TimeSpan.FromMinutes(2)
                                                };

                                                PreferencesUtil.ReconnectModel = Newtonsoft.Json.JsonConvert.SerializeObject(reconnectModel);
                                            }

                                            // Example: disconnect at t=0; the first finish at or
                                            // after 40s sets count 1 and waits 45s, then restarts
                                            // and resets the window. Later failed windows wait 1
                                            // minute, then 2 minutes, and the fourth gives up.
                                            switch (startDiscoveryCount)
                                            {
                                                case 1:
                                                    var delayTimespan=reconnectModel.Reconnect_First;
                                                    ConsoleManager.WriteLine("WaitAndStartDiscoveryDevice - before delay : " + startDiscoveryDate.ToString());
                                                    await WaitAndStartDiscoveryDevice(delayTimespan);
                                                    break;
                                                case 2:
                                                    var delayTimespan2 = reconnectModel.Reconnect_Second;
                                                    ConsoleManager.WriteLine("WaitAndStartDiscoveryDevice - before delay : " + startDiscoveryDate.ToString());
                                                    await WaitAndStartDiscoveryDevice(delayTimespan2);
                                                    break;
                                                case 3:
                                                    var delayTimespan3 = reconnectModel.Reconnect_Third;
                                                    ConsoleManager.WriteLine("WaitAndStartDiscoveryDevice - before delay : " + startDiscoveryDate.ToString());
                                                    await WaitAndStartDiscoveryDevice(delayTimespan3);
                                                    break;
                                                // Giving up clears the reconnect flag and counter
                                                // and sends the user to manual connection.
                                                case 4:
                                                    App.IsReconnect = false;
                                                    startDiscoveryCount = 0;
                                                    ConsoleManager.WriteLine("Manual connect from zensavio list : " + IsDiscovered.ToString());
                                                    App.veiwModelNumber = 1;
                                                    // Navigation runs on the UI thread because this
                                                    // handler may continue on another thread after
                                                    // awaits.
                                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                                                    {
                                                        if (App.Current.MainPage.Navigation.NavigationStack.Count > 0)
                                                        {
                                                            // If ConnectZensavioView is already on top, a new
                                                            // instance is inserted beneath it and the old one
                                                            // popped, replacing it without stacking duplicates.
                                                            if (App.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(ConnectZensavioView))
                                                                await App.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(true, true));
                                                            else
                                                            {
                                                                App.Current.MainPage.Navigation.InsertPageBefore(new ConnectZensavioView(true, true), App.Current.MainPage.Navigation.NavigationStack.Last());
                                                                await App.Current.MainPage.Navigation.PopAsync();
                                                            }
                                                        }
                                                        else

                                                            await App.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(true, true));
                                                    });
                                                    break;
                                            }
                                            // Each branch either restarts discovery itself after
                                            // its delay or ends reconnection, so the immediate
                                            // restart below is skipped.
                                            return;

                                        }
                                    }


                                    // Inside the 40-second window discovery is simply started
                                    // again, enabling the adapter first if needed.
                                    if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                                        BluetoothAdapter.DefaultAdapter.Enable();
                                    if (BluetoothAdapter.DefaultAdapter.IsEnabled)
                                        BluetoothAdapter.DefaultAdapter.StartDiscovery();
                                }



                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// StartDiscovery runs first and the window start is stamped after it, so the next
        /// 40-second check measures from the restart and not from before the delay.
        /// </summary>
        public async Task WaitAndStartDiscoveryDevice(TimeSpan span)
        {
            ConsoleManager.WriteLine("SLBroadcastReceiver - Delay" + span.ToString());
            await Task.Delay(span);
            BluetoothAdapter.DefaultAdapter.StartDiscovery();
            startDiscoveryDate = DateTime.Now;
        }
    }
}
#pragma warning restore XA4212 // Receiver attemps to access non-existent android.app.Activity
