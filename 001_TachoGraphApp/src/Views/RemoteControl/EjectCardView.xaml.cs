/*
 * Page whose view model is its binding context. Each time it appears it sets the view model's icon
 * on and registers the view model as a listener on App.SlClient. It subscribes to two
 * MessagingCenter messages that turn the icon on or off, and fills the view model's country and
 * region from PreferencesUtil. The subscriptions are removed when the page disappears.
 */
using System;
using System.Linq;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EjectCardView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared by the appearance logic, both message
        /// handlers and the SlClient listener registration.
        /// </summary>
        private readonly EjectCardViewModelBelow3 viewModelBelow3;
        public EjectCardView()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));
            viewModelBelow3 = new EjectCardViewModelBelow3();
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

            // Unsubscribing first keeps repeated appearances from stacking handlers, so one
            // message runs the callback only once.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // Repeats the appearance step, so the view model is registered on whatever SlClient
            // exists when the connect response arrives.
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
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

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(false);
                }
            });

            // With no stored end country, DashboardPage.SetCurrentCountry supplies the current
            // one. Otherwise, unless a country was just picked, the current country fields are
            // overwritten with the End* values.
            if (string.IsNullOrEmpty(PreferencesUtil.EndCountryName))
            {
                DashboardPage.SetCurrentCountry();
            }
            else if (!App.IsCountrySelected)
            {
                PreferencesUtil.CountryHex = PreferencesUtil.EndCountryHex;
                PreferencesUtil.CountryRegionHex = PreferencesUtil.EndCountryRegionHex;
                PreferencesUtil.CountryCode = PreferencesUtil.EndCountryCode;
                PreferencesUtil.CountryFlag = PreferencesUtil.EndCountryFlag;
                PreferencesUtil.CountryName = PreferencesUtil.EndCountryName;
                PreferencesUtil.CountryRegion = PreferencesUtil.EndCountryRegion;
            }
            // Cleared so the next appearance falls back to the End* values unless a new selection
            // sets the flag again.
            App.IsCountrySelected = false;
            viewModelBelow3.EndCountryFlag = PreferencesUtil.CountryFlag;
            viewModelBelow3.EndCountry = PreferencesUtil.CountryName;
            viewModelBelow3.PLACE_COUNTRY = PreferencesUtil.CountryHex;
            // Only the Spain country hex keeps the stored region hex. Any other country gets
            // DefaultRegion.
            if (viewModelBelow3.PLACE_COUNTRY.Contains(UIConstants.CountrySpainHex))
            {
                viewModelBelow3.PLACE_REGION = PreferencesUtil.CountryRegionHex;
            }
            else
            {
                viewModelBelow3.PLACE_REGION = UIConstants.DefaultRegion;
            }

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page stops both messages from updating its view model.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
