/*
 * A Xamarin.Forms page for the vehicle check list, backed by a VehicleCheckViewModel that it
 * creates and binds as its context. Each time the page appears, it resets the view model's button
 * and search flags and restores the stored odometer. When App.SlClient is set, it also switches to
 * read-only search and registers the view model as a listener. It subscribes to two
 * MessagingCenter messages that refresh the connection icon, and removes both subscriptions when
 * the page disappears. The back button is intercepted, and the event handlers pass taps and entry
 * input to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.VehicleCheck;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.VehicleCheck
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleCheckView : ContentPage
    {
        private readonly VehicleCheckViewModel viewModel;
        public VehicleCheckView()
        {
            viewModel = new VehicleCheckViewModel();
            // The style is assigned before InitializeComponent and the BindingContext assignment,
            // so the bound comment button already has it when the binding first takes effect.
            viewModel.AddCommentButtonStyle = (Style)Application.Current.Resources["AddCommentDisablebtnStyle"];
            InitializeComponent();
            BindingContext = viewModel;
            // With App.SlClient set, col1 gets all the star width and col2 gets zero, so the
            // second column collapses. Otherwise the split is 7.5 to 2.5, which is 75% and 25% of
            // the grid.
            if (App.SlClient != null)
            {
                col1.Width = new GridLength(10, GridUnitType.Star);
                col2.Width = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                col1.Width = new GridLength(7.5, GridUnitType.Star);
                col2.Width = new GridLength(2.5, GridUnitType.Star);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.RMode = ReplyMode.NULL;
            BindAndSubscribeMe();
        }
        /// <summary>
        /// The order of steps matters here. Flags are first set to their defaults, then the
        /// App.SlClient branch overrides them, then both message subscriptions are refreshed.
        /// </summary>
        public void BindAndSubscribeMe()
        {
            try
            {
                if (viewModel != null)
                {
                    viewModel.IsFromDisappearing = false;
                    // The send button starts disabled and is enabled only when the list exists and
                    // holds at least one entry.
                    viewModel.IsSendChecklistEnabled = false;
                    viewModel.UpdateZensavioIcon(true);
                    if (viewModel.VehicleCheckList != null && viewModel.VehicleCheckList.Count > 0) viewModel.IsSendChecklistEnabled = true;
                    viewModel.IsSaveButtonVisible = viewModel.IsSearchVisible = true;
                    viewModel.IsReadOnlySearchVisible = false;
                    viewModel.Odometer = PreferencesUtil.VCNonZensavioOdometer;
                    if (App.SlClient != null)
                    {
                        // This overrides the save and search visibility set just above, hiding
                        // editing controls in favour of the read-only search.
                        viewModel.IsSessionOpenRun = viewModel.IsSaveButtonVisible = viewModel.IsSearchVisible = false;
                        viewModel.IsReadOnlySearchVisible = true;
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
                // Unsubscribing before subscribing keeps a single handler per message for this
                // page, even though this runs on every appearance.
                MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
                MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
                {
                    if (viewModel != null)
                    {
                        viewModel.UpdateZensavioIcon(true);
                        if (App.SlClient != null)
                            App.SlClient.AddZensaVioListener(viewModel);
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
            catch (Exception ex)
            {
                // Any exception is written to the console and swallowed, so a failure part-way
                // leaves the later flags or subscriptions unset.
                ConsoleManager.WriteLine($"{ex}");
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.LastMode = ReplyMode.NULL;
            // Removing both subscriptions stops their handlers touching the view model while the
            // page is hidden; OnAppearing adds them back.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }
        /// <summary>
        /// Returning true cancels the default back navigation. A changed status is closed first.
        /// When SendCheckList is true, the default back proceeds. Otherwise a confirmation dialog
        /// is shown, and the page is popped only if the user confirms.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (viewModel.IsDTCOStatusChanged)
            {
                viewModel.ChangeCurrentStatusOnClosing();
                return true;
            }
            if (viewModel.SendCheckList)
                return false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await Utility.UserAction(TranslateExtension.ProvideValue("vehiclecheck"), TranslateExtension.ProvideValue("vc_data_not_saved"), TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")))
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            });

            // True is returned right away, before the dialog resolves, so the page stays open
            // unless the confirmation later pops it.
            return true;
        }

        #region Event Handler
        /// <summary>
        /// The tapped button's VehicleCheckParameter flips its status between 1 and 2. Any other
        /// value, such as 0, becomes 1. The description is cleared and the view model then
        /// refreshes the button state.
        /// </summary>
        private void StatusImageTapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    var validityButton = sender as Button;
                    if (validityButton != null)
                    {
                        if (validityButton.BindingContext == null) return;
                        var status = validityButton.BindingContext as VehicleCheckParameter;
                        if (status == null) return;
                        status.Description = string.Empty;
                        status.VehcileCheckPointStatus = status.VehcileCheckPointStatus == 1 ? 2 : 1;
                        viewModel.UpdateButtonStatus();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Tapping a header frame passes its VehicleCheckModel to Reset. Frames bound to anything
        /// else are ignored.
        /// </summary>
        private void AccordianClickHandler(object sender, EventArgs e)
        {
            try
            {
                if (sender is Frame)
                {
                    var frameHeader = sender as Frame;
                    if (frameHeader.BindingContext == null) return;
                    var status = frameHeader.BindingContext as VehicleCheckModel;
                    if (status != null)
                    {
                        viewModel.Reset(status);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is Frame)
                {
                    var UserInput = sender as Frame;
                    var status = UserInput.BindingContext;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Removes the last character when the new text contains any non-digit; for example, "12a"
        /// becomes "12". Setting Text raises this handler again with the shortened value, which
        /// then passes the check.
        /// </summary>
        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            try
            {
                if (args.OldTextValue == args.NewTextValue)
                    return;
                else
                {
                    if (!string.IsNullOrWhiteSpace(args.NewTextValue))
                    {
                        bool isDigitsOnly = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                        if (!isDigitsOnly)
                        {
                            ((Entry)sender).Text = args.NewTextValue.Remove(args.NewTextValue.Length - 1);
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// The Completed event runs the VRN search only when the command's CanExecute allows it.
        /// </summary>
        private void VRNEntryCompleted(object sender, EventArgs e)
        {
            try
            {
                if (viewModel == null) return;
                if (viewModel.SearchVRNCommand.CanExecute(null))
                    viewModel.SearchVRNCommand.Execute(null);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
