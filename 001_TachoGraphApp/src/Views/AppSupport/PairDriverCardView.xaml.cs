/*
 * Shows a driver-card pairing page with a PIN entry, and keeps the view model's ZensaVio icon and
 * listener registration current while the page is visible. BindAndSubscribeMe refreshes the icon
 * and registers the view model with App.SlClient. It also re-subscribes to connect and stop
 * messages. It runs on each appearance and is also passed to a 90-second CommandTimer, which is
 * stopped when the page disappears. Cancel and the hardware back button both end the HMI session
 * and clear App.LastMode. Back also pops to root when the page came from a ZensaVio connect or
 * Smartlink pairing page.
 */
using System;
using System.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.AppSupport;
using TachoGraphApp.Views.AppSupport;
using DLToolkit.Forms.Controls;
using TachoGraphApp.ViewModels;
using Xamarin.Essentials;

namespace TachoGraphApp.Views.AppSupport
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PairDriverCardView : ContentPage
    {
        readonly PairDriverCardViewModel viewModel;
        /// <summary>
        /// Created on the first appearance and kept afterwards, so later appearances restart the
        /// same timer instead of building another.
        /// </summary>
        CommandTimer cTimer;

        public PairDriverCardView(ReplyMode lastMode, ModeTapped mTapped, string s1 = null, string s2 = null)
        {
            App.veiwModelNumber = 10;

            // The view model exists before InitializeComponent runs and is assigned as
            // BindingContext only afterwards.
            viewModel = new PairDriverCardViewModel(lastMode, mTapped, s1, s2);
            InitializeComponent();
            BindingContext = viewModel;
        }


        void CancelButtonClickEvent(object sender, EventArgs e)
        {
            // Cancel ends the HMI session and clears the reply mode before the view model takes
            // over navigation.
            PreferencesUtil.IsHMISessionEnabled = false;
            App.LastMode = ReplyMode.NULL;
            viewModel.HandlePairDriverCardNavigation();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus is requested through the main-thread dispatcher, since OnAppearing is only a
            // lifecycle callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                txtPin.Focus();
            });

            BindAndSubscribeMe();

            ConsoleManager.WriteLine("Timer start - 90 second");
            if (cTimer == null)
            {
                // The timer gets a 90-second span and BindAndSubscribeMe as its callback, so the
                // icon refresh and re-registration can also come from the timer, not only from
                // appearance.
                cTimer = new CommandTimer(TimeSpan.FromSeconds(90), BindAndSubscribeMe);
                cTimer.Start();
            }
            else
            {
                cTimer.Start();
            }
        }


        /// <summary>
        /// Can run many times from appearance and the timer. Each message type is unsubscribed
        /// before it is subscribed, which leaves one handler per message instead of one per call.
        /// </summary>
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
                    // On a stop message this page also hides any loading indicator, not just the
                    // icon.
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (cTimer != null)
            {
                cTimer.Stop();
            }

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        protected override bool OnBackButtonPressed()
        {
            PreferencesUtil.IsHMISessionEnabled = false;
            App.LastMode = ReplyMode.NULL;
            Device.BeginInvokeOnMainThread(async () =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                var PageCount = navigation.NavigationStack.Count;

                // Example: a stack of root, ConnectZensavioView and this page gives PageCount 3;
                // index 1 is ConnectZensavioView, so everything pops to root. With 1 or 2 pages,
                // or another previous page type, nothing is popped here.
                if (PageCount <= 0)
                {
                    await navigation.PopToRootAsync(true);
                }
                else if (PageCount > 2)
                {
                    var previousPageType = navigation.NavigationStack[PageCount - 2].GetType();
                    if (previousPageType == typeof(ConnectZensavioView) || previousPageType == typeof(PairingSmarlinkView))
                    {
                        await navigation.PopToRootAsync(true);
                    }
                }
            });
            // The base result still decides whether default back handling goes ahead; the queued
            // navigation runs separately on the main thread.
            return base.OnBackButtonPressed();
        }
    }
}
