/*
 * Shows a calendar of driver activity and keeps it tied to the App.SlClient listener while the
 * page is on screen. The constructor gives the view model this page as its ICalenderDownload, so
 * the view model can call CalenderDownloadCompleted to mark days as driving (filled) or
 * non-driving (bordered). OnAppearing hooks app resume and runs BindAndSubscribeMe, which
 * registers the view model as listener and subscribes to connect and stop messages. OnDisappearing
 * undoes these steps. The page, the view model and App share App.IsSLListnerBusy, App.LastMode and
 * viewModel.IsDownloading to track whether a download is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TachoGraphApp.Calendar;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.DriverActivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.DriverActivity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverActivityView : ContentPage, ICalenderDownload
    {
        /// <summary>
        /// CalenderDownloadCompleted replaces this with the instance it receives.
        /// </summary>
        DriverActivityViewModel viewModel;

        public DriverActivityView()
        {

            InitializeComponent();
            // Passing this lets the view model call CalenderDownloadCompleted back on this page.
            viewModel = new DriverActivityViewModel(this);
            BindingContext = viewModel;
            // Sends date taps on the calendar to the view model's CalendarDateChosen command.
            calendar_view.SetValue(Calendar.Calendar.DateCommandProperty, viewModel.CalendarDateChosen);
        }

        /// <summary>
        /// Stores the received view model before the null checks, so a null argument also clears
        /// the field.
        /// </summary>
        public void CalenderDownloadCompleted(DriverActivityViewModel _viewModel)
        {
            viewModel = _viewModel;
            if (viewModel == null)
            {
                return;
            }
            if (viewModel.CalendarButtonList == null)
            {
                return;
            }

            // Copies each filtered sequence into a new ObservableCollection before setting the
            // bindable property; for example, three buttons with two IsDriving give two filled
            // dates and one bordered date.
            var driving = viewModel.CalendarButtonList.Where(b => b.IsDriving);
            if (driving != null)
            {
                driving = new ObservableCollection<CalendarButtonModel>(driving);
                calendar_view.SetValue(Calendar.Calendar.FilledButtonDatesProperty, driving);
            }
            var nondriving = viewModel.CalendarButtonList.Where(b => !b.IsDriving);
            if (nondriving != null)
            {
                nondriving = new ObservableCollection<CalendarButtonModel>(nondriving);
                calendar_view.SetValue(Calendar.Calendar.BorderedButtonDatesProperty, nondriving);
            }
            if (driving != null || nondriving != null)
            {
                indicator_view.IsVisible = true;
            }
            else
            {
                indicator_view.IsVisible = false;
            }
        }

        /// <summary>
        /// On app resume, if the listener is still busy, the loading spinner is shown again.
        /// </summary>
        void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            viewModel.UpdateZensavioIcon(true);
            if (App.SlClient != null && App.IsSLListnerBusy)
            {
                viewModel.ShowLoading(TranslateExtension.ProvideValue("calendar_data_progress_message"));
            }
        }

        protected override void OnAppearing()
        {
            var currentApp = Xamarin.Forms.Application.Current as App;
            // The handler is added on every appearance and removed in OnDisappearing, so only one
            // subscription is active at a time.
            currentApp.OnResumeHandler += Handle_OnResumeHandler;
            base.OnAppearing();
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            // Paired with EnableDisableScreenTimeout(false) in OnDisappearing.
            Utility.EnableDisableScreenTimeout(true);
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    // The listener is only re-added when no download is running; during a
                    // download, Android shows the spinner again instead.
                    if (!viewModel.IsDownloading)
                    {
                        #region Note
                        // Here we are subscribing again to SlClient to receive response when app returns back
                        // from any sub views like upload view, download view or load from file view
                        #endregion
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                    else
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            viewModel.ShowLoading(TranslateExtension.ProvideValue("calendar_data_progress_message"));
                        }
                    }
                }
                else
                {
                    // With no SlClient, the view model falls back to calendar data downloaded
                    // earlier.
                    viewModel.ShowOldDownloadedCalendarData();
                }

            }
            // Unsubscribing first keeps repeated appearances from registering the same callback
            // twice.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    viewModel.IsInitCompleted = false;
                    if (App.SlClient != null)
                    {
                        // A connect response clears the busy flag, mode and download state before
                        // the view model is registered as listener again.
                        App.IsSLListnerBusy = false;
                        App.LastMode = ReplyMode.NULL;
                        viewModel.IsDownloading = false;
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            // A stop response hides the spinner, clears the same download state and updates the
            // icon with false.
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
            var currentApp = Xamarin.Forms.Application.Current as App;
            currentApp.OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
            if (viewModel != null)
            {
                viewModel.HideLoading(); // This is important here, we should release spinner view, before unsubscribing messages to remove zensavio listener 
                #region Note
                // Don't set IsInitCompleted variable here, it's actually when file gets downloaded(initilization) 
                // and when download to file, download event gets trigger all unnecessary functions because IsDownloading is set to set and messagecategory is INITCMPLT
                #endregion
                if (!App.IsSLListnerBusy)
                {
                    // These are only reset when the listener is idle, so a download still running
                    // keeps its state for when the page appears again.
                    App.LastMode = ReplyMode.NULL;
                    viewModel.IsDownloading = false;
                }
            }
            // Once both subscriptions are removed, neither message reaches this page while it is
            // hidden.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            Utility.EnableDisableScreenTimeout(false);
        }
        protected override bool OnBackButtonPressed()
        {
            // During a download, back marks the download as cancelled, shows the spinner with no
            // message and returns true so the page stays open.
            if (viewModel.IsDownloading)
            {
                viewModel.cancelTapped = true;
                viewModel.ShowLoading(null);
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
