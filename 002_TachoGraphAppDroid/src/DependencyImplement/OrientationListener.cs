/*
 * Reports changes in the device's orientation category to a single callback. Android calls
 * OnOrientationChanged as the sensor angle moves, but the angle is ignored: the orientation comes
 * from the shared IOrientationHandler. The callback runs only when that value differs from the
 * cached one, so a stream of sensor events becomes one notification per change.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Android.Views;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Enum;
using Xamarin.Forms;

namespace TachoGraphApp.Droid.DependencyImplement
{
    public class OrientationListener : OrientationEventListener
    {
        private readonly Action<OrientationChangedEventArgs> _onOrientationChanged;
        private TGDeviceOrientation _cachedOrientation;

        public OrientationListener(Action<OrientationChangedEventArgs> onOrientationChanged) : base(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext, SensorDelay.Normal)
        {
            _onOrientationChanged = onOrientationChanged;
        }

        /// <summary>
        /// Used by the Xamarin runtime to wrap an existing Java instance; like the two context
        /// constructors below, it leaves the callback unset.
        /// </summary>
        public OrientationListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public OrientationListener(Context context) : base(context)
        {
        }

        public OrientationListener(Context context, SensorDelay rate) : base(context, rate)
        {
        }

        public override void OnOrientationChanged(int rotationDegrees)
        {
            var currentOrientation = DependencyService.Get<IOrientationHandler>().CurrentOrientation;
            // The cache starts at the enum's default value, so a first reading equal to that
            // default raises no event.
            if (currentOrientation != _cachedOrientation)
            {
                _cachedOrientation = currentOrientation;
                _onOrientationChanged.Invoke(new OrientationChangedEventArgs() { Orientation = currentOrientation});
            }
        }
    }
}
