/*
 * Shows a page whose bound view model keeps a connection icon in step with the client's link. Each
 * time the page appears, it sets the icon from the current state, registers the view model as a
 * listener, and subscribes to connect and stop messages. When the page disappears, it drops both
 * subscriptions.
 */
using System;
using DLToolkit.Forms.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;
using TachoGraphApp.ViewModels.RemoteControl;
using TachoGraphApp.Messages;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintDriverView : ContentPage
    {
        /// <summary>
        /// The same instance is both the binding context and the listener given to App.SlClient, so
        /// its updates reach the bound view.
        /// </summary>
        readonly PrintDriverViewModelBelow3 viewModelBelow3;

        public PrintDriverView()
        {
            InitializeComponent();

            viewModelBelow3 = new PrintDriverViewModelBelow3();
            BindingContext = viewModelBelow3;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModelBelow3 != null)
            {
                // The icon starts from the link's state on each appearance, as a stop while the
                // page was hidden sent no message here; a StopZensaVioResponse turns it off.
                viewModelBelow3.UpdateZensavioIcon(App.SlClient?.mManager?.State >= (int)States.Connecting);

                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModelBelow3);
                }
            }

            // Unsubscribing first keeps repeated appearances from stacking duplicate handlers for
            // one message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) => {

                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(true);

                    if (App.SlClient != null)
                    {
                        // Registering again on connect covers the case where App.SlClient was null
                        // when the page appeared.
                        App.SlClient.AddZensaVioListener(viewModelBelow3);
                    }
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) => {

                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Both handlers go away while the page is hidden, so messages sent then do not reach
            // it.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
