/*
 * Lets the user pick a vehicle load as a share out of 100 with a slider, drawn as a child box
 * filling that share of a parent box's height. The value starts from the stored preference,
 * changes locally as the slider moves, and is saved only when Set is pressed. While the page is
 * visible it listens for connect and stop messages and updates the view model's icon and client
 * listener.
 */
#region Using Directives

using System;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.VehicleLoad;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static TachoGraphApp.Utilities.PreferencesUtil;

#endregion

namespace TachoGraphApp.Views.VehicleLoad
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleLoadView : ContentPage
    {
        private VehicleLoadViewModel viewModel;
        /// <summary>
        /// Stays zero until the first size allocation, so the box height only reflects the load
        /// once layout has run.
        /// </summary>
        private double parent_height;
        private double vehicle_load;

        public VehicleLoadView()
        {
            vehicle_load = VehicleLoadValue;

            InitializeComponent();
            BindingContext = viewModel = new VehicleLoadViewModel();
            // Assigned before the handler is attached, so this initial value does not fire it;
            // OnSizeAllocated draws the first height instead.
            x_slider.Value = vehicle_load;
            x_slider.ValueChanged += (s, e) =>
            {
                if (e.NewValue == e.OldValue) return;
                // Rounded so the saved value is whole, e.g. 42.6 becomes 43 and is later cast to
                // int 43.
                vehicle_load = Math.Round(e.NewValue);
                UpdateChildBoxHeight(vehicle_load);
            };
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Re-read on every size change, such as rotation, so the child box keeps the same
            // proportion.
            parent_height = parent_box.Height;
            UpdateChildBoxHeight(vehicle_load);
        }

        private async void ButtonSetClicked(object sender, EventArgs e)
        {
            // Only Set writes the preference; Cancel leaves the stored value as it was.
            VehicleLoadValue = (int)vehicle_load;
            await Navigation.PopAsync(true);
        }

        private async void ButtonCancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync(true);
        }

        private void UpdateChildBoxHeight(double slider_value)
        {
            // With a parent height of 300 and a value of 40, this gives 120, so the request is
            // 121. A result above the parent height is skipped and the previous height stays.
            double child_height = slider_value * (parent_height / 100.0);
            if (child_height <= parent_height)
            {
                // In some device, HeightRequest is not exactly same with actual height
                // so need to add 1 more pixel to avoid white line in bottom.
                child_box.HeightRequest = child_height+1;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.RMode = ReplyMode.NULL;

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

            // Unsubscribing first keeps repeated appearances from stacking duplicate handlers.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (MessageZensavio) =>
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
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (MessageZensavio) =>
            {
                if (viewModel != null)
                {
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            App.LastMode = ReplyMode.NULL;
            // Dropping both subscriptions here stops messages from reaching the page while it is
            // hidden.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
    }
}
