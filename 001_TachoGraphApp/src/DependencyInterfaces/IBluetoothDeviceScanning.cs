using System.Collections.ObjectModel;
using System.Collections.Generic;
using TachoGraphApp.Models;

namespace TachoGraphApp.DependencyInterfaces
{
    /// <summary>
    /// Description: 
    /// Platforms independent interface for functionalities required for Bluetooth scanning 
    /// </summary>
    public interface IBluetoothDeviceScanning
    {
        /// <summary>
        /// This is an ObservableCollection, so bound lists refresh on each add or remove. The
        /// setter can replace the whole collection, but the interface declares no property-change
        /// notification, so views bound to the old instance only follow a swap if the
        /// implementation raises one.
        /// </summary>
        ObservableCollection<BluetoothDevicesModel> PairedDevices { get; set; }

        /// <summary>
        /// Devices found while scanning go here, kept apart from PairedDevices. Xamarin.Forms bound
        /// collections must be changed on the UI thread, so scan callbacks from the platform have
        /// to marshal their adds.
        /// </summary>
        ObservableCollection<BluetoothDevicesModel> AvailableDevices { get; set; }


        /// <summary>
        /// Function: IsDevicePaired
        /// Description: Checks if the device is already paired in the Allowed Devices List.
        /// </summary>
        /// <param name="address">BT Device Address</param>
        /// <returns>True if the device is paired earlier otherwise false</returns>
        bool IsDevicePaired(string address);

        /// <summary>
        /// Function: IsBluetoothEnabled
        /// Description: Checks if the BT hardware is enabled in the device.
        /// </summary>
        /// <returns>True if device has BT H/W and its enabled otherwise false</returns>
        bool IsBluetoothEnabled();

        /// <summary>
        /// Function: EnableBluetooth 
        /// Description: Switch the BT on device on
        /// </summary>
        void EnableBluetooth();

        /// <summary>
        /// Function: DisableBluetooth 
        /// Description: Switch the BT on device off
        /// </summary>
        void DisableBluetooth();

        /// <summary>
        /// Function: Init
        /// Description: Get the BT adapter or the BT Hardware object to able to other BT functionalities on device
        /// </summary>
        void Init();

        /// <summary>
        /// Function: StartScanning 
        /// Description: Start scanning the surroounding devices
        /// </summary>
        void StartScanning();

        /// <summary>
        /// Function: StopScanning 
        /// Description: Stop BT scanning of devices
        /// </summary>
        void StopScanning();

        /// <summary>
        /// Function: PairDevice 
        /// Description: Perform pairing with the given device
        /// </summary>
        /// <param name="device">The device to pair with</param>
        /// <returns>True if Paired successfully otherwise false</returns>
        bool PairDevice(BluetoothDevicesModel device);

        //Function: OpenBluetoothSetting 
        //Description: Open the Bluetooth Setting page on respective platofrm to manually pair with devices 
        void OpenBluetoothSettings();

    }
}
