using System;
using Android.OS;
using Android.Views;
using Plugin.CurrentActivity;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Droid;
using TachoGraphApp.Droid.DependencyImplement;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.DroidDeviceFeatures))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    /// <summary>
    /// Keeps the screen of the current activity turned on, or lets it time out again.
    /// </summary>
    public class DroidDeviceFeatures : IPlatformFeatures
    {
        /// <summary>
        /// The flag is set on the current activity's window only, so it stops applying when another
        /// activity comes to the front. Exceptions, e.g. with no current activity, are swallowed.
        /// </summary>
        public void EnableDisableScreenTimeout(bool isEnable)
        {
            try
            {
                if (isEnable)
                {
                   // Keep the device awake
                    CrossCurrentActivity.Current.Activity.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
                }
                else
                {
                    // Let the screen time out again by clearing the window flag.
                    CrossCurrentActivity.Current.Activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                }
               
            }
            catch (Exception ex)
            {
            
            }
        }
    }
}
