/*
 * Code-behind for a page that lists manual activity entries, lets the user add, edit, delete and
 * multi-select them, and keeps a progress graph and a periodic title refresh running while the
 * page is shown. Most state lives in one ManualEntryViewModelBelow30 that is built in the
 * constructor and reused across every appearance of the page. The optional reply string decides
 * the mode: when it is empty, date bounds come from stored preferences and the entry database, and
 * a 5-second timer refreshes the title timelines; when it is present, its hex fields set the
 * bounds, and the view model parses or merges it once. OnAppearing rebuilds the list and
 * subscribes to connect and stop messages, and OnDisappearing stops the timer and ping and removes
 * those subscriptions. Tap, long-press and button handlers find entries by ID and pass neighbours
 * to AddActivityview or the delete command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachoGraphApp.Messages;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;
using TachoGraphApp.Models;
using Xamarin.Forms;
using TachoGraphApp.Utilities;
using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.Enum;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.AppEventsModel;
using TachoGraphApp.Interfaces;
using static TachoGraphApp.Utilities.Utility;
using TachoGraphApp.Localisation;

namespace TachoGraphApp.Views.RemoteControl
{
    public partial class ManualEntryView : ContentPage
    {
        /// <summary>
        /// Shared by every handler on the page and never replaced, so the state set by
        /// AddActivityview and the delete command survives trips back to this page.
        /// </summary>
        private readonly ManualEntryViewModelBelow30 viewModelBelow30;
        /// <summary>
        /// Raw reply text given at construction. Empty or whitespace means offline mode; otherwise
        /// InitMe reads hex fields from fixed offsets within it.
        /// </summary>
        private readonly string replyDataManual;
        /// <summary>
        /// Set on the first appearance that has reply data, so parsing or merging happens once per
        /// page instance and later appearances only reload the list.
        /// </summary>
        private bool IsResponseParsed;
        /// <summary>
        /// Checked inside the timer callback, so a tick that fires after StopUpdateTimePing does
        /// nothing even before the timer change takes effect.
        /// </summary>
        private bool startUpdateTimePing = false;
        /// <summary>
        /// Created anew on each StartUpdateTimePing; StopUpdateTimePing suspends it but leaves the
        /// reference in place.
        /// </summary>
        private System.Threading.Timer pingUpdateTimeTimer;

        /// <summary>
        /// Sets up the view model with the confirm handler and reply data, hooks the graph event
        /// before binding, and derives HasReplyData from whether the reply text is null or empty.
        /// </summary>
        public ManualEntryView(IConfirmManualEntry handler, string replyDataManual)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "back".ProvideValue());

            IsResponseParsed = false;
            this.replyDataManual = replyDataManual;
            viewModelBelow30 = new ManualEntryViewModelBelow30(handler, replyDataManual);
            // Subscribed before any list work starts so graph updates raised while InitMe fills
            // the list reach ProgressBarUpdateEvent.
            viewModelBelow30.UpdateProgressBarEvent += ProgressBarUpdateEvent;
            BindingContext = viewModelBelow30;
            // Both delete controls start hidden; OnAppearing later shows delete-all once the page
            // is visible.
            viewModelBelow30.DeleteNavBarVisibility = viewModelBelow30.DeleteAllVisibility = false;
            if (string.IsNullOrEmpty(replyDataManual))
            {
                viewModelBelow30.HasReplyData = false;
            }
            else
            {
                viewModelBelow30.HasReplyData = true;
            }

        }

        /// <summary>
        /// Runs on every appearance, including a return from AddActivityview, so each step here
        /// must be safe to repeat.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ConsoleManager.WriteLine("ManualEntryView: OnAppearing");
            if (viewModelBelow30 != null)
            {
                // Shows the connected icon straight away; the StopZensaVioResponse handler below
                // turns it off.
                viewModelBelow30.UpdateZensavioIcon(true);
                viewModelBelow30.PageTitle = "manualentry".ProvideValue();
                // InitMe is async void and is not awaited, so the visibility flags and
                // subscriptions below are set before the database read finishes.
                InitMe();
                viewModelBelow30.SelectAllVisibility = false;
                viewModelBelow30.DeleteAllVisibility = true;

                // Without a client the view model is not registered as a listener, no ping starts,
                // and confirm stays disabled until a ZensaVioConnectResponse arrives.
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModelBelow30);

                    if (!string.IsNullOrWhiteSpace(replyDataManual))
                    {
                        // Pinging only happens in reply-data mode; offline mode uses the local
                        // title timer instead.
                        viewModelBelow30.StartPing();
                    }

                    viewModelBelow30.ConfirmButtonIsEnabled = true;
                }
                else
                {
                    viewModelBelow30.ConfirmButtonIsEnabled = false;
                }
            }

            // Unsubscribing first keeps exactly one handler per message for this page, however
            // often OnAppearing runs.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, nameof(ZensaVioConnectResponse));
            // Repeats the client checks from OnAppearing when a connection arrives later, so the
            // listener, ping and confirm button catch up without reopening the page.
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, nameof(ZensaVioConnectResponse), (messagerep) =>
            {
                if (viewModelBelow30 != null)
                {
                    viewModelBelow30.UpdateZensavioIcon(true);

                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModelBelow30);

                        if (!string.IsNullOrWhiteSpace(replyDataManual))
                        {
                            viewModelBelow30.StartPing();
                        }

                        viewModelBelow30.ConfirmButtonIsEnabled = true;
                    }
                    else
                    {
                        viewModelBelow30.ConfirmButtonIsEnabled = false;
                    }
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, nameof(StopZensaVioResponse));
            // On stop, the icon goes off and any reply-mode ping stops, while the confirm button
            // still follows only whether App.SlClient exists.
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, nameof(StopZensaVioResponse), (messagestop) =>
                {
                    if (viewModelBelow30 != null)
                    {
                        viewModelBelow30.UpdateZensavioIcon(false);

                        if (!string.IsNullOrWhiteSpace(replyDataManual))
                        {
                            viewModelBelow30.StopPing();
                        }
                    }

                    if (App.SlClient != null)
                    {
                        viewModelBelow30.ConfirmButtonIsEnabled = true;
                    }
                    else
                    {
                        viewModelBelow30.ConfirmButtonIsEnabled = false;
                    }
                });
        }

        /// <summary>
        /// Resets the list, then sets the date window and loads entries. Offline mode bounds the
        /// window by stored times; reply mode bounds it by times read from the reply text.
        /// </summary>
        private async void InitMe()
        {
            // A fresh collection on each call means entries from the previous appearance are not
            // kept; the list is rebuilt by FillManualEntryList or by the reply parsing below.
            viewModelBelow30.ManualEntriesList = new System.Collections.ObjectModel.ObservableCollection<ManualEntry>();
            viewModelBelow30.AddButtonEnableDisable = true;
            // Stored records are read in both modes. Offline they can set the lower bound; in
            // reply mode their presence picks merge versus direct parse.
            List<ManualEntry> entryList = await ManualEntryDB.GetRecordListAsync();
            if (string.IsNullOrWhiteSpace(replyDataManual))
            {
                // DateTime.MinValue marks an unset preference. Card withdrawal time wins over last
                // connection time, and each is used only when no stored entry exists.
                if (PreferencesUtil.LastCardWithdrawalTime != DateTime.MinValue)
                {
                    if (entryList.Count > 0)
                    {
                        ManualEntry entry = entryList.FirstOrDefault();
                        if(entry!=null)
                        {
                            // The first stored entry's start, with seconds dropped, becomes the
                            // lower bound. Example: a start of 08:15:42 gives 08:15:00 on the same
                            // day.
                            viewModelBelow30.MinBoundDateTime = new DateTime(entry.StartDateTime.Year, entry.StartDateTime.Month, entry.StartDateTime.Day, entry.StartDateTime.Hour, entry.StartDateTime.Minute, 0);
                        }
                        else
                        {
                            viewModelBelow30.MinBoundDateTime = new DateTime(PreferencesUtil.LastCardWithdrawalTime.Year, PreferencesUtil.LastCardWithdrawalTime.Month, PreferencesUtil.LastCardWithdrawalTime.Day, PreferencesUtil.LastCardWithdrawalTime.Hour, PreferencesUtil.LastCardWithdrawalTime.Minute, 0);
                        }
                        
                    }
                    else
                    {
                        viewModelBelow30.MinBoundDateTime = new DateTime(PreferencesUtil.LastCardWithdrawalTime.Year, PreferencesUtil.LastCardWithdrawalTime.Month, PreferencesUtil.LastCardWithdrawalTime.Day, PreferencesUtil.LastCardWithdrawalTime.Hour, PreferencesUtil.LastCardWithdrawalTime.Minute, 0);
                    }
                }
                else if (PreferencesUtil.LastConnectionTime != DateTime.MinValue)
                {
                    if (entryList.Count > 0)
                    {
                        ManualEntry entry = entryList.FirstOrDefault();
                        if (entry != null)
                        {
                            viewModelBelow30.MinBoundDateTime = new DateTime(entry.StartDateTime.Year, entry.StartDateTime.Month, entry.StartDateTime.Day, entry.StartDateTime.Hour, entry.StartDateTime.Minute, 0);
                        }
                        else
                        {
                            viewModelBelow30.MinBoundDateTime = new DateTime(PreferencesUtil.LastConnectionTime.Year, PreferencesUtil.LastConnectionTime.Month, PreferencesUtil.LastConnectionTime.Day, PreferencesUtil.LastConnectionTime.Hour, PreferencesUtil.LastConnectionTime.Minute, 0);
                        }
                        
                    }
                    else
                    {
                        viewModelBelow30.MinBoundDateTime = new DateTime(PreferencesUtil.LastConnectionTime.Year, PreferencesUtil.LastConnectionTime.Month, PreferencesUtil.LastConnectionTime.Day, PreferencesUtil.LastConnectionTime.Hour, PreferencesUtil.LastConnectionTime.Minute, 0);
                    }
                }
                else
                {
                    // With no stored time at all, the window opens at midnight on the first day of
                    // the previous month. Example: now 15 March gives 15 February, then 1 February
                    // 00:00.
                    DateTime tempNow = DateTime.Now.AddMonths(-1);
                    viewModelBelow30.MinBoundDateTime = new DateTime(tempNow.Year, tempNow.Month, 1, 0, 0, 0);
                }
                // The upper bound is always seven days ahead of now with seconds dropped, e.g.
                // 10:20:33 on day 3 becomes 10:20:00 on day 10.
                DateTime tempNow1 = DateTime.Now.AddDays(7);
                viewModelBelow30.MaxBoundDateTime = new DateTime(tempNow1.Year, tempNow1.Month, tempNow1.Day, tempNow1.Hour, tempNow1.Minute, 0);

                await viewModelBelow30.FillManualEntryList();
                // The title timer runs only in offline mode; the tick also rechecks HasReplyData.
                StartUpdateTimePing();
            }
            else
            {
                ConsoleManager.WriteLine("Manual Entry View Reply Data: " + replyDataManual);
                // Characters 12–19 and 20–27 are read as two 8-digit hex numbers, so the reply
                // must be at least 28 characters long or Substring throws.
                string begin = replyDataManual.Substring(12, 8);
                string end = replyDataManual.Substring(20, 8);
                // The parsed value is multiplied by 1000 to give milliseconds. Example: hex
                // 0000007D is 125, which gives 125000.
                viewModelBelow30.millisecs_begin = Convert.ToInt64(begin, 16) * 1000;
                viewModelBelow30.millisecs_end = Convert.ToInt64(end, 16) * 1000;
                ConsoleManager.WriteLine("Manual Entry View millisecs_begin: " + viewModelBelow30.millisecs_begin);
                // Integer division then multiplication drops the part below a whole minute, e.g.
                // 125000 / 60000 = 2, times 60000 = 120000, before conversion to a local DateTime.
                viewModelBelow30.MinBoundDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(viewModelBelow30.millisecs_begin / 60000 * 60000);
                viewModelBelow30.MaxBoundDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(viewModelBelow30.millisecs_end / 60000 * 60000);

                if (entryList != null)
                {
                    // Stored entries exist, so on first parse the view model merges offline
                    // entries with the reply data and shows the adjustment dialog.
                    if (entryList.Count > 0)
                    {
                        if (!IsResponseParsed)
                        {
                            IsResponseParsed = true;
                            viewModelBelow30.OfflineToOnlineMerge();
                            if (viewModelBelow30.HasReplyData)
                            {
                                DTCOMessage("manual_entry_offline_online_adjust_message".ProvideValue(), string.Empty, "manual_entry_offline_online_adjust_data_adjust_got_it".ProvideValue(), "manual_entry_offline_online_adjust_data_adjust_title".ProvideValue());
                            }
                        }
                        else
                        {
                            // On later appearances the reply is not merged again; the list is only
                            // reloaded.
                            await viewModelBelow30.FillManualEntryList();
                        }
                    }
                    else
                    {
                        if (!IsResponseParsed)
                        {
                            IsResponseParsed = true;
                            // With no stored entries, the reply itself is parsed into activities,
                            // only on the first appearance.
                            viewModelBelow30.ParseResponseNChangeActivity();
                        }
                        else
                        {
                            await viewModelBelow30.FillManualEntryList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes what OnAppearing started: the title timer, the view-model ping and both message
        /// subscriptions, so no handler runs against this page while it is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ConsoleManager.WriteLine("ManualEntryView: OnDisappearing");
            StopUpdateTimePing();
            if (viewModelBelow30 != null)
            {
                viewModelBelow30.StopPing();
            }
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, nameof(ZensaVioConnectResponse));
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, nameof(StopZensaVioResponse));
        }

        /// <summary>
        /// The first tick comes after 1000 ms, then one every 5000 ms, on a thread-pool thread
        /// rather than the UI thread. Any exception while creating the timer is caught and ignored.
        /// </summary>
        void StartUpdateTimePing()
        {
            ConsoleManager.WriteLine("ManualEntryView: StartUpdateTimePing");
            try
            {
                startUpdateTimePing = true;
                pingUpdateTimeTimer = new System.Threading.Timer(new System.Threading.TimerCallback(StartPingTimer_Tick), null, 1000, 5000);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Setting due time and period to Infinite stops further ticks without disposing the timer;
        /// the flag is cleared first so a tick already running does nothing.
        /// </summary>
        void StopUpdateTimePing()
        {
            ConsoleManager.WriteLine("ManualEntryView: StopUpdateTimePing");
            try
            {
                startUpdateTimePing = false;
                if (pingUpdateTimeTimer != null)
                {
                    pingUpdateTimeTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Refreshes title timelines only while the timer flag is set and the page is in offline
        /// mode.
        /// </summary>
        void StartPingTimer_Tick(object state)
        {
            if (startUpdateTimePing && !viewModelBelow30.HasReplyData)
            {
                viewModelBelow30.UpdateTitleTimelines();
            }
        }

        /// <summary>
        /// Clears the graph first, so a null event argument leaves it empty, then binds the new
        /// data. Height is half the track image plus 5, e.g. 40 gives 25. Errors are caught and
        /// ignored.
        /// </summary>
        void ProgressBarUpdateEvent(object sender, ManualEntryProgressEventArgs e)
        {
            try
            {
                progressBar.DataSource = new List<ManualEntryGraphDataSourceModel>();
                if (e != null)
                {
                    progressBar.DataSource = e.GraphDataSource;
                    progressBar.HeightRequest = (imgTrack.Height / 2.0) + 5;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens AddActivityview in edit mode for the tapped entry, passing its list neighbours and
        /// the current date bounds.
        /// </summary>
        public void OnEditTapped(object sender, EventArgs args)
        {
            try
            {
                // Skips the push if AddActivityview is already on top of the stack, so a repeated
                // tap does not open a second editor.
                if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(AddActivityview))
                {
                    if (((TouchEffectImage)sender).BindingContext == null)
                    {
                        return;
                    }
                    ManualEntry currentEntry = (ManualEntry)((TouchEffectImage)sender).BindingContext;

                    if (currentEntry == null)
                    {
                        return;
                    }

                    // Neighbours are found by ID in list order. If the ID is absent, FindIndex
                    // gives -1, so prevEntry stays null and nextEntry becomes the first entry.
                    int currentIndex = viewModelBelow30.ManualEntriesList.ToList().FindIndex(m => m.ID == currentEntry.ID);
                    int prevIndex = currentIndex - 1;
                    ManualEntry prevEntry = null;
                    if (prevIndex > -1)
                    {
                        prevEntry = viewModelBelow30.ManualEntriesList[prevIndex];
                    }
                    int nextIndex = currentIndex + 1;
                    ManualEntry nextEntry = null;
                    if (nextIndex < viewModelBelow30.ManualEntriesList.Count)
                    {
                        nextEntry = viewModelBelow30.ManualEntriesList[nextIndex];
                    }
                    Application.Current.MainPage.Navigation.PushAsync(new AddActivityview(viewModelBelow30, AddActivityViewOperations.Edit, currentEntry, prevEntry, nextEntry, viewModelBelow30.MinBoundDateTime, viewModelBelow30.MaxBoundDateTime,viewModelBelow30.HasReplyData), true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds a MergeOnDeleteModel holding the tapped entry and its list neighbours, and runs
        /// the delete command only when CanExecute accepts it.
        /// </summary>
        public void OnDeleteTapped(object sender, EventArgs args)
        {
            try
            {
                if (sender is TouchEffectImage)
                {
                    if ((sender as TouchEffectImage).BindingContext == null)
                    {
                        return;
                    }

                    ManualEntry currentEntry = (ManualEntry)(sender as TouchEffectImage).BindingContext;

                    if (currentEntry == null)
                    {
                        return;
                    }

                    int currentIndex = viewModelBelow30.ManualEntriesList.ToList().FindIndex(m => m.ID == currentEntry.ID);
                    int prevIndex = currentIndex - 1;
                    ManualEntry prevEntry = null;
                    if (prevIndex > -1)
                    {
                        prevEntry = viewModelBelow30.ManualEntriesList[prevIndex];
                    }
                    int nextIndex = currentIndex + 1;
                    ManualEntry nextEntry = null;
                    if (nextIndex < viewModelBelow30.ManualEntriesList.Count)
                    {
                        nextEntry = viewModelBelow30.ManualEntriesList[nextIndex];
                    }

                    MergeOnDeleteModel merge = new MergeOnDeleteModel { CurrentEntry = currentEntry, NextEntry = nextEntry, PrevEntry = prevEntry };

                    if (viewModelBelow30.DeleteManualEntryCommand.CanExecute(merge))
                    {
                        viewModelBelow30.DeleteManualEntryCommand.Execute(merge);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A long press on an entry starts selection mode. Selection is recorded by setting an
        /// entry's ActivityImage to SelectedIconSource, which the tap handler and the count later
        /// compare against.
        /// </summary>
        void FrameLongPress_LongPressed(object sender)
        {
            try
            {
                if (sender is FrameLongPress)
                {
                    if ((sender as FrameLongPress).BindingContext == null)
                    {
                        return;
                    }

                    ManualEntry entry = (ManualEntry)(sender as FrameLongPress).BindingContext;

                    if (entry == null)
                    {
                        return;
                    }

                    viewModelBelow30.ManualEntriesListSlecteItem = entry;

                    if (entry != null)
                    {
                        ManualEntry manualEntry = viewModelBelow30.ManualEntriesList.FirstOrDefault(w => w.ID == entry.ID);

                        // Marks the pressed entry as selected. Per-row delete buttons are hidden,
                        // and the nav-bar delete and select-all controls are shown, while
                        // selection mode lasts.
                        manualEntry.ActivityImage = viewModelBelow30.SelectedIconSource;
                        viewModelBelow30.IsLongPressedSelected = true;
                        viewModelBelow30.DeleteNavBarVisibility = true;
                        viewModelBelow30.SelectAllVisibility = true;
                        viewModelBelow30.DeleteAllVisibility = false;
                        viewModelBelow30.ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = false);
                        viewModelBelow30.UpdateSelectedCount();
                    }
                    else
                    {
                        viewModelBelow30.PageTitle = null;
                        viewModelBelow30.PageTitle = string.Empty;
                        viewModelBelow30.PageTitle = "manualentry".ProvideValue();
                        viewModelBelow30.IsLongPressedSelected = false;
                        viewModelBelow30.DeleteNavBarVisibility = false;
                        viewModelBelow30.SelectAllVisibility = false;
                        viewModelBelow30.DeleteAllVisibility = true;
                        viewModelBelow30.ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = true);
                    }
                }
                else
                {
                    // A sender that is not a FrameLongPress restores normal mode: per-row delete
                    // buttons return, and the selection controls are hidden.
                    viewModelBelow30.DeleteNavBarVisibility = false;
                    // Assigning null, then empty, then the localized title gives the view model
                    // three distinct values in a row, so the final one differs from the one before
                    // it.
                    viewModelBelow30.PageTitle = null;
                    viewModelBelow30.PageTitle = string.Empty;
                    viewModelBelow30.PageTitle = "manualentry".ProvideValue();
                    viewModelBelow30.SelectAllVisibility = false;
                    viewModelBelow30.DeleteAllVisibility = true;
                    viewModelBelow30.ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only acts as a selection toggle while IsLongPressedSelected is set; otherwise the tap
        /// returns the page to normal mode.
        /// </summary>
        void ImageTappedToSelect(object sender, EventArgs e)
        {
            if (viewModelBelow30.IsLongPressedSelected)
            {
                if (sender is Image)
                {
                    if ((sender as Image).BindingContext == null)
                    {
                        return;
                    }

                    ManualEntry entry = (ManualEntry)(sender as Image).BindingContext;

                    if (entry == null)
                    {
                        return;
                    }

                    viewModelBelow30.ManualEntriesListSlecteItem = entry;

                    if (entry != null)
                    {
                        // Toggles the tapped entry: an unselected entry gets SelectedIconSource,
                        // and a selected one gets back the image for its ActivityType.
                        if (entry.ActivityImage != viewModelBelow30.SelectedIconSource)
                        {
                            ManualEntry manualEntry = viewModelBelow30.ManualEntriesList.FirstOrDefault(w => w.ID == entry.ID);
                            if (manualEntry != null)
                                manualEntry.ActivityImage = viewModelBelow30.SelectedIconSource;
                        }
                        else
                        {
                            ManualEntry manualEntry = viewModelBelow30.ManualEntriesList.FirstOrDefault(w => w.ID == entry.ID);
                            if (manualEntry != null)
                                manualEntry.ActivityImage = Utility.GetManualEntryImageByActivity(manualEntry.ActivityType);
                        }
                        viewModelBelow30.IsLongPressedSelected = true;
                        viewModelBelow30.UpdateSelectedCount();
                    }
                    else
                    {
                        viewModelBelow30.IsLongPressedSelected = false;
                        viewModelBelow30.SelectAllVisibility = true;
                        viewModelBelow30.DeleteAllVisibility = false;
                    }
                }
                else
                {
                    viewModelBelow30.DeleteNavBarVisibility = false;
                    viewModelBelow30.IsLongPressedSelected = false;
                    viewModelBelow30.PageTitle = null;
                    viewModelBelow30.PageTitle = string.Empty;
                    viewModelBelow30.PageTitle = "manualentry".ProvideValue();
                    viewModelBelow30.SelectAllVisibility = false;
                    viewModelBelow30.DeleteAllVisibility = true;
                }

                // After the toggle, if any entry still shows SelectedIconSource, per-row delete
                // buttons stay hidden; if none does, they return and selection mode ends.
                if (viewModelBelow30.ManualEntriesList.Where(w => w.ActivityImage == viewModelBelow30.SelectedIconSource).ToList().Count > 0)
                {
                    viewModelBelow30.ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = false);
                }
                else
                {
                    viewModelBelow30.ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = true);
                    viewModelBelow30.IsLongPressedSelected = false;
                }
            }
            else
            {
                // Outside selection mode a tap resets every selection-related control to its
                // normal state.
                viewModelBelow30.ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = true);
                viewModelBelow30.IsLongPressedSelected = false;
                viewModelBelow30.DeleteNavBarVisibility = false;
                viewModelBelow30.PageTitle = null;
                viewModelBelow30.PageTitle = string.Empty;
                viewModelBelow30.PageTitle = "manualentry".ProvideValue();
                viewModelBelow30.SelectAllVisibility = false;
                viewModelBelow30.DeleteAllVisibility = true;
            }
        }

        /// <summary>
        /// Opens AddActivityview in add mode with the current bounds. The last entry in the list,
        /// if there is one, is passed in the previous-entry slot.
        /// </summary>
        async void BtnAddActivity_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Same top-of-stack check as in OnEditTapped, so a repeated click does not open a
                // second add page.
                if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(AddActivityview))
                {
                    if (viewModelBelow30 != null)
                    {
                        if (viewModelBelow30.ManualEntriesList != null)
                        {
                            if (viewModelBelow30.ManualEntriesList.Count > 0)
                            {
                                // The entry passed as the previous entry is the last item in the
                                // list.
                                var latestRecord = viewModelBelow30.ManualEntriesList.LastOrDefault();
                                await Application.Current.MainPage.Navigation.PushAsync(new AddActivityview(viewModelBelow30, AddActivityViewOperations.Add, null, latestRecord, null, viewModelBelow30.MinBoundDateTime, viewModelBelow30.MaxBoundDateTime, viewModelBelow30.HasReplyData), true);
                            }
                            else
                            {
                                await Application.Current.MainPage.Navigation.PushAsync(new AddActivityview(viewModelBelow30, AddActivityViewOperations.Add, null, null, null, viewModelBelow30.MinBoundDateTime, viewModelBelow30.MaxBoundDateTime, viewModelBelow30.HasReplyData), true);
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.Navigation.PushAsync(new AddActivityview(viewModelBelow30, AddActivityViewOperations.Add, null, null, null, viewModelBelow30.MinBoundDateTime, viewModelBelow30.MaxBoundDateTime, viewModelBelow30.HasReplyData), true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
