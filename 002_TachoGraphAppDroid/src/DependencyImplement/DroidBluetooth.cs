/*
 * Android side of the Bluetooth scanning service, registered with Xamarin's DependencyService. The
 * constructor binds the static UpdateAvailableDeviceList delegate to this instance, so discovered
 * units can be pushed into AvailableDevices without duplicate addresses. Init must run before
 * PairedDevices is read, because until then that collection is null. Discovery is started and
 * cancelled through the adapter held by BluetoothDeviceReceiver, and PairDevice cancels discovery
 * before it asks for a bond. The methods that touch discovery, bonding, collections and settings
 * screens swallow exceptions, while the enable, disable and paired checks do not catch them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Droid;
using TachoGraphApp.Droid.DependencyImplement;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities.ZensavioUtilities;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.DroidBluetooth))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    /// <summary>
    /// Lists bonded units whose lower-cased name contains ZensavioBluetoothDeviceNameContains,
    /// collects discovered units and starts pairing.
    /// </summary>
    public class DroidBluetooth : IBluetoothDeviceScanning
    {
        /// <summary>
        /// Static, so each new DroidBluetooth replaces it and only the most recently constructed
        /// instance receives discovered devices.
        /// </summary>
        internal static UpdateBluetoothDeviceList UpdateAvailableDeviceList;

        public ObservableCollection<BluetoothDevicesModel> PairedDevices { get; set; }

        public ObservableCollection<BluetoothDevicesModel> AvailableDevices { get; set; }

        public DroidBluetooth()
        {
            UpdateAvailableDeviceList = UpdateAvailableAdapter;
        }

        public void Init()
        {
            try
            {
                PairedDevices = new ObservableCollection<BluetoothDevicesModel>();
                // Enable only starts turning the radio on and returns at once. The IsEnabled check
                // below can therefore still be false, and in that case PairedDevices stays empty
                // for this call.
                if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                {
                    BluetoothAdapter.DefaultAdapter.Enable();
                }

                if (BluetoothAdapter.DefaultAdapter.IsEnabled)
                {
                    foreach (var device in BluetoothAdapter.DefaultAdapter.BondedDevices)
                    {
                        ConsoleManager.WriteLine("Found paired device with name: " + device.Name +
                                                 " and MAC address: " + device.Address);
                        // Devices without a name or an address are skipped. The fragment is
                        // matched against the lower-cased name, so a bonded unit named
                        // "ABC-Reader" is checked as "abc-reader".
                        if (!string.IsNullOrEmpty(device.Name) && !string.IsNullOrEmpty(device.Address) &&
                            device.Name.ToLower().Contains(ZensaVioConstatnts
                                .ZensavioBluetoothDeviceNameContains))
                            PairedDevices.Add(new BluetoothDevicesModel(device.Name, device.Address, null));
                    }
                }

                // Each Init replaces the collection, which drops previously discovered devices and
                // any bindings to the old collection.
                AvailableDevices = new ObservableCollection<BluetoothDevicesModel>();
                
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Asks for both coarse and fine location, with request code 1000, when either one is
        /// denied. The answer arrives later through the activity, not as a return value.
        /// </summary>
        private void CheckLocationPermission()
        {
            try
            {
                string[] PermissionsLocation =
                {
                    Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation
                };
                var permissionLocationCoarse = ContextCompat.CheckSelfPermission(
                    CrossCurrentActivity.Current.AppContext, Manifest.Permission.AccessCoarseLocation);
                var permissionLocationFine =
                    ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.AppContext,
                        Manifest.Permission.AccessFineLocation);
                if (permissionLocationCoarse == Permission.Denied ||
                    permissionLocationFine == Permission.Denied)
                    ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity,
                        PermissionsLocation, 1000);
            }
            catch (Exception ex)
            {
            }
        }

        public void StartScanning()
        {
            try
            {
                // Discovery is started only while none is running, so an ongoing scan is not
                // restarted.
                if (!BluetoothDeviceReceiver.Adapter.IsDiscovering)
                {
                    BluetoothDeviceReceiver.Adapter.StartDiscovery();
                }
            }
            catch (Exception ex)
            {
               
            }
        }

        public void StopScanning()
        {
            try
            {
                if (BluetoothDeviceReceiver.Adapter.IsDiscovering)
                {
                    BluetoothDeviceReceiver.Adapter.CancelDiscovery();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// CreateBond reports only whether bonding was started, not that pairing finished. An
        /// invalid address makes GetRemoteDevice throw, which is caught here and gives false.
        /// </summary>
        public bool PairDevice(BluetoothDevicesModel deviceToPair)
        {
            bool isPaired = false;

            //Stop scanning
            StopScanning();

            try
            {
                //create the bond
                isPaired =
                    BluetoothDeviceReceiver.Adapter.GetRemoteDevice(deviceToPair.DeviceAddress).CreateBond();
            }
            catch (Exception ex)
            {
            }

            return isPaired;
        }

        private void UpdateAvailableAdapter(BluetoothDevicesModel device)
        {
            try
            {
                // Null input is ignored. Addresses are compared ignoring case, so
                // "aa:bb:cc:dd:ee:ff" and "AA:BB:CC:DD:EE:FF" count as one device. If Init has not
                // run yet, the collection is created with this device as its only entry.
                if (device != null)
                {
                    if (AvailableDevices == null)
                    {
                        AvailableDevices = new ObservableCollection<BluetoothDevicesModel>() { device };
                    }
                    else if (!AvailableDevices.Any(d =>
                        d.DeviceAddress.Equals(device.DeviceAddress, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        AvailableDevices.Add(device);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the system Bluetooth settings screen; any failure to start that screen is
        /// swallowed.
        /// </summary>
        public void OpenBluetoothSettings()
        {
            try
            {
                Intent intent = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
                intent.SetFlags(
                    ActivityFlags.NewTask); // mandatory for anything comming from outside an Context/Activity
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Works like OpenBluetoothSettings, but opens the location source settings screen.
        /// </summary>
        public void ActionLocationSourceSettings()
        {
            try
            {
                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                intent.SetFlags(
                    ActivityFlags.NewTask); // mandatory for anything comming from outside an Context/Activity
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
            }
        }

        public bool IsBluetoothEnabled()
        {
            return BluetoothAdapter.DefaultAdapter.IsEnabled;
        }

        public void EnableBluetooth()
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }
        }

        /// <summary>
        /// An address that is not a valid MAC string makes GetRemoteDevice throw, and that
        /// exception reaches the caller. Because Enable returns before the radio is on, a freshly
        /// enabled adapter can still read as disabled here and give false.
        /// </summary>
        public bool IsDevicePaired(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return false;

            // Try to enable bluetooth before checking (because otherwise you can't check for it)
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }

            // If bluetooth is still disabled then we clearly don't have permissions so consider it not bonded/paired
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled) return false;

            // Get the specific device
            BluetoothDevice device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(address);

            // Check the bond state for whether or not it's paired/bonded
            if (device == null) return false;

            if (device.BondState == Bond.Bonded) return true;

            // Otherwise not bonded
            return false;
        }

        /// <summary>
        /// Disable returns before the radio is actually off, so IsBluetoothEnabled may still report
        /// true right afterwards.
        /// </summary>
        public void DisableBluetooth()
        {
            if (BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                BluetoothAdapter.DefaultAdapter.Disable();
            }
        }
    }
}
