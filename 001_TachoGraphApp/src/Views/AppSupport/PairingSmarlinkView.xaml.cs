/*
 * Lets the user enter a PIN to pair a Bluetooth device, using a view model that the calling page
 * supplies and shares. Each time the page appears, it binds the view model, focuses the PIN entry
 * and subscribes to two messages. A connect response registers the view model as a listener on
 * App.SlClient. A stop response updates the icon and, after a firmware update, starts a reconnect.
 * Leaving the page by back clears the pending device toggle and places a fresh ConnectZensavioView
 * beneath this page.
 */
using System;
using System.Linq;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.AppSupport;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PairingSmarlinkView : CustomLayouts.BackButtonOverridePage
    {
        /// <summary>
        /// The caller supplies this view model; when it is null the page binds nothing, subscribes
        /// to nothing and installs no custom back action.
        /// </summary>
        readonly ConnectZensavioViewModel viewModel;
        public PairingSmarlinkView(ConnectZensavioViewModel connectZensavioViewModel)
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            viewModel = connectZensavioViewModel;
            if(viewModel!=null)
            {
                // The view model is reused, so each new page resets it to an empty PIN and puts
                // the pair label on the connect button.
                viewModel.ZensavioPIN = string.Empty;
                viewModel.ConnectButtonText = "pairing_pair".ProvideValue();
                HandleBackPress();
            }
        }

        private void HandleBackPress()
        {
            if (EnableBackButtonOverride)
            {
                // The custom back action always clears the toggle of the device being paired, but
                // only on iOS does it also swap this page for the device list.
                CustomBackButtonAction = new Action(() =>
                {
                    ResetLastDeviceToggled();
                    if (Device.RuntimePlatform == Device.iOS)
                    {                        
                        NavigateToZensaVioList();                        
                    }
                });
            }
        }

        private void NavigateToZensaVioList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Inserting a new list page below this one and then popping leaves that list on
                // top, so back lands on a rebuilt list and not on whatever preceded pairing.
                Application.Current.MainPage.Navigation.InsertPageBefore(new ConnectZensavioView(), this);
                await Application.Current.MainPage.Navigation.PopAsync();
            }); 
        }

        private void ResetLastDeviceToggled()
        {
            if (viewModel != null && viewModel.PairedDeviceLists != null)
            {
                // Matches the current device by address, ignoring case. Only the first match is
                // reset, and nothing changes when no paired entry has that address.
                var toggledDevice = viewModel.PairedDeviceLists.Where(p => p.DeviceAddress.Equals(viewModel.CurrentBluetoothDevice.DeviceAddress, StringComparison.InvariantCultureIgnoreCase))?.FirstOrDefault();
                if (toggledDevice != null)
                {
                    toggledDevice.IsSwitchedToggled = false;
                }             
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the binding context and both subscriptions detaches the page while it is
            // hidden; OnAppearing restores all three.
            BindingContext = null;
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            if (viewModel!=null && viewModel.PairedDeviceLists.Count>0)
            {
                viewModel.PairedListVisibility = true;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                txtPIN.Focus();
            });
            if (viewModel != null)
            {
                BindingContext = viewModel;
                // Unsubscribing before subscribing keeps a single handler per message, even when
                // the page appears several times.
                MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
                MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
                {
                    ConsoleManager.WriteLine("PairingSmarlinkView - Subscribe -  ZensaVioConnectResponse");
                    App.veiwModelNumber = 1;
                    
                    if(App.SlClient!=null && viewModel!=null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                });
                MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
                MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
                {
                    viewModel.UpdateZensavioIcon(false);                    
                    // A stop leads to a reconnect only after a firmware update, using the name,
                    // address and PIN decrypted from preferences. If Bluetooth is off, no request
                    // is sent and the user is told instead.
                    if (viewModel.is_firmware_updated)
                    {
                        viewModel.HideLoading();
                        if (DependencyService.Get<IBluetoothDeviceScanning>().IsBluetoothEnabled())
                        {
                            MessagingCenter.Send(new ZensaVioConnectRequest() { Name = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioName), SLAddr = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress), SLPin = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin) }, "ZensaVioConnectRequest");
                            viewModel.ShowLoading("activity_indicator_zensavio_connecting".ProvideValue());
                        }
                        else
                        {
                            Utility.ShowMessage("zensavio_bluetooth_off".ProvideValue());
                        }
                    }   
                });
            }  
        }
        protected override bool OnBackButtonPressed()
        {
            ResetLastDeviceToggled();
            // This is the same replacement as the iOS path: the list page goes beneath this one
            // before the base back handling runs.
            Application.Current.MainPage.Navigation.InsertPageBefore(new ConnectZensavioView(), this);
            return base.OnBackButtonPressed();
        }
    }
}
