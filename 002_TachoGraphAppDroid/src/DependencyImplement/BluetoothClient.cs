/*
 * Declares a void callback type that takes one Bluetooth devices model.
 */
using TachoGraphApp.Models;

namespace TachoGraphApp.Droid.DependencyImplement
{
    internal delegate void UpdateBluetoothDeviceList(BluetoothDevicesModel device);

}
