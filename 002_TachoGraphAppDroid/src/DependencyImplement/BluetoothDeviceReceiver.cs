/*
 * Holds the default Bluetooth adapter in a static field that DroidBluetooth uses for discovery and
 * bonding. OnReceive queries the GATT profile connection state and reads the intent action.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Widget;
using Java.Util;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Android.Content.PM;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Droid;
using TachoGraphApp.Droid.DependencyImplement;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.Droid.DependencyImplement
{
    public class BluetoothDeviceReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Captured once, when the class is first used; on a device without Bluetooth the default
        /// adapter is null.
        /// </summary>
        public static readonly BluetoothAdapter Adapter = BluetoothAdapter.DefaultAdapter;

        public override void OnReceive(Context context, Intent intent)
        {
            Adapter.GetProfileConnectionState(ProfileType.Gatt);
            string action = intent.Action;
        }
    }

}
