/*
 * Code-behind for a page that shows driver card download data and keeps it in step with app-wide
 * flags on App (SlClient, IsDCUploading, IsSLListnerBusy, LastMode). When the page appears, it
 * hooks the app's resume event, refreshes the view model and subscribes to two MessagingCenter
 * messages. When it disappears, it undoes all three and resets mode state unless work is still in
 * progress. The connect message re-attaches the view model as a listener on App.SlClient, while
 * the stop message clears busy state. A back press during a download is blocked and marks a
 * cancel.
 */
using System;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.DriverCardDownload;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.DriverCardDownload
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverCardDownloadView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and also used as the BindingContext, so the page and its
        /// bindings share one view model.
        /// </summary>
        public DriverCardDownloadViewModel viewModel;
        public DriverCardDownloadView()
        {
            InitializeComponent();
            BindingContext = viewModel = new DriverCardDownloadViewModel();
        }

        private void Handle_OnResumeHandler(object sender, EventArgs e)
        {

            // Data is reloaded on resume only when a client exists and neither an upload nor a
            // listener operation is in progress.
            if (App.SlClient != null && (!App.IsDCUploading && !App.IsSLListnerBusy))
            {
                viewModel.UpdateZensavioIcon(true);
                viewModel.GetDCDData();
            }
        }

        protected override void OnAppearing()
        {
            (Xamarin.Forms.Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;
            base.OnAppearing();
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            // Passed true here and false in OnDisappearing, so this setting follows the page's
            // visibility.
            Utility.EnableDisableScreenTimeout(true);
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                // During an upload the view model is registered again as a listener on the client;
                // otherwise data is fetched only when the listener is not busy.
                if (App.IsDCUploading)
                {
                    viewModel.GetDCDData();
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
                else if (!App.IsSLListnerBusy)
                {
                    viewModel.GetDCDData();
                }
            }



            // Unsubscribing first keeps a repeated OnAppearing from adding a second callback for
            // the same message.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                    {
                        // The busy and mode flags are cleared before the listener is re-added, so
                        // the page starts from an idle state after connecting.
                        App.IsSLListnerBusy = false;
                        App.LastMode = ReplyMode.NULL;
                        viewModel.IsDownloading = false;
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
                    App.IsSLListnerBusy = false;
                    App.LastMode = ReplyMode.NULL;
                    viewModel.IsDownloading = false;
                    viewModel.UpdateZensavioIcon(false);
                }
            });

        }

        protected override void OnDisappearing()
        {

            (Xamarin.Forms.Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
            if (viewModel != null)
            {
                viewModel.HideLoading();
                // Mode and download flags are left untouched while a listener operation or upload
                // is still running.
                if (!App.IsSLListnerBusy && !App.IsDCUploading)
                {
                    App.LastMode = ReplyMode.NULL;
                    viewModel.IsDownloading = false;
                }
            }

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            Utility.EnableDisableScreenTimeout(false);
        }

        protected override bool OnBackButtonPressed()
        {
            // When idle or uploading, back navigation goes ahead and both reply modes are reset;
            // during a download it returns true to block navigation, sets cancelTapped and shows
            // the loading overlay.
            if (!viewModel.IsDownloading || App.IsDCUploading)
            {
                App.LastMode = ReplyMode.NULL;
                App.RMode = ReplyMode.NULL;
            }
            else
            {
                viewModel.cancelTapped = true;
                viewModel.ShowLoading(null, null);
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
