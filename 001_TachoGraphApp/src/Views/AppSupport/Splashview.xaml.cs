using System;

using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Enum;
using TachoGraphApp.PlatformPermissions;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views.AppSupport;
using TachoGraphApp.Localisation;

namespace TachoGraphApp.Views.AppSupport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Splashview : ContentPage
    {
        public Splashview()
        {
            InitializeComponent();
            // The year comes from the device clock and is appended straight after the translated
            // text, so any spacing must be part of the translation.
            lblCopyrightLine1.Text = TranslateExtension.ProvideValue("copyright_continentalLine1") + DateTime.Now.Year;
            // The version is also stored in preferences, so readers of iOSAppVersion get the
            // current launch's value on any platform.
            PreferencesUtil.iOSAppVersion = AppInfo.VersionString;
            version.Text = AppInfo.VersionString;
            // The constructor does not wait for this async void call, so it returns before any
            // navigation happens.
            RedirectToNextPage();
        }

        [Obsolete]
        public async void RedirectToNextPage()
        {
            try
            {
                // This pause is what keeps the splash visible, because the page swap below runs
                // only after it.
                await System.Threading.Tasks.Task.Delay(2000);

                if (!PreferencesUtil.IsLicenceAgreed)
                {
                    // The new page becomes the root directly, with no NavigationPage wrapper,
                    // unlike the agreed branch.
                    Application.Current.MainPage = new LicenseAgreementView();
                }
                else
                {
                    // Every launch past the licence starts as OFFLINE, overwriting any stored
                    // connection type.
                    PreferencesUtil.AppConnectionType = ConnectionType.OFFLINE;
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                }

                // start requesting for all the required permissions to operate the application
                List<TGPlatformPermissionEnum> permissions = new List<TGPlatformPermissionEnum>();

                // The checks run one after another, and any status other than Granted queues that
                // permission.
                if (await DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync<LocationPermission>() != TGPlatformPermissionStatus.Granted)
                {
                    permissions.Add(TGPlatformPermissionEnum.Location);
                }
                if (await DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync<StoragePermission>() != TGPlatformPermissionStatus.Granted)
                {
                    permissions.Add(TGPlatformPermissionEnum.Storage);
                }
                if (await DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync<CameraPermission>() != TGPlatformPermissionStatus.Granted)
                {
                    permissions.Add(TGPlatformPermissionEnum.Camera);
                }
                // No request is made when all three are granted; otherwise the missing ones go in
                // one call, so a missing camera alone sends a one-element array.
                if (permissions.Count > 0)
                {
                    await DependencyService.Get<IPlatformPermissions>().RequestPermissionsAsync(permissions.ToArray());
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This runs on every size change, including rotation, so the weights are reapplied each
        /// time.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        // Width greater than height counts as landscape; a square size takes the
                        // portrait branch.
                        if (width > height)
                        {
                            // Only the Android branches set the version margin, so other platforms
                            // keep their existing margin.
                            version.Margin = 25;
                            gridCol1.Width = new GridLength(6.5, GridUnitType.Star);
                            gridrow1.Height = new GridLength(4.8, GridUnitType.Star);
                        }
                        else
                        {
                            version.Margin = 15;
                            gridCol1.Width = new GridLength(6.5, GridUnitType.Star);
                            gridrow1.Height = new GridLength(5, GridUnitType.Star);
                        }
                    }
                    else
                    {
                        if (width > height)
                        {
                            version.Margin = 25;
                            gridCol1.Width = new GridLength(6.1, GridUnitType.Star);
                            gridrow1.Height = new GridLength(4.8, GridUnitType.Star);
                        }
                        else
                        {
                            version.Margin = 15;
                            gridCol1.Width = new GridLength(5.9, GridUnitType.Star);
                            gridrow1.Height = new GridLength(5, GridUnitType.Star);
                        }
                    }
                }
                else
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (width > height)
                        {
                            //on landscape
                            gridCol1.Width = new GridLength(6.5, GridUnitType.Star);
                            gridrow1.Height = new GridLength(5.6, GridUnitType.Star);
                        }
                        else
                        {
                            //on potrait
                            gridCol1.Width = new GridLength(6.4, GridUnitType.Star);
                            gridrow1.Height = new GridLength(5.2, GridUnitType.Star);
                        }
                    }
                    else
                    {
                        if (width > height)
                        {
                            //on landscape
                            gridCol1.Width = new GridLength(6.4, GridUnitType.Star);
                            gridrow1.Height = new GridLength(6.5, GridUnitType.Star);
                        }
                        else
                        {
                            //on potrait
                            gridCol1.Width = new GridLength(6.1, GridUnitType.Star);
                            gridrow1.Height = new GridLength(5.5, GridUnitType.Star);
                        }
                    }
                }
                // The base call follows the layout changes, and an exception thrown above skips it
                // through the catch.
                base.OnSizeAllocated(width, height);
            }
            catch (Exception)
            {
            }
        }
    }
}
