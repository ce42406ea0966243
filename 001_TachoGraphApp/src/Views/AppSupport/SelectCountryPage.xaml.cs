/*
 * Lets the user pick a country from a grid and passes the pick to a handler given to the
 * constructor. If the country code is "ES" (case-insensitive), a region page opens before this
 * page closes. Tapping a grid item sets SelectedCountry; any other country pops this page at once.
 * For Spain, the region page's Disappearing event writes the chosen region onto the same country
 * object, pops this page and calls the handler a second time. Each time the page appears it
 * refreshes the view model's icon, registers the view model as a listener and re-subscribes to the
 * connect and stop messages, which it drops on disappearing.
 */
using System;

using Xamarin.Forms;

using TachoGraphApp.ViewModels.AppSupport;
using TachoGraphApp.Localisation;
using TachoGraphApp.UserControls;
using DLToolkit.Forms.Controls;
using TachoGraphApp.Models;
using Device = Xamarin.Forms.Device;
using GalaSoft.MvvmLight.Messaging;
using TachoGraphApp.Messages;
using TachoGraphApp.Interfaces;
using TachoGraphApp.CustomLayouts.TouchEffect;

namespace TachoGraphApp.Views.AppSupport
{
    public partial class SelectCountryPage : Xamarin.Forms.ContentPage
    {
        SelectCountryPageViewModel viewModel;
        /// <summary>
        /// Static, so every instance shares it; each constructor call replaces the handler that all
        /// pages then report to.
        /// </summary>
        static ICountrySelectionPage handler;

        SelectCountryPage()
        {
        }

        public SelectCountryPage(ICountrySelectionPage _handler)
        {
            InitializeComponent();
            handler = _handler;
            viewModel = new SelectCountryPageViewModel();
            BindingContext = viewModel;

        }

        public CountriesListModel SelectedCountry { get; set; }

        /// <summary>
        /// Declared async void as an event handler; any exception, including from navigation, is
        /// caught and dropped.
        /// </summary>
        public async void OnGridItemTapped(object sender, EventArgs args)
        {
            try
            {
                if (sender is TouchEffectGrid)
                {
                    if ((sender as TouchEffectGrid).BindingContext == null)
                    {
                        return;
                    }

                    SelectedCountry = (sender as TouchEffectGrid).BindingContext as CountriesListModel;

                    if (SelectedCountry == null)
                    {
                        return;
                    }
                    else
                    {
                        if (handler != null)
                        {
                            // Called before navigation, so for Spain the handler first receives
                            // the country without a region and again after one is chosen.
                            handler.GetSelectedCountry(SelectedCountry);
                        }

                        if (SelectedCountry.CountryCode.ToLower() != "ES".ToLower())
                        {
                            await Navigation.PopAsync();
                            return;
                        }
                        else
                        {
                            SelectRegionPage countryRegion = new SelectRegionPage();
                            await Application.Current.MainPage.Navigation.PushAsync(countryRegion);
                            // Attached after the push completes; the callback runs whenever the
                            // region page disappears, whether or not a region was picked.
                            countryRegion.Disappearing += CountryRegionDisappearing;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        void CountryRegionDisappearing(object sender, EventArgs e)
        {
            try
            {
                if (SelectedCountry != null)
                {
                    SelectRegionPage countryregionpage = (SelectRegionPage)sender;

                    if (countryregionpage == null)
                    {
                        return;
                    }

                    // Leaving the region page without a choice keeps this page open and skips the
                    // second handler call.
                    if (countryregionpage.SelectedRegion == null)
                    {
                        return;
                    }
                    else
                    {
                        // Not awaited, so the region is assigned and the handler called while the
                        // pop is still running.
                        Navigation.PopAsync();
                        SelectedCountry.CurrentRegion = countryregionpage.SelectedRegion;
                        if (handler != null)
                        {
                            handler.GetSelectedCountry(SelectedCountry);
                        }
                    }
                }
            }
            catch (Exception ex)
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
                this.viewModel.UpdateZensavioIcon(true);

                if (App.SlClient != null)
                    App.SlClient.AddZensaVioListener(viewModel);
            }

            // Unsubscribing first keeps repeated appearances from stacking duplicate callbacks for
            // the same message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    this.viewModel.UpdateZensavioIcon(true);

                    if (App.SlClient != null)
                        App.SlClient.AddZensaVioListener(viewModel);
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            // A stop message hides the loading indicator and switches the icon off, the reverse of
            // the connect message.
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {

                if (viewModel != null)
                {
                    this.viewModel.HideLoading();
                    this.viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the message subscriptions are dropped here; the listener registration made on
            // appearing is left as is.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
    }
}
