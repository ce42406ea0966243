/*
 * Drives the page for connecting to a ZensaVio unit over Bluetooth. It builds a
 * ConnectZensavioViewModel, binds it when the page appears, and passes switch toggles from list
 * rows to the view model's connect and pair commands. While the page is visible it listens to the
 * app resume event and to the MessagingCenter connect and stop responses. After a stop it either
 * connects again with the stored device details or calls Reconnect. A flag makes InitMe run once
 * across the first appearance, and OnDisappearing removes the resume hook and the connect-response
 * subscription.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.AppSupport;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
    ///
    ///  ConnectZensavioView - Xamarin.Forms page for ConnectZensavio.
    ///
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectZensavioView : ContentPage
    {
        /// <summary>
        /// Set by the first OnAppearing or by a resume, and nothing shown resets it. Later
        /// appearances therefore skip InitMe, while every resume still calls it.
        /// </summary>
        private bool IsInitMeCalled = false;
        /// 
        /// The reference of the viewModel
        /// 
        private readonly ConnectZensavioViewModel viewModel;
        ///
        ///  Constructor -  ConnectZensavioView
        ///
        public ConnectZensavioView()
        {
            InitializeComponent();
            ConsoleManager.WriteLine("ConnectZensavioView - Default Constructor");
            // Gives the same view-model state as calling the other constructor with false for both
            // slList and isConnectionFailed.
            viewModel = new ConnectZensavioViewModel(false, false);
            App.veiwModelNumber = 1;
        }

        ///
        ///  Constructor -  ConnectZensavioView
        ///
        public ConnectZensavioView(bool slList, bool isConnectionFailed = false)
        {
            InitializeComponent();
            ConsoleManager.WriteLine("ConnectZensavioView - Parameterised Constructor");
            viewModel = new ConnectZensavioViewModel(slList, isConnectionFailed);
            App.veiwModelNumber = 1;
        }

        /// <summary>
        /// Attached only between OnAppearing and OnDisappearing, so the view model is
        /// re-initialised on resume only while this page is showing.
        /// </summary>
        private void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            IsInitMeCalled = true;
            viewModel.InitMe();
        }

        /// 
        /// Subscribes to the ZensaVio messages and initialises the view model.
        /// 
        protected override void OnAppearing()
        {
            ((App)Xamarin.Forms.Application.Current).OnResumeHandler += Handle_OnResumeHandler;
            base.OnAppearing();
            ConsoleManager.WriteLine("ConnectZensavioView - OnAppear");
            Title = TranslateExtension.ProvideValue("menu_connect_zensavio");
            BindingContext = viewModel;
            App.IsZensaVioList = true;

            // The connect-response handler is registered only when no SlClient exists yet. When
            // the response arrives and a client now exists, the view model is added as that
            // client's ZensaVio listener.
            if (App.SlClient == null)
            {
                // Unsubscribing before subscribing keeps a single handler when the page appears
                // more than once.
                MessagingCenter.Unsubscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
                MessagingCenter.Subscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
                {
                    App.veiwModelNumber = 1;
                    viewModel.is_firmware_updated = false;
                    ConsoleManager.WriteLine("ConnectZensavioViewModel - Subscribe -  ZensaVioConnectResponse");
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                });
            }

            // On success response from StopZensaVio.
            MessagingCenter.Unsubscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                viewModel.UpdateZensavioIcon(false);
                // After a firmware update, a stop response starts a fresh connect request using
                // the name, address and PIN decrypted from preferences, but only if Bluetooth is
                // on. Otherwise the user is told that Bluetooth is off.
                if (viewModel.is_firmware_updated)
                {
                    viewModel.HideLoading();
                    if (DependencyService.Get<DependencyInterfaces.IBluetoothDeviceScanning>().IsBluetoothEnabled())
                    {
                        MessagingCenter.Send(new Messages.ZensaVioConnectRequest()
                        {
                            Name = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioName),
                            SLAddr = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress),
                            SLPin = EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioPin)
                        }, "ZensaVioConnectRequest");
                        viewModel.ShowLoading(TranslateExtension.ProvideValue("activity_indicator_zensavio_connecting"));
                    }
                    else
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("zensavio_bluetooth_off"));
                    }
                }
                else if (viewModel.is_error_found)
                {
                    // The error flag is cleared before reconnecting, so a later stop response
                    // reconnects again only if an error is flagged anew.
                    viewModel.is_error_found = false;
                    viewModel.Reconnect(1);
                }
            });

            if (!IsInitMeCalled)
            {
                IsInitMeCalled = true;
                viewModel.InitMe();
            }

            // On return from the pair page, turns off the switch of the paired device whose
            // address equals the current device's, ignoring case, so "aa:bb" matches "AA:BB". The
            // flag is cleared first so this happens once per return.
            if (viewModel.IsFromPairPage)
            {
                viewModel.IsFromPairPage = false;
                if (viewModel.PairedDeviceLists != null && viewModel.CurrentBluetoothDevice != null)
                {
                    var availableDevice = viewModel.PairedDeviceLists.Where(p => p.DeviceAddress.Equals(viewModel.CurrentBluetoothDevice.DeviceAddress, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (availableDevice != null)
                    {
                        availableDevice.IsSwitchedToggled = false;
                    }
                }
            }
        }

        /// 
        /// On exit Unsubscribe ZensaVioConnectResponse messagae.
        /// 
        protected override void OnDisappearing()
        {
            ((App)Xamarin.Forms.Application.Current).OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
            App.IsZensaVioList = false;
            ConsoleManager.WriteLine("ConnectZensavioView - OnDisAppear - viewModelNumber : " + App.veiwModelNumber.ToString());
            // Only the connect response is dropped here. The stop-response handler stays
            // registered until the next OnAppearing replaces it.
            MessagingCenter.Unsubscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        protected void CustomSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (sender is CustomSwitch)
                {
                    if ((sender as CustomSwitch).BindingContext is null)
                    {
                        return;
                    }
                    // A binding context of any other type makes this cast throw, and the
                    // surrounding catch absorbs it.
                    BluetoothDevicesModel bluetoothDevice = (BluetoothDevicesModel)(sender as CustomSwitch).BindingContext;
                    if (bluetoothDevice is null)
                    {
                        return;
                    }
                    // Only switching on acts, and switching off is ignored. Any existing
                    // App.SlClient is dropped before the PIN check and connect command run for the
                    // chosen device.
                    if (e.Value)
                    {
                        App.SlClient = null;
                        if (viewModel.CheckPINAndConnectCommand.CanExecute(bluetoothDevice))
                        {
                            viewModel.CheckPINAndConnectCommand.Execute(bluetoothDevice);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected void AvailableDeviceSwitchToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (sender is CustomSwitch)
                {
                    if ((sender as CustomSwitch).BindingContext is null)
                    {
                        return;
                    }
                    BluetoothDevicesModel bluetoothDevice = (BluetoothDevicesModel)(sender as CustomSwitch).BindingContext;
                    if (bluetoothDevice is null)
                    {
                        return;
                    }
                    // Switching an available device on starts pairing when the command allows it,
                    // and switching it off does nothing.
                    if (e.Value && viewModel.PairDeviceCommand.CanExecute(bluetoothDevice))
                    {
                        viewModel.PairDeviceCommand.Execute(bluetoothDevice);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
