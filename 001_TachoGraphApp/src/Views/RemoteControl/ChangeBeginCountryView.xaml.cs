/*
 * A Xamarin.Forms page that lists countries and lets the user pick the begin or end country
 * through ChangeCountryViewModelBelow3. The constructor builds the view model from the
 * isBeginCountry flag, binds the page to it and chooses the page title. While the page is visible,
 * it keeps the view model's ZensaVio icon in step with connect and stop messages from
 * MessagingCenter and registers the view model as a listener on App.SlClient. Leaving the page
 * drops both subscriptions. Tapping a grid row hands that row's country model to the view model as
 * the selected item.
 */
using System;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels.RemoteControl;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.RemoteControl
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeBeginCountryView
    {
        #region Fields
        private readonly ChangeCountryViewModelBelow3 viewModelBelow3;
        /// <summary>
        /// Holds the same object as viewModelBelow3, typed as the abstract base so the tap handler
        /// sets the selection through that type.
        /// </summary>
        private readonly ChangeCountryViewAbstract viewAbstract;
        #endregion

        public ChangeBeginCountryView(bool isBeginCountry, string title = null) : base()
        {
            InitializeComponent();

            // Sets the back-button text shown on pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));
            viewModelBelow3 = new ChangeCountryViewModelBelow3(isBeginCountry);
            viewAbstract = viewModelBelow3;
            BindingContext = viewModelBelow3;

            // A caller-supplied title wins; otherwise the translation key follows isBeginCountry.
            // The header label and the page Title always get the same text.
            if (title == null)
            {
                if (isBeginCountry)
                {
                    bar_title.Text = Title = TranslateExtension.ProvideValue("change_begin_country");
                }
                else
                {
                    bar_title.Text = Title = TranslateExtension.ProvideValue("change_end_country");
                }
            }
            else
            {
                bar_title.Text = Title = title;
            }

            // Black at 38% opacity.
            searchBar.TextColor = Color.FromRgba(0, 0, 0, 0.38);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModelBelow3 != null)
            {
                viewModelBelow3.UpdateZensavioIcon(true);
                // The view model is registered as a listener only while a client exists; a
                // connection made later is picked up by the ZensaVioConnectResponse handler
                // below.
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModelBelow3);
                }
            }

            // Unsubscribing first keeps a single handler when the page appears again without
            // having disappeared in between.
            MessagingCenter.Unsubscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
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

            MessagingCenter.Unsubscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModelBelow3 != null)
                {
                    viewModelBelow3.UpdateZensavioIcon(false);
                }
            });

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<Messages.ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<Messages.StopZensaVioResponse>(this, "StopZensaVioResponse");
        }

        public void OnGridItemTapped(object sender, EventArgs args)
        {
            try {
                // Only TouchEffectGrid senders count. If the binding context is another type, the
                // cast throws and the empty catch leaves the selection unchanged.
                if (sender is TouchEffectGrid) {
                    if ((sender as TouchEffectGrid).BindingContext == null) return;
                    var item = (Models.CountriesListModel)(sender as TouchEffectGrid).BindingContext;
                    if (item == null) return;
                    viewAbstract.CountriesListSelectedItem = item;
                }
            } catch (Exception) { }
        }
    }
}
