/*
 * Shows the splash layout and at once starts MainActivity. NoHistory keeps this activity out of
 * the back stack, so the user does not return to it. It also reports the display's current
 * orientation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using TachoGraphApp.Interfaces;
using App = TachoGraphApp.App;
using Java.Lang;
using Android.Hardware.Fingerprints;
using Android.Security.Keystore;
using Java.Security;
using Java.Nio;
using TachoGraphApp.Views;

namespace TachoGraphApp.Droid
{
    [Activity(MainLauncher = false, Theme="@style/Theme.Splash", NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_splash);
            StartActivity(typeof(MainActivity));
        }
        public PageOrientation DeviceOrientation
        {
            get
            {
                var rotation = Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.Rotation;
                // Rotation is measured from the display's natural orientation. Rotation0 and
                // Rotation180 map to Portrait, while Rotation90 and Rotation270 fall to Landscape.
                // So a device whose natural orientation is landscape reports Portrait when it is
                // not rotated.
                switch (rotation)
                {
                    case SurfaceOrientation.Rotation0:
                    case SurfaceOrientation.Rotation180:
                        return PageOrientation.Portrait;
                    default:
                        return PageOrientation.Landscape;
                        
                }
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }
    }
}
