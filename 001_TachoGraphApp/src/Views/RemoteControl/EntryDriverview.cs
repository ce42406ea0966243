/*
 * Shows a driver activity entry page whose binding context is an EntryDriverActivityViewModel
 * created once in the constructor. Each time the page appears, it initialises the view model,
 * shows the connection icon, registers the view model as a listener on App.SlClient when one
 * exists, and subscribes to connect and stop messages. A connect message shows the icon again and
 * re-registers the listener. A stop message hides loading and clears the icon. On disappearing,
 * both subscriptions are dropped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.ViewModels.RemoteControl;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryDriverview : ContentPage
    {
        /// <summary>
        /// Created once per page instance, so its state carries across repeated appearances.
        /// </summary>
        private readonly EntryDriverActivityViewModel viewModel;
        public EntryDriverview()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));
            viewModel = new EntryDriverActivityViewModel();
            BindingContext = viewModel;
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
                viewModel.InitMe();
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }

            // Unsubscribing before subscribing keeps repeated appearances from stacking duplicate
            // handlers for this page.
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
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the subscriptions here stops messages from updating the view model while
            // the page is hidden; OnAppearing restores them.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
    }
}
