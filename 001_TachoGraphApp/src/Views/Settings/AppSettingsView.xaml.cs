/*
 * Backs a settings page that binds a SettingsViewModel and, while the page is visible, keeps it in
 * sync with a ZensaVio connection. It does so by registering the view model as a listener on
 * App.SlClient and handling two MessagingCenter messages. Taps on rows open the country,
 * working-time, diagnostic and logs pages or a time-picker popup. The static IsTapped flag blocks
 * repeat taps while a navigation is pending. OnAppearing clears that flag, and so do the failure
 * paths. The chosen country comes back through GetSelectedCountry, which writes it into
 * PreferencesUtil.
 */
using Rg.Plugins.Popup.Extensions;

using System;
using System.Linq;

using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.Settings;
using TachoGraphApp.Views.AppSupport;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class AppSettingsView : ContentPage, ICountrySelectionPage
    {
        /// <summary>
        /// Created once in the constructor; the same instance serves as the binding context, the
        /// ZensaVio listener and the view model handed to TimePickerPopup.
        /// </summary>
        private readonly SettingsViewModel viewModel;
        public static bool IsDiagTapped = false;
        /// <summary>
        /// Static, so it is shared by every instance of this page; while true, the country, time
        /// and diagnosis taps do nothing.
        /// </summary>
        public static bool IsTapped = false;

        public AppSettingsView()
        {
            InitializeComponent();
            App.veiwModelNumber = 9;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);
            // Assigned in one expression so the field and the bound UI refer to the same object.
            BindingContext = viewModel = new SettingsViewModel();
            DashboardPage.SetCurrentCountry();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back from a pushed page raises OnAppearing again, so clearing the flag here
            // re-enables taps that were blocked before navigating.
            IsTapped = false;
            App.RMode = ReplyMode.NULL;
            // Runs on every appearance, so the view model is re-initialised and re-registered each
            // time the page is shown.
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                viewModel.InitMe();
                // Passing true shows the connected state straight away; the stop message below is
                // what sets it to false.
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            // Unsubscribing before subscribing keeps exactly one handler per message, even after
            // OnAppearing has run several times.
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
            // A stop response hides the loading indicator and switches the icon to its
            // disconnected state.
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
            App.LastMode = ReplyMode.NULL;
            // Both subscriptions are dropped while the page is hidden and restored by
            // BindAndSubscribeMe on the next OnAppearing.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        #region ICountrySelectionPage Implementation

        /// <summary>
        /// Callback from SelectCountryPage: once with the country, and for Spain again with the
        /// chosen region.
        /// </summary>
        public void GetSelectedCountry(CountriesListModel country)
        {
            try
            {
                // A null country leaves IsTapped set to true, so taps stay blocked until
                // OnAppearing clears the flag.
                if (country == null)
                {
                    IsTapped = true;
                    return;
                }

                PreferencesUtil.CountryName = country.CountryName;
                PreferencesUtil.CountryCode = country.CountryCode;
                PreferencesUtil.CountryHex = country.CountryHex;
                PreferencesUtil.CountryFlag = country.FlagSource;
                // The region is reset before the Spain check, so a region saved for an earlier
                // choice never stays with a different country.
                PreferencesUtil.CountryRegionHex = UIConstants.DefaultRegion;
                PreferencesUtil.CountryRegion = string.Empty;

                if (StringHelper.EqualsIgnoreCase(PreferencesUtil.CountryHex, UIConstants.CountrySpainHex))
                {
                    // If Spain is chosen without a CurrentRegion, the default region hex and the
                    // empty region name remain.
                    if (country.CurrentRegion != null)
                    {
                        PreferencesUtil.CountryRegionHex = country.CurrentRegion.RegionHex;
                        PreferencesUtil.CountryRegion = country.CurrentRegion.RegionName;
                    }
                }
            }
            catch (Exception)
            {
                // On any exception the flag is cleared, so the user can tap again.
                IsTapped = false;
            }
        }
        #endregion

        private void DiagnosisIssue_Tapped(object sender, EventArgs e)
        {
            if (IsTapped)
            {
                return;
            }
            IsTapped = true;

            // Diagnosis needs both a client and a view model; the push is queued on the main
            // thread and the handler returns before it completes.
            if (App.SlClient != null && viewModel != null)
            {
                App.child_model = VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL;
                Utility.ShowLoading(TranslateExtension.ProvideValue("please_wait"), null);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new DiagnosticView());
                });
            }
            else
            {
                // On the failure path the flag is cleared immediately, so the user can retry after
                // reading the message.
                IsTapped = false;
                Utility.ShowMessage(TranslateExtension.ProvideValue("please_check_zensavio_connection"), null);
            }
        }

        private async void OnCountry_Tapped(object sender, EventArgs e)
        {
            if (IsTapped)
            {
                return;
            }
            IsTapped = true;
            try
            {
                // Enumerable.Last throws on an empty stack; the catch below handles that and
                // clears the flag.
                var currentPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
                if (currentPage == null)
                {
                    IsTapped = false;
                    return;
                }
                // If SelectCountryPage is already on top, nothing is pushed and IsTapped stays
                // true until OnAppearing.
                if (currentPage.GetType() != typeof(SelectCountryPage))
                {
                    await Navigation.PushAsync(new SelectCountryPage(this));
                }
            }
            catch (Exception)
            {
                IsTapped = false;
            }
        }

        private async void OnTime_Tapped(object sender, EventArgs e)
        {
            if (IsTapped)
            {
                return;
            }
            IsTapped = true;

            try
            {
                var currentPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
                if (currentPage == null)
                {
                    IsTapped = false;
                    return;
                }
                // Same guard as the country tap: a second SelectWorkingTimePage is never pushed on
                // top of an existing one.
                if (currentPage.GetType() != typeof(SelectWorkingTimePage))
                {
                    await Navigation.PushAsync(new SelectWorkingTimePage());
                }
            }
            catch (Exception)
            {
                IsTapped = false;
            }
        }

        private void OnRemoteControl_Toggled(object sender, ToggledEventArgs e)
        {
            // The switch value is read from the view model: true stores RestActivityUnknownTrue
            // and false stores UnknownActivityUnknownTrue.
            if (viewModel.RemoteControlSwitch)
                PreferencesUtil.ManualEntryConfigureRestOrUnknown = UIConstants.RestActivityUnknownTrue;
            else
                PreferencesUtil.ManualEntryConfigureRestOrUnknown = UIConstants.UnknownActivityUnknownTrue;
        }

        /// <summary>
        /// Unlike the other tap handlers this one has no IsTapped guard; it identifies the row by
        /// comparing its Data text with translated strings.
        /// </summary>
        private async void OnAttempts_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is StackLayout layout)
                {
                    if (layout.BindingContext == null)
                        return;

                    var selectedValues = layout.BindingContext as SettingsChildClass;
                    if (selectedValues == null)
                        return;

                    if (selectedValues.Data == TranslateExtension.ProvideValue("first_attempt") || selectedValues.Data == TranslateExtension.ProvideValue("second_attempt") || selectedValues.Data == TranslateExtension.ProvideValue("third_attempt"))
                    {
                        // Maps the row text to an attempt number, e.g. the "second_attempt"
                        // translation gives 2; only the third attempt reaches the final 3.
                        int selected = (selectedValues.Data == TranslateExtension.ProvideValue("first_attempt")) ? 1 : (selectedValues.Data == TranslateExtension.ProvideValue("second_attempt")) ? 2 : 3;
                        await Navigation.PushPopupAsync(new TimePickerPopup(selected, viewModel));
                    }
                    else if (selectedValues.Data == TranslateExtension.ProvideValue("logs"))
                    {
                        var currentPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
                        if (currentPage == null)
                        {
                            return;
                        }
                        // Pushes LogsView with animation unless it is already on top of the stack.
                        if (currentPage.GetType() != typeof(LogsView))
                        {
                            await Navigation.PushAsync(new LogsView(), true);
                        }
                    }
                    else
                    {
                        // Rows whose text matches none of the four translations are ignored.
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
