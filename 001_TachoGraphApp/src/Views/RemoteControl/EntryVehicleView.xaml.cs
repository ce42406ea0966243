/*
 * Keeps a page's view model in step with connect and stop messages while the page is visible. On
 * appearing it calls UpdateZensavioIcon(true) and, if App.SlClient exists, clears App.lastCommand
 * and registers the view model as a listener. It then subscribes to both message types. On
 * disappearing it drops both subscriptions, so messages sent while the page is hidden do not reach
 * it.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryVehicleView : ContentPage
    {
        private readonly EntryVehicleViewModelBelow3 viewModelBelow3;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModelBelow3 != null)
            {
                viewModelBelow3.UpdateZensavioIcon(true);

                if (App.SlClient != null)
                {
                    App.lastCommand = string.Empty;
                    App.SlClient.AddZensaVioListener(viewModelBelow3);
                }
            }

            // Unsubscribing first keeps repeated appearances from stacking duplicate handlers for
            // the same message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(true);

                    if (App.SlClient != null)
                    {
                        // The connect handler repeats the appearing steps, so a connection made
                        // while the page is shown gets the same registration.
                        App.lastCommand = string.Empty;
                        App.SlClient.AddZensaVioListener(viewModelBelow3);
                    }
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModelBelow3 != null)
                    viewModelBelow3.UpdateZensavioIcon(false);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }

        public EntryVehicleView()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));

            // Created once per page instance, so the same view model is re-registered on every
            // appearance.
            viewModelBelow3 = new EntryVehicleViewModelBelow3();

            BindingContext = viewModelBelow3;
        }
    }
}
