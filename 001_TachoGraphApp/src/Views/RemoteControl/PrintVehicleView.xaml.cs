/*
 * Hosts a print-vehicle page whose view model is created once and used as its binding context.
 * Each time the page appears, it passes true to the view model's icon update and registers the
 * view model as a listener on App.SlClient when that client exists. It then subscribes to two
 * messages: a connect response repeats that step, and a stop response passes false. Leaving the
 * page drops both subscriptions.
 */
using System;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;
using Xamarin.Forms;

namespace TachoGraphApp.Views.RemoteControl
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

    public partial class PrintVehicleView : ContentPage
    {
        /// <summary>
        /// Built once in the constructor, so the same instance is re-registered on every
        /// appearance.
        /// </summary>
        private readonly PrintVehicleViewModelBelow3 viewModelBelow3;

        public PrintVehicleView()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, Localisation.TranslateExtension.ProvideValue("back"));
            viewModelBelow3 = new PrintVehicleViewModelBelow3();
            BindingContext = viewModelBelow3;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModelBelow3 != null)
            {
                viewModelBelow3.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModelBelow3);
                }
            }

            // Unsubscribing first keeps repeated appearances from stacking a second handler that
            // would run twice per message.
            MessagingCenter.Unsubscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModelBelow3);
                    }
                }
            });

            MessagingCenter.Unsubscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the message subscriptions are dropped; the view model stays registered with
            // App.SlClient.
            MessagingCenter.Unsubscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
