/*
 * Asks the user to rate the app and lets them rate now, ask later or cancel. Every choice resets
 * the stored connection count to zero. Rate now also records that the user chose to rate, opens
 * the store page for the current platform when the device is online, and then closes the popup.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Utilities;
using TachoGraphApp.Localisation;
using Rg.Plugins.Popup.Extensions;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateAppPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public RateAppPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancel and ask-me-later do the same thing here: both reset the count and close the
        /// popup.
        /// </summary>
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            ResetConnectionCountAndPopup();
        }

        private void btnAskMeLater_Clicked(object sender, EventArgs e)
        {
            ResetConnectionCountAndPopup();
        }

        private async void ResetConnectionCountAndPopup()
        {
            // Any exception from closing the popup is caught and ignored, so it never escapes this
            // async void method.
            try
            {
                PreferencesUtil.ZensaVioConnectionCount = 0;
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception)
            {
            }
        }

        private async void btnRateNow_Clicked(object sender, System.EventArgs e)
        {
            // Both preferences are written before the connectivity check, so they are kept even
            // when the device is offline or the store fails to open.
            PreferencesUtil.RateApp = true;
            PreferencesUtil.ZensaVioConnectionCount = 0;
            try
            {
                if (await ConnectionHelper.IsConnected())
                {
                    // Android opens the Play Store link; every other platform opens the App Store
                    // link.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.example.driverapp&hl=en_IN "));
                    }
                    else
                    {
                        await Launcher.OpenAsync(new Uri("https://apps.apple.com/ru/app/example-driver/id000000000?l=en "));
                    }

                    // The popup closes only after the store link has opened. When the device is
                    // offline, a message is shown and the popup stays open.
                    await Navigation.PopPopupAsync(true);
                }
                else
                {
                    Utility.ShowMessage(TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed launch leaves the popup
                // open.
                ConsoleManager.WriteLine($"{ex}");
            }
        }
    }
}
