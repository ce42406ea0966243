/*
 * Hosts a page whose view model drives LCD execution and a ZensaVio connection icon. On each
 * appearance the page turns LCD execution on, shows the icon as connected and registers the view
 * model as a listener on App.SlClient. It then handles two messages: a connect response
 * re-registers the listener, and a stop response clears the icon and may reconnect. On
 * disappearing it clears App.LastMode, stops LCD execution unless a print sequence follows, and
 * drops both subscriptions.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.RemoteControl;
using TachoGraphApp.Messages;


namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoteControlBelow22View : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and reused on every appearance, so its state such as
        /// is_error_found lasts between visits.
        /// </summary>
        RemoteControlBelow22ViewModel viewModel;
        public RemoteControlBelow22View()
        {
            InitializeComponent();
            viewModel = new RemoteControlBelow22ViewModel();
            BindingContext = viewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            
            base.OnSizeAllocated(width, height);
            // The width check skips layouts where the grid has no size yet; a width of 320 gives
            // 320 / 16 * 1.7 = 34.
            if (grid_yellow.Width > 0 && Device.RuntimePlatform == "iOS")
            {
                txt_first_line.FontSize = grid_yellow.Width / 16 * 1.7;
                txt_second_line.FontSize = grid_yellow.Width / 16 * 1.7;
            }

        }

        protected override void OnAppearing() 
        {
            base.OnAppearing();
            BindAndSubscribeMe();
        }    
        
        public void BindAndSubscribeMe()
        {
            
            if (viewModel != null)
            {
                viewModel.EnableLCDExecution();
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }

            }

            // Unsubscribing before subscribing keeps one handler even when this method runs again
            // on a later appearance.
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
                    viewModel.UpdateZensavioIcon(false);
                    if (viewModel.is_error_found)
                    {
                        // The flag is cleared before calling Reconnect, so one error leads to one
                        // reconnect request.
                        viewModel.is_error_found = false;
                        viewModel.Reconnect(3);
                    }
                }
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.LastMode = ReplyMode.NULL;
            // LCD execution stays on when the next page is the print sequence.
            if (viewModel != null && !viewModel.IsNextPagePrintSequence)
            {
                viewModel.DisableLCDExecution();
            }
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }

    }
}
