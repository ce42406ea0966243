/*
 * Offers three actions in a popup: open Bluetooth settings, buy now, or cancel. Settings calls the
 * platform's IBluetoothDeviceScanning implementation and closes. Buy now needs a connection and
 * otherwise shows a localised message. Buy now and cancel both clear App.SlClient before closing.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZensaVioPurchasePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ZensaVioPurchasePopup()
        {
            InitializeComponent();
        }

        async void Settings_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Any exception here or from closing is swallowed, so a failure may leave the
                // popup open.
                DependencyService.Get<IBluetoothDeviceScanning>().OpenBluetoothSettings();
                await Navigation.PopPopupAsync(true).ConfigureAwait(false);
            }
            catch (Exception){ }
        }

        async void BuyNow_Tapped(object sender, EventArgs e)
        {
            // Offline shows a message instead of buying, but the popup still clears App.SlClient
            // and closes below.
            var hasInternet = await ConnectionHelper.IsConnected();
            if (hasInternet == false)
            {
                Utility.ShowMessage(Localisation.TranslateExtension.ProvideValue("vc_please_check_your_internet_connection"));
            }
            else
            {
                Utility.BuyNowZensavio();
            }

            if (App.SlClient != null)
            {
                App.SlClient = null;
            }

            // ConfigureAwait(false) lets the remainder run off the UI thread, which is fine here
            // since nothing follows.
            await Navigation.PopPopupAsync(true).ConfigureAwait(false);
        }

        async void Cancel_Tapped(object sender, EventArgs e)
        {
            if (App.SlClient != null)
            {
                App.SlClient = null;
            }

            await Navigation.PopPopupAsync(true).ConfigureAwait(false);
        }
    }
}
