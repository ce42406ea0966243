/*
 * Lets the user pick a region: tapping a grid item stores its RegionListModel in SelectedRegion
 * and pops the page, so the calling page can read SelectedRegion once navigation returns. While
 * the page is shown, connect and stop messages from MessagingCenter keep the view model's Zensavio
 * icon in step, and the view model is registered as a listener on App.SlClient. OnAppearing adds
 * these subscriptions and OnDisappearing removes them.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Models;
using TachoGraphApp.Messages;

namespace TachoGraphApp.Views.AppSupport
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectRegionPage : ContentPage
    {

        /// <summary>
        /// Built once in the constructor and used both as the BindingContext and as the listener
        /// handed to App.SlClient.
        /// </summary>
        private readonly ViewModels.AppSupport.SelectRegionViewModel viewModel;
        /// <summary>
        /// Set only by a tap, so it stays null if the user leaves the page another way.
        /// </summary>
        public RegionListModel SelectedRegion { get; set; }

        public SelectRegionPage()
        {
            InitializeComponent();
            viewModel = new ViewModels.AppSupport.SelectRegionViewModel();
            this.BindingContext = viewModel;

            // Black text at 38% opacity.
            searchBar.TextColor = Color.FromRgba(0, 0, 0, 0.38);

        }

        void OnGridItemTapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is CustomLayouts.TouchEffect.TouchEffectGrid)
                {
                    // Taps on cells that have no bound item are ignored; a bound object of another
                    // type fails the cast and is swallowed by the catch.
                    if ((sender as CustomLayouts.TouchEffect.TouchEffectGrid).BindingContext == null)
                    {
                        return;
                    }

                    RegionListModel item = (RegionListModel)(sender as CustomLayouts.TouchEffect.TouchEffectGrid).BindingContext;

                    if (item == null)
                    {
                        return;
                    }

                    SelectedRegion = item;

                    // Not awaited; SelectedRegion is already set, so it is valid when the previous
                    // page reappears.
                    Navigation.PopAsync(true);
                }
            }
            catch (Exception) { }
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
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);                    
                }
            }

            // Unsubscribing first stops repeated OnAppearing calls from stacking a second handler
            // for the same message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (ZensaVioConnectResponse messagerep) =>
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
            // A stop message clears the loading indicator and switches the icon to its off state.
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (StopZensaVioResponse messagestop) => {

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
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

    }
}
