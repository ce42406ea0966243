/*
 * Sets the Android status bar colour on the main thread on API level 21 or later; below that the
 * call does nothing. Exceptions raised while scheduling the work are swallowed.
 */
using Android.Content;
using Android.OS;
using Android.Widget;
using System;
using TachoGraphApp.DependencyInterfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.StatusBarStyleManager))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    public class StatusBarStyleManager : IStatusBarStyleManager
    {
        public void SetStatusBarColor(Xamarin.Forms.Color statusBarColor)
        {
            try
            {
                // Window.SetStatusBarColor exists only from API level 21.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Device.BeginInvokeOnMainThread(() => {
                        var window = GetCurrentWindow();
                        if (window == null)
                            return;
                        // Resetting the visibility flags removes any light-status-bar or
                        // fullscreen setting left by an earlier screen.
                        window.DecorView.SystemUiVisibility = 0;
                        window.SetStatusBarColor(statusBarColor.ToAndroid());
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        Android.Views.Window GetCurrentWindow()
        {
            var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity?.Window;
            if (window == null)
                return null;
            // The window must draw its own system bar backgrounds, with translucency off, for the
            // status bar colour to show.
            window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            return window;
        }
    }
}
