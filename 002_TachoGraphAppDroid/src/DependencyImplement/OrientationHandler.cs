/*
 * Maps the current activity's display rotation to a TGDeviceOrientation and maps a
 * TGDeviceOrientation to an Android requested orientation. Each member fetches the activity from
 * CrossCurrentActivity anew. When there is no activity, the property returns Undefined and the
 * lock and unlock methods do nothing. LockOrientation pins the activity to one orientation until
 * UnlockOrientation hands the choice back to the system.
 */
using Android.Content.PM;
using Android.Views;
using Plugin.CurrentActivity;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Droid.DependencyImplement;
using TachoGraphApp.Enum;
using Xamarin.Forms;

[assembly: Dependency(typeof(OrientationHandler))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    /// <summary>
    /// Reads the screen's rotation and locks or frees the orientation of the current activity.
    /// </summary>
    public class OrientationHandler : IOrientationHandler
    {
        public TGDeviceOrientation CurrentOrientation
        {
            get
            {
                var activity = CrossCurrentActivity.Current.Activity;
                if (activity == null)
                    return TGDeviceOrientation.Undefined;
                // Rotation is measured from the display's natural orientation, and this switch
                // reads Rotation0 as Portrait and Rotation90 as Landscape.
                switch (activity.WindowManager.DefaultDisplay.Rotation)
                {
                    case SurfaceOrientation.Rotation0:
                        return TGDeviceOrientation.Portrait;
                    case SurfaceOrientation.Rotation90:
                        return TGDeviceOrientation.Landscape;
                    case SurfaceOrientation.Rotation180:
                        return TGDeviceOrientation.PortraitFlipped;
                    // This case covers Rotation270, so any rotation not listed above reads as
                    // LandscapeFlipped.
                    default:
                        return TGDeviceOrientation.LandscapeFlipped;
                }
            }
        }

        public void LockOrientation(TGDeviceOrientation orientation)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity == null)
                return;
            switch (orientation)
            {
                case TGDeviceOrientation.Landscape:
                    activity.RequestedOrientation = ScreenOrientation.Landscape;
                    break;
                case TGDeviceOrientation.LandscapeFlipped:
                    activity.RequestedOrientation = ScreenOrientation.ReverseLandscape;
                    break;
                case TGDeviceOrientation.PortraitFlipped:
                    activity.RequestedOrientation = ScreenOrientation.ReversePortrait;
                    break;
                // Portrait and every other value, Undefined included, lock to portrait.
                default:
                    activity.RequestedOrientation = ScreenOrientation.Portrait;
                    break;
            }
        }

        public void UnlockOrientation()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            // Unspecified lets the system choose the orientation again, which undoes
            // LockOrientation.
            if (activity != null)
                activity.RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
