/*
 * Shows a list of regions to pick from. Tapping a row stores its RegionListModel in SelectedRegion
 * and pops the page, so the caller reads the choice once navigation returns. While the page is
 * visible, it keeps the view model's icon in step with connection messages: appearing turns the
 * icon on, registers the view model with App.SlClient and subscribes to the connect and stop
 * messages, and disappearing drops those subscriptions.
 */
using System;
using TachoGraphApp.ViewModels.RemoteControl;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.Models;
using TachoGraphApp.Messages;
using TachoGraphApp.Localisation;

namespace TachoGraphApp.Views.RemoteControl
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountryRegionView : ContentPage
    {
        private readonly CountryRegionViewModel viewModel;
        public RegionListModel SelectedRegion { get; set; }

        /// <summary>
        /// The flag goes unchanged to the view model, which also becomes the binding context.
        /// </summary>
        public CountryRegionView(bool isBeginCountry)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));
            viewModel = new CountryRegionViewModel(isBeginCountry);
            this.BindingContext = viewModel;
            searchBar.TextColor = Color.FromRgba(0, 0, 0, 0.38);
        }
        private async void OnGridItemTapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is TouchEffectGrid)
                {
                    if ((sender as TouchEffectGrid).BindingContext == null)
                    {
                        return;
                    }

                    // A binding context that is not a RegionListModel throws here, and the empty
                    // catch below turns that into an ignored tap.
                    RegionListModel selectedRegion = (RegionListModel)(sender as TouchEffectGrid).BindingContext;
                    if (selectedRegion == null)
                    {
                        return;
                    }
                    // Set before popping so the value is in place when the caller resumes.
                    SelectedRegion = selectedRegion;
                    await Navigation.PopAsync(true);
                }
            }
            catch (Exception)
            {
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
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }

            // Unsubscribing first keeps repeated appearances from adding a second handler, which
            // would run twice for each message.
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
            // A stop message clears the loading state and turns the icon off.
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
            // Removing both subscriptions stops the page from reacting to messages while it is
            // hidden.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
    }
}
