/*
 * Adds comments for a vehicle check by working on the VehicleCheckViewModel handed in by the
 * caller. On appearing it calls UpdateZensavioIcon(true) and registers the view model as a
 * listener on App.SlClient. It also subscribes to connect and stop messages that repeat or reverse
 * that state, and it drops both subscriptions on disappearing. Every text change totals the
 * comment descriptions against a 512-character limit. Both back paths ask for confirmation before
 * leaving unless AddCommentSaveButton is set.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels.VehicleCheck;
using TachoGraphApp.OfflineDatabase;

namespace TachoGraphApp.Views.VehicleCheck
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleCheckAddComment : ContentPage
    {
        private readonly VehicleCheckViewModel viewModel;

        public VehicleCheckAddComment(VehicleCheckViewModel _viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel = _viewModel;
            NavigationPage.SetHasBackButton(this, false);
            // Starts false, so leaving the page asks about unsaved data until the view model sets
            // this flag to true.
            viewModel.AddCommentSaveButton = false;
        }
        #region Page Method

        //This method used to load view model's methods when page appearing..
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindAndSubscribeMe();
        }

        //This method used to assign null to properties when page disappearing..
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.LastMode = ViewModels.ReplyMode.NULL;
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                    App.SlClient.AddZensaVioListener(viewModel);
            }

            // Unsubscribing first means repeated appearances keep a single handler, so each
            // message runs the callback once.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // A connect message repeats the appearing setup, and re-adds the listener only when a
            // client exists.
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                        App.SlClient.AddZensaVioListener(viewModel);
                }
            }, null);

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            // A stop message hides the loading indicator and sets the icon off.
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
                {
                    if (viewModel != null)
                    {
                        viewModel.HideLoading();
                        viewModel.UpdateZensavioIcon(false);
                    }
                }, null);
        }

        private readonly int MAX_COMMENT_CHARS = 512;

        private void CommentsEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (viewModel == null)
                    return;

                if (viewModel.VehicleCheckCommentList != null && viewModel.VehicleCheckCommentList.Count > 0)
                {
                    // Totals the descriptions of every status-2 comment, not only the entry being
                    // typed in; for example, 300 and 250 characters give 550, which is over 512.
                    // Any exception here is caught and logged below.
                    var ChkLimit = viewModel.VehicleCheckCommentList.Where(w => w.VehcileCheckPointStatus == 2).Sum(s => s.Description.Length);
                    if (ChkLimit == 0)
                        return;

                    // Only warns: the text is not cut, and the message shows again on each
                    // keystroke while the total stays over the limit.
                    if (ChkLimit > MAX_COMMENT_CHARS)
                        Utility.ShowMessage(string.Format(TranslateExtension.ProvideValue("vc_checklist_max_comment"), MAX_COMMENT_CHARS));
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false lets the platform carry out its normal back navigation.
            if (viewModel.AddCommentSaveButton)
                return false;

            // The dialog cannot be awaited in this synchronous override. It is queued on the main
            // thread while true is returned at once to cancel the default back, and the page pops
            // only if the user confirms.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var isConfirm = await Utility.UserAction(TranslateExtension.ProvideValue("vehiclecheck"),
                 TranslateExtension.ProvideValue("vc_data_not_saved"), TranslateExtension.ProvideValue("ok"),
                 TranslateExtension.ProvideValue("cancel"));

                if (isConfirm)
                    await Navigation.PopAsync(); //Just return to vehicle check details page and not saving anything..
                return;
            });

            return true;
        }

        //Handle when user pressed back button
        private async void Nav_Back_Tapped(object sender, EventArgs e)
        {
            // Follows the same rule as the hardware back button for the on-screen back tap.
            if (viewModel.AddCommentSaveButton)
            {
                await Navigation.PopAsync();
                return;
            }

            var isConfirm = await Utility.UserAction(TranslateExtension.ProvideValue("vehiclecheck"),
              TranslateExtension.ProvideValue("vc_data_not_saved"), TranslateExtension.ProvideValue("ok"),
              TranslateExtension.ProvideValue("cancel"));

            if (isConfirm)
                await Navigation.PopAsync();//Just return to vehicle check details page and not saving anything..
        }
        #endregion
    }
}
