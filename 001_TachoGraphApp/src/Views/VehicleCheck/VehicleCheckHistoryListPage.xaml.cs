/*
 * Shows a vehicle check history list and keeps a shared view model in step with connection
 * messages from MessagingCenter. Each time the page appears, it registers the view model as a
 * listener on App.SlClient and subscribes to connect and stop messages that refresh the icon.
 * Leaving the page unsubscribes both messages and resets App.LastMode. Tapping a history row hands
 * that row's bound data to the view model.
 */
using System;

using Rg.Plugins.Popup.Services;

using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.VehicleCheck;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.VehicleCheck
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleCheckHistoryListPage : ContentPage
    {
        private readonly VehicleCheckViewModel viewModel;

        public VehicleCheckHistoryListPage(VehicleCheckViewModel _viewModel)
        {
            InitializeComponent();
            // One instance serves as both the binding context and the field the handlers use, so
            // bindings and message callbacks act on the same view model.
            BindingContext = viewModel = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not just the first, so a page shown again after
            // OnDisappearing gets its subscriptions back.
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            // Unsubscribing before subscribing stops repeated appearances from stacking duplicate
            // handlers for the same message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
            });
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModel != null)
                {
                    // The stop message clears any loading indicator before it marks the icon as
                    // disconnected.
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.LastMode = ReplyMode.NULL;
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        private void HistoryRowTapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is TouchEffectFrame)
                {
                    if ((sender as TouchEffectFrame).BindingContext == null)
                    {
                        return;
                    }

                    // If the row's binding context is some other type, this cast throws, and the
                    // catch below logs the error.
                    VehicleCheckHistoryData data = (VehicleCheckHistoryData)(sender as TouchEffectFrame).BindingContext;

                    if (data == null)
                    {
                        return;
                    }
                    viewModel.GetHistoricalVehicleCheckDataAsync(data);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the tap handler is written to the console, and the tap is
                // otherwise ignored.
                ConsoleManager.WriteLine("{0}".Fmt(ex));
            }
        }
    }
}
