/*
 * Code-behind for a page that adds or edits one manual activity entry. The constructor binds the
 * supplied view model, gives it the neighbouring entries and fills its activity list. It then
 * starts the async initialisation of the dates and country, and hooks the time-picker checks.
 * While the page is visible it listens for ZensaVio connect and stop messages, and it pings the
 * view model when reply data is present. A 5-second timer keeps moving the view model's maximum
 * date bound forward, and it runs only when the page opens without reply data.
 */
using DLToolkit.Forms.Controls;
using System;
using System.ComponentModel;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddActivityview : ContentPage
    {
        private readonly ManualEntryViewModelBelow30 viewModel;
        /// <summary>
        /// Chooses between the Add and Edit set-up branches in InitMe, where it arrives as a
        /// parameter.
        /// </summary>
        private readonly AddActivityViewOperations currentOperation;
        /// <summary>
        /// The entry being edited, or whatever the caller passes for Add; when it is null, the
        /// end-time check does nothing and the start-time check is skipped.
        /// </summary>
        private readonly ManualEntry editEntry;

        /// <summary>
        /// Gates the timer callback, so a tick that is already queued after StopUpdateTimePing
        /// changes nothing.
        /// </summary>
        private bool startUpdateTimePing = false;
        private Timer pingUpdateTimeTimer;

        /// <summary>
        /// Sets up the page in this order: bind the view model, fill in the entries, load the
        /// activity list and then start InitMe. InitMe is async void, so its awaited part may
        /// finish after the constructor returns. The picker handlers are attached afterwards and
        /// rely on viewModel.IsDateTimeSetFromInit to ignore changes made during initialisation.
        /// </summary>
        public AddActivityview(ManualEntryViewModelBelow30 viewModelDetail, AddActivityViewOperations operation, ManualEntry currentEntry, ManualEntry lastEntry, ManualEntry nextEntry, DateTime minDateTime, DateTime maxDateTime, bool hasReplyData)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));
            currentOperation = operation;
            editEntry = currentEntry;

            viewModel = viewModelDetail;
            BindingContext = viewModel;
            viewModel.HasReplyData = hasReplyData;
            viewModel.LastEntry = lastEntry;
            viewModel.NextEntry = nextEntry;
            viewModel.PopulateActivityList();
            InitMe(operation, minDateTime, maxDateTime);
            // The save button starts with the disabled style; InitMe may later set
            // SaveButtonEnableDisable.
            viewModel.SaveButtonStyle = (Style)Application.Current.Resources["AddActivitySaveDisableButton"];
            tpToTime.PropertyChanged += ToTimePickerPropertyChanged;
            tpStartTime.PropertyChanged += TpStartTimePropertyChanged;
            // The max-bound refresh timer runs only for pages opened without reply data; the tick
            // checks HasReplyData again.
            if (!hasReplyData)
            {
                StartUpdateTimePing();
            }
        }

        /// <summary>
        /// Sets the title, prepares the begin country for Add and then awaits the view model's date
        /// set-up before limiting both date pickers to the given range.
        /// </summary>
        private async void InitMe(AddActivityViewOperations currentOperation, DateTime MinDateTime, DateTime MaxDateTime)
        {
            switch (currentOperation)
            {
                case AddActivityViewOperations.Add:
                    bar_title.Text = Title = TranslateExtension.ProvideValue("add_activities");
                    // With no saved start country, the current country comes from
                    // DashboardPage.SetCurrentCountry; otherwise all six current-country
                    // preferences are overwritten from the saved start values.
                    if (string.IsNullOrEmpty(Utilities.PreferencesUtil.StartCountryName))
                    {
                        DashboardPage.SetCurrentCountry();
                    }
                    else
                    {
                        Utilities.PreferencesUtil.CountryHex = Utilities.PreferencesUtil.StartCountryHex;
                        Utilities.PreferencesUtil.CountryRegionHex = Utilities.PreferencesUtil.StartCountryRegionHex;
                        Utilities.PreferencesUtil.CountryCode = Utilities.PreferencesUtil.StartCountryCode;
                        Utilities.PreferencesUtil.CountryFlag = Utilities.PreferencesUtil.StartCountryFlag;
                        Utilities.PreferencesUtil.CountryName = Utilities.PreferencesUtil.StartCountryName;
                        Utilities.PreferencesUtil.CountryRegion = Utilities.PreferencesUtil.StartCountryRegion;
                    }
                    viewModel.BeginCountry = Utilities.PreferencesUtil.CountryName;
                    viewModel.BeginCountryFlag = Utilities.PreferencesUtil.CountryFlag;
                    break;
                case AddActivityViewOperations.Edit:
                    bar_title.Text = Title = TranslateExtension.ProvideValue("edit_activity");
                    break;
            }

            await viewModel.InitDateTime(currentOperation, MinDateTime, MaxDateTime, editEntry);
            // Save is enabled only when the country recorded before a change is non-empty and
            // matches the begin country; otherwise the button keeps its earlier state.
            if (!string.IsNullOrEmpty(viewModel.CountryBeforeChange) && viewModel.CountryBeforeChange.Equals(viewModel.BeginCountry))
            {
                viewModel.SaveButtonEnableDisable = true;
            }

            // Both pickers get the same bounds, and they are set only once InitDateTime has
            // completed.
            dtpStartDate.MinimumDate = dtpEndDate.MinimumDate = MinDateTime;
            dtpStartDate.MaximumDate = dtpEndDate.MaximumDate = MaxDateTime;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ConsoleManager.WriteLine("AddActivityview: OnAppearing");
            // Registers the view model as a ZensaVio listener when a client already exists, so the
            // icon reflects the current connection.
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            if (viewModel != null && !string.IsNullOrWhiteSpace(viewModel.replyDataManual))
            {
                viewModel.StartPing();
            }

            // Unsubscribing before subscribing keeps a single handler even when the page appears
            // several times.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ConsoleManager.WriteLine("AddActivityview: OnDisappearing");
            // The ping is stopped only when it was started, which is when replyDataManual is
            // non-blank, mirroring OnAppearing.
            if (viewModel != null && !string.IsNullOrWhiteSpace(viewModel.replyDataManual))
            {
                viewModel.StopPing();
            }

            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");

            StopUpdateTimePing(); // stop updating the maximum bound date when this page is unloaded
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            try
            {
                base.OnSizeAllocated(width, height);

                // Size can be allocated before the XAML elements exist, so layout is skipped until
                // the collection view is present.
                if (activityCollectionView == null)
                    return;

                DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

                DisplayOrientation portraitLandscape = mainDisplayInfo.Orientation;

                // Landscape gives 4 columns on every device, with height 150 on phones and 220
                // otherwise; portrait gives 2 columns on phones and 4 elsewhere, with height 300.
                // Any other orientation leaves the current values unchanged.
                switch (portraitLandscape)
                {
                    case DisplayOrientation.Landscape:
                        activityCollectionView.FlowColumnCount = 4;
                        if (Device.Idiom == TargetIdiom.Phone) // landscape mode
                        {
                            activityCollectionView.HeightRequest = 150;
                        }
                        else
                        {
                            activityCollectionView.HeightRequest = 220;
                        }
                        break;
                    case DisplayOrientation.Portrait:
                        if (Device.Idiom == TargetIdiom.Phone)
                        {
                            activityCollectionView.FlowColumnCount = 2;
                        }
                        else
                        {
                            activityCollectionView.FlowColumnCount = 4;
                        }
                        activityCollectionView.HeightRequest = 300;
                        break;
                }

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        void DtpEndDateDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Only the date parts are compared: if the start is the 10th and the user picks
                // the 9th as end date, the previous end date is restored.
                if (e.NewDate.Date < viewModel.StartDate.Date)
                    viewModel.EndDate = e.OldDate;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        void TpStartTimePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Runs only when editing an entry that has a previous entry, and only for user
                // changes after initialisation.
                if (e.PropertyName == "Time" && !viewModel.IsDateTimeSetFromInit && ((viewModel.LastEntry != null && editEntry != null)))
                {

                    // Seconds are zeroed so that only whole minutes are compared.
                    DateTime startDateTime = new DateTime(viewModel.StartDate.Year,
                                         viewModel.StartDate.Month,
                                         viewModel.StartDate.Day,
                                         viewModel.StartTime.Hours,
                                         viewModel.StartTime.Minutes,
                                         0);

                    // check if starttime is bigger than prevloypickedtime
                    if (viewModel.LastEntry.StartDateTime >= startDateTime)
                    {
                        viewModel.StartDate = editEntry.StartDateTime;
                        viewModel.StartTime = editEntry.StartDateTime.TimeOfDay;

                        // Unfocusing and then focusing reopens the picker, so the user must choose
                        // again.
                        if (tpStartTime.IsFocused)
                            tpStartTime.Unfocus();
                        tpStartTime.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        void ToTimePickerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "Time" && !viewModel.IsDateTimeSetFromInit)
                {
                    if (editEntry == null)
                        return;
                    // The end-time check applies only when an entry is being edited; both values
                    // are built from their date and time parts with seconds zeroed.
                    DateTime startDateTime = new DateTime(viewModel.StartDate.Year,
                                          viewModel.StartDate.Month,
                                          viewModel.StartDate.Day,
                                          viewModel.StartTime.Hours,
                                          viewModel.StartTime.Minutes,
                                          0);
                    DateTime toDateTime = new DateTime(viewModel.EndDate.Year,
                                 viewModel.EndDate.Month,
                                 viewModel.EndDate.Day,
                                 viewModel.EndTime.Hours,
                                 viewModel.EndTime.Minutes,
                                 0);

                    // An end equal to or before the start is rejected: start 09:00 with end 09:00
                    // restores the edited entry's original end date and time.
                    if (toDateTime <= startDateTime)
                    {

                        viewModel.EndDate = editEntry.EndDateTime;
                        viewModel.EndTime = editEntry.EndDateTime.TimeOfDay;
                        if (tpToTime.IsFocused)
                            tpToTime.Unfocus();
                        tpToTime.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        private void StartUpdateTimePing()
        {
            try
            {
                startUpdateTimePing = true;
                // First tick after 1 second, then one every 5 seconds; System.Threading.Timer runs
                // the callback on a thread-pool thread, not the UI thread.
                pingUpdateTimeTimer = new Timer(StartPingTimer_Tick, null, 1000, 5000);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Called from OnDisappearing. Change with Infinite halts further ticks without disposing
        /// the timer, and the cleared flag covers a tick already queued.
        /// </summary>
        private void StopUpdateTimePing()
        {
            try
            {
                startUpdateTimePing = false;
                if (pingUpdateTimeTimer != null)
                {
                    pingUpdateTimeTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        void StartPingTimer_Tick(object state)
        {
            if (startUpdateTimePing)
            {
                if (!viewModel.HasReplyData)
                {
                    // The bound is now plus 7 days, truncated to the minute: 10:15:42 today
                    // becomes 10:15:00 seven days later.
                    DateTime currentDateTime = DateTime.Now.AddDays(7);
                    viewModel.MaxBoundDateTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, 0);
                }
            }
        }
    }
}
