/*
 * Event data carrying one settable device orientation value.
 */
using System;
using TachoGraphApp.Enum;

namespace TachoGraphApp.DependencyInterfaces
{
    public class OrientationChangedEventArgs : EventArgs
    {
        public TGDeviceOrientation Orientation { get; set; }
    }
}
