/*
 * Edits a list of manual activity periods for one time window and sends that list to the
 * tachograph adapter. The window edges come in through MinBoundDateTime/MaxBoundDateTime and
 * millisecs_begin/millisecs_end. ParseResponseNChangeActivity splits the window into default
 * periods, OfflineToOnlineMerge fits saved periods into it, and InitDateTime together with
 * SaveCommand drives a single add or edit through MergeOnAdd or MergeEntires. Most paths end in
 * FillManualEntryList, which reloads the ManualEntryDB table sorted by start time, sets button
 * state and raises UpdateProgressBarEvent with graph segments. ConfirmManualEntriesCommand stops
 * the ping timer and has CommandCreator build and send a hex command from the table; Receive reads
 * the replies on the main thread. HasReplyData switches between this fixed window and a free mode
 * that reaches seven days ahead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.AppEventsModel;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Models.HMI;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Views.AppSupport;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3
{
    /// <summary>
    /// View model for the manual-entry screen used when the connected tachograph reports a version
    /// below DTCO_3_0. It keeps the edited periods in the local ManualEntryDB table, which is the
    /// single source of truth. Lists shown on screen are rebuilt from that table after each change.
    /// It also listens to the adapter as a ZensaVioListener so it can send the confirmed periods
    /// and react to the replies.
    /// </summary>
    public class ManualEntryViewModelBelow30 : BaseViewModel, ZensaVioListener, ICountrySelectionPage
    {
        /// <summary>
        /// Static, so every instance of this view model shares it and each constructor call
        /// replaces it. DeleteDefaultSplitAndOpenGeneralMode calls ReloadRemoteControlUI on it
        /// after the user acknowledges a completed save; when it is null, that call is skipped and
        /// only the page pop happens.
        /// </summary>
        static IConfirmManualEntry handler = null;

        /// <summary>
        /// True from StartPing until StopPing. StartPingTimer_Tick sends nothing while it is false,
        /// and Receive ignores confirmation replies while it is true. This is why the confirm
        /// command stops pinging before it builds its command: otherwise the device's positive
        /// reply would never be accepted.
        /// </summary>
        private bool startPing;
        /// <summary>
        /// A System.Threading.Timer, so its callback runs on a thread-pool thread, not on the UI
        /// thread. StopPing only parks it with Timeout.Infinite, and StartPing creates a new timer
        /// on every call instead of restarting this one.
        /// </summary>
        private System.Threading.Timer pingTimer;

        /// <summary>
        /// Keeps the reply string passed to the constructor. It is read-only after construction and
        /// separate from replyData, which Receive overwrites with each reply.
        /// </summary>
        public readonly string replyDataManual;
        /// <summary>
        /// Latest device reply as hex, after Receive has trimmed it and passed it through
        /// CheckRemoteControlErrorResponse. Written only inside the main-thread callback, so the
        /// parsing steps in Receive read a value that no other thread changes meanwhile.
        /// </summary>
        private string replyData;
        /// <summary>
        /// Hex command that CommandCreator builds from the stored entries. On the DTCO_3_0-or-later
        /// path it is not sent directly: Receive passes it to OnBaseReceiveHMI when a timestamp
        /// reply arrives while commandStatus is 2. It keeps its value until the next confirm
        /// rebuilds it.
        /// </summary>
        private string commandFinal = string.Empty;
        /// <summary>
        /// Set once CommandCreator has queued the command. Receive clears it when it accepts the
        /// first positive reply, so further positive replies after the same confirm neither show
        /// the saved message again nor navigate a second time.
        /// </summary>
        private bool confirmClicked;
        /// <summary>
        /// Follow-up wanted for the next timestamp reply. The ping tick sets 1 and CommandCreator
        /// sets 2, both only on the DTCO_3_0-or-later path. Receive chooses the follow-up command
        /// from this value and resets it to 0, so a later timestamp reply with nothing pending
        /// carries an empty command set.
        /// </summary>
        private int commandStatus;

        /// <summary>
        /// Two hex characters placed after the routine identifier in both the ping command and the
        /// confirm command, so the two always name the same card slot.
        /// </summary>
        readonly string card_slot = "00";
        /// <summary>
        /// Cleared by the select-all, deselect-all and delete-selected commands; nothing else in
        /// this class sets it to true.
        /// </summary>
        public bool IsLongPressedSelected = false;

        /// <summary>
        /// Activity byte given to entries created or edited on the activity page.
        /// PopulateActivityList starts it at Rest, the four tile commands change it, and
        /// InitDateTime copies it from the entry being edited.
        /// </summary>
        public byte SelectedActivityType;
        /// <summary>
        /// Window start in milliseconds, in the form DateTimeHelper converts.
        /// ParseResponseNChangeActivity does nothing unless both ends are above zero, and the
        /// DateTimeUTC stamps written by the merge and save paths count forward from this value.
        /// </summary>
        public long millisecs_begin;
        /// <summary>
        /// Window end in milliseconds. Together with millisecs_begin it gives the window length:
        /// 9,000,000 minus 1,800,000 is 7,200,000 ms, which is 120 minutes.
        /// </summary>
        public long millisecs_end;
        /// <summary>
        /// Entry next to the one being added or edited; the caller sets it. In Add mode a non-null
        /// value, with records present, sends SaveToDB into MergeOnAdd. In Edit mode MergeEntires
        /// treats it as the entry before the edited one. InitDateTime also uses its end as the
        /// proposed start of a new period.
        /// </summary>
        public ManualEntry LastEntry = null;
        /// <summary>
        /// Entry after the one being edited. MergeEntires may extend it, shorten it, or delete it
        /// when the edit swallows it.
        /// </summary>
        public ManualEntry NextEntry = null;
        /// <summary>
        /// Entry being edited; InitDateTime sets it in Edit mode. SaveToDB changes this same object
        /// before MergeEntires writes it, so the in-memory copy and the table row only agree after
        /// that write.
        /// </summary>
        ManualEntry UpdateEntry = null;

        /// <summary>
        /// Add or Edit, as chosen by InitDateTime. SaveToDB branches on it, and any other value
        /// leads only to the final refresh.
        /// </summary>
        AddActivityViewOperations CurrentOperation;
        // using for Zensavio
        bool keepSending = true;
        /// <summary>
        /// Image name used as a selection mark. Selecting a row replaces its ActivityImage with
        /// this value, and the delete and count logic find selected rows by comparing ActivityImage
        /// with it. Deselecting puts the activity image back through GetManualEntryImageByActivity,
        /// so the real image is never stored anywhere else while a row is selected.
        /// </summary>
        public string SelectedIconSource = "ic_activity_list_selected";
        readonly string sdf = AppDateFormat.Time24HoursUTCDisplay;
        /// <summary>
        /// Format of the DateTimeUTC strings stored on entries. TimeInMins parses them back with
        /// this same pattern and the invariant culture. If the pattern changes here, stamps already
        /// written in the old form no longer parse, and they yield empty fields in the command.
        /// </summary>
        readonly string sdf1 = "dd.MM.yyyy HH:mm";
        readonly string sdfUtc = AppDateFormat.DateTimeUTCDisplay;
        /// <summary>
        /// In a .NET custom format the slash stands for the culture's date separator, so the output
        /// follows the current culture and does not necessarily show slashes.
        /// </summary>
        readonly string sdfUtcDisplay = "dd/MM/yyyy";
        /// <summary>
        /// Set to BeginCountry just before SelectCountryPage is pushed, so it holds the country
        /// that was shown before the user picked another one.
        /// </summary>
        public string CountryBeforeChange = string.Empty;

        /// <summary>
        /// Starts with Delete-all hidden; FillManualEntryList shows it once the table has records.
        /// The handler argument replaces the static handler that all instances share.
        /// </summary>
        public ManualEntryViewModelBelow30(IConfirmManualEntry _handler, string replyData)
        {
            DeleteAllVisibility = false;
            replyDataManual = replyData;
            handler = _handler;
        }

        /// <summary>
        /// Raised from InvokeUpdateProgress at the end of FillManualEntryList with the graph
        /// segments for the current list. Subscribers get this view model as the sender.
        /// </summary>
        protected internal event EventHandler<ManualEntryProgressEventArgs> UpdateProgressBarEvent;

        public DateTime MinBoundDateTime { get; set; }
        public DateTime MaxBoundDateTime { get; set; }
        /// <summary>
        /// Selects between two modes. When true, the window comes from the caller's bounds, gaps
        /// before the first entry and after the last are drawn as NA, and Confirm appears once the
        /// entries span the window. When false, UpdateTitleTimelines resets MaxBoundDateTime to
        /// seven days ahead on each list assignment. Its value is also stored as
        /// IsDefaultSplitRecord on each entry written through InsertRecordToDB or UpdateDBRecord.
        /// </summary>
        public bool HasReplyData { get; set; } = false;

        /// <summary>
        /// Rebuilds the default periods for the window. It clears the table, writes one period when
        /// the window is 45 minutes or shorter and up to three contiguous periods otherwise, then
        /// refreshes the list. It is async void, so callers go on before it finishes, and any
        /// exception is swallowed without a message.
        /// </summary>
        public async void ParseResponseNChangeActivity()
        {
            try
            {
                // Both ends must be positive. If either is zero or below, the table is left as it
                // is and no refresh happens.
                if (0 < millisecs_end && 0 < millisecs_begin)
                {
                    // These titles use sdfUtc. In reply mode FillManualEntryList later rewrites
                    // both with the device date and time patterns.
                    FromDateTimeTitle = MinBoundDateTime.ToString(sdfUtc);
                    ToDateTimeTitle = MaxBoundDateTime.ToString(sdfUtc);

                    // Integer division drops partial minutes: 5,430,000 ms between the ends gives
                    // 90 minutes, not 90.5. The periods below therefore end up to a minute before
                    // millisecs_end.
                    int timeDiffMins = (int)((millisecs_end - millisecs_begin) / 60000);
                    // Preferred length, in minutes, of each working period at the ends of a long
                    // window.
                    int workingTime = PreferencesUtil.ManualEntryDefaultWorkingTime;
                    int durationOfCurrentRest = 0;
                    try
                    {
                        // A stored value that does not parse leaves 0 through the empty catch, and
                        // any value above 60000 is also treated as 0. The result is taken off the
                        // window length before the split below.
                        durationOfCurrentRest = int.Parse(PreferencesUtil.DurationOfCurrentRest);
                        if (durationOfCurrentRest > 60000)
                        {
                            durationOfCurrentRest = 0;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    int restTime, restWork;
                    int unknownTime;

                    // The table is emptied first, so calling this again replaces the defaults
                    // instead of adding a second set.
                    await OfflineDatabase.ManualEntryDB.DeleteRecordListAsync();
                    // A short window gets a single period. Example: 45 minutes gives restTime 0
                    // and restWork 45, so Duration reads 00:45. Here these two variables hold
                    // hours and minutes, not the period lengths they hold in the long branch.
                    if (timeDiffMins <= 45)
                    {
                        restTime = timeDiffMins / 60;
                        restWork = timeDiffMins % 60;
                        // A setting of 1 makes the period type 00 and any other value makes it 04;
                        // HighligtSelectedActivity shows these as Rest and Unknown.
                        int entryTypeUnknown = PreferencesUtil.ManualEntryConfigureRestOrUnknown;
                        HMIParams param = new HMIParams
                        {
                            StartTime = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_begin).ToString(sdf),
                            EndTime = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_end).ToString(sdf),
                            StartDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_begin),
                            EndDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_end),
                            DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs_begin).ToString(sdf1),
                            Duration = string.Format("{0:D2}:{1:D2}", restTime, restWork),
                            DateTimeUTCStart = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_begin).ToString(sdfUtcDisplay),
                            DateTimeUTCEnd = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_end).ToString(sdfUtcDisplay),
                            DurationValue = timeDiffMins,
                            StartTimeMillis = millisecs_begin,
                            EndTimeMillis = millisecs_end,
                            WorkPeriodEntryType = null
                        };
                        // Country rule: the StartCountryHex preference wins when it is set,
                        // otherwise CountryHex is used. A region is kept only when the chosen hex
                        // contains CountrySpainHex; every other country gets DefaultRegion. The
                        // three periods of a long window repeat this same rule.
                        if (string.IsNullOrEmpty(PreferencesUtil.StartCountryHex))
                        {
                            param.StartCountryHex = PreferencesUtil.CountryHex;
                            if (param.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                param.RegionHex = PreferencesUtil.CountryRegionHex;
                            }
                            else
                            {
                                param.RegionHex = UIConstants.DefaultRegion;
                            }
                        }
                        else
                        {
                            param.StartCountryHex = PreferencesUtil.StartCountryHex;
                            if (param.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                param.RegionHex = PreferencesUtil.StartCountryRegionHex;
                            }
                            else
                            {
                                param.RegionHex = UIConstants.DefaultRegion;
                            }
                        }
                        if (entryTypeUnknown == 1)
                        {
                            param.ActivityType = "00";
                        }
                        else
                        {
                            param.ActivityType = "04";
                        }

                        // Awaited, so the row exists before FillManualEntryList reads the table.
                        await InsertResponseToDB(param);
                    }
                    else
                    {
                        // Splits the window, less the current rest, into up to two working periods
                        // of workingTime each, with the configured type between them. With
                        // workingTime 60 and no current rest: 600 minutes gives 60, 480 and 60;
                        // 100 minutes gives 40, 0 and 60; 50 minutes gives 0, 0 and 50.
                        if (timeDiffMins - durationOfCurrentRest >= (2 * workingTime))
                        {
                            unknownTime = workingTime;
                            restWork = workingTime;
                        }
                        else if (timeDiffMins - durationOfCurrentRest > workingTime)
                        {
                            // Between one and two working lengths: the first period takes the
                            // excess over workingTime and the last one takes a full workingTime.
                            unknownTime = (timeDiffMins - durationOfCurrentRest) - workingTime;
                            restWork = workingTime;
                        }
                        else
                        {
                            // At most one working length: everything goes to the last period and
                            // the first one is empty.
                            unknownTime = 0;
                            restWork = (timeDiffMins - durationOfCurrentRest);
                        }
                        // The middle period, typed by the rest-or-unknown setting, gets whatever
                        // the two working periods leave. Adding the three lengths always gives
                        // timeDiffMins.
                        restTime = timeDiffMins - (unknownTime + restWork);

                        int entryTypeUnknown = PreferencesUtil.ManualEntryConfigureRestOrUnknown;
                        int unknownHour = unknownTime / 60;
                        int unknownMin = unknownTime % 60;
                        // The L suffix keeps the product in long arithmetic. In int, minutes times
                        // 60000 would overflow beyond about 35,791 minutes.
                        long _millisecsend = millisecs_begin + (unknownTime * 60000L);

                        // First period, fixed to type 02 (Working in HighligtSelectedActivity). It
                        // runs unknownTime minutes from the window start.
                        HMIParams unknownParam = new HMIParams
                        {
                            ActivityType = "02",
                            StartTime = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_begin).ToLocalTime().ToString(sdf),
                            EndTime = DateTimeHelper.GetUTCTicksToLocalDateTime(_millisecsend).ToLocalTime().ToString(sdf),
                            StartDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_begin).ToLocalTime(),
                            EndDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(_millisecsend).ToLocalTime(),
                            DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs_begin).ToString(sdf1),
                            Duration = string.Format("{0:D2}:{1:D2}", unknownHour, unknownMin),
                            DateTimeUTCStart = DateTimeHelper.GetUTCTicksToLocalDateTime(millisecs_begin).ToString(sdfUtcDisplay),
                            DateTimeUTCEnd = DateTimeHelper.GetUTCTicksToLocalDateTime(_millisecsend).ToString(sdfUtcDisplay),
                            DurationValue = unknownTime,
                            StartTimeMillis = millisecs_begin,
                            EndTimeMillis = _millisecsend,
                            WorkPeriodEntryType = null
                        };
                        // Same country and region rule as for the short window.
                        if (string.IsNullOrEmpty(PreferencesUtil.StartCountryHex))
                        {
                            unknownParam.StartCountryHex = PreferencesUtil.CountryHex;
                            if (unknownParam.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                unknownParam.RegionHex = PreferencesUtil.CountryRegionHex;
                            }
                            else
                            {
                                unknownParam.RegionHex = UIConstants.DefaultRegion;
                            }
                        }
                        else
                        {
                            unknownParam.StartCountryHex = PreferencesUtil.StartCountryHex;
                            if (unknownParam.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                unknownParam.RegionHex = PreferencesUtil.StartCountryRegionHex;
                            }
                            else
                            {
                                unknownParam.RegionHex = UIConstants.DefaultRegion;
                            }
                        }

                        // Hours and minutes of the middle period, for its Duration text; 480
                        // minutes gives 08:00.
                        int unknownTimeHour = restTime / 60;
                        int unkownTimeMin = restTime % 60;
                        // The middle period starts exactly where the first ends, so the periods
                        // stay contiguous even when the first has zero length.
                        HMIParams unknownTimeParam = new HMIParams
                        {
                            StartTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownParam.EndTimeMillis).ToString(sdf),
                            EndTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownParam.EndTimeMillis + (restTime * 60000L)).ToString(sdf),
                            StartDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownParam.EndTimeMillis),
                            EndDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownParam.EndTimeMillis + (restTime * 60000L)),
                            DateTimeUTC = DateTimeHelper.GetDateFromTicks(unknownParam.EndTimeMillis).ToString(sdf1),
                            Duration = string.Format("{0:D2}:{1:D2}", unknownTimeHour, unkownTimeMin),
                            DateTimeUTCStart = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownParam.EndTimeMillis).ToString(sdfUtcDisplay),
                            DateTimeUTCEnd = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownParam.EndTimeMillis + (restTime * 60000L)).ToString(sdfUtcDisplay),
                            DurationValue = restTime,
                            StartTimeMillis = unknownParam.EndTimeMillis,
                            EndTimeMillis = unknownParam.EndTimeMillis + (restTime * 60000L),
                            WorkPeriodEntryType = null
                        };
                        if (string.IsNullOrEmpty(PreferencesUtil.StartCountryHex))
                        {
                            unknownTimeParam.StartCountryHex = PreferencesUtil.CountryHex;
                            if (unknownTimeParam.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                unknownTimeParam.RegionHex = PreferencesUtil.CountryRegionHex;
                            }
                            else
                            {
                                unknownTimeParam.RegionHex = UIConstants.DefaultRegion;
                            }
                        }
                        else
                        {
                            unknownTimeParam.StartCountryHex = PreferencesUtil.StartCountryHex;
                            if (unknownTimeParam.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                unknownTimeParam.RegionHex = PreferencesUtil.StartCountryRegionHex;
                            }
                            else
                            {
                                unknownTimeParam.RegionHex = UIConstants.DefaultRegion;
                            }
                        }

                        // As in the short window, a setting of 1 gives 00 and anything else gives
                        // 04.
                        if (entryTypeUnknown == 1)
                        {
                            unknownTimeParam.ActivityType = "00";
                        }
                        else
                        {
                            unknownTimeParam.ActivityType = "04";
                        }

                        int restHour = restWork / 60;
                        int restMin = restWork % 60;
                        // Last period, type 02. It starts at the middle period's end and lasts
                        // restWork minutes, so its end is millisecs_begin plus timeDiffMins whole
                        // minutes.
                        HMIParams restParam = new HMIParams
                        {
                            ActivityType = "02",
                            StartTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownTimeParam.EndTimeMillis).ToString(sdf),
                            EndTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownTimeParam.EndTimeMillis + (restWork * 60000L)).ToString(sdf),
                            StartDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownTimeParam.EndTimeMillis).ToLocalTime(),
                            EndDateTime = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownTimeParam.EndTimeMillis + (restWork * 60000L)),
                            DateTimeUTC = DateTimeHelper.GetDateFromTicks(unknownTimeParam.EndTimeMillis).ToString(sdf1),
                            Duration = string.Format("{0:D2}:{1:D2}", restHour, restMin),
                            DateTimeUTCStart = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownTimeParam.EndTimeMillis).ToString(sdfUtcDisplay),
                            DateTimeUTCEnd = DateTimeHelper.GetUTCTicksToLocalDateTime(unknownTimeParam.EndTimeMillis + (restWork * 60000L)).ToString(sdfUtcDisplay),
                            DurationValue = restWork,
                            StartTimeMillis = unknownTimeParam.EndTimeMillis,
                            EndTimeMillis = unknownTimeParam.EndTimeMillis + (restWork * 60000L),
                            WorkPeriodEntryType = null
                        };
                        if (string.IsNullOrEmpty(PreferencesUtil.StartCountryHex))
                        {
                            restParam.StartCountryHex = PreferencesUtil.CountryHex;
                            if (restParam.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                restParam.RegionHex = PreferencesUtil.CountryRegionHex;
                            }
                            else
                            {
                                restParam.RegionHex = UIConstants.DefaultRegion;
                            }
                        }
                        else
                        {
                            restParam.StartCountryHex = PreferencesUtil.StartCountryHex;
                            if (restParam.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                            {
                                restParam.RegionHex = PreferencesUtil.StartCountryRegionHex;
                            }
                            else
                            {
                                restParam.RegionHex = UIConstants.DefaultRegion;
                            }
                        }

                        // The outer periods are written only when their length is positive; the
                        // middle one is written in every case.
                        if (unknownParam.DurationValue > 0)
                        {
                            await InsertResponseToDB(unknownParam);
                        }
                        await InsertResponseToDB(unknownTimeParam);
                        if (restParam.DurationValue > 0)
                        {
                            await InsertResponseToDB(restParam);
                        }
                    }
                    // Reloads the list and graph from the table once all the inserts have
                    // finished.
                    await FillManualEntryList();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns one HMIParams into a ManualEntry row. ActivityType is parsed as a decimal byte, so
        /// 04 becomes 4. TimeDiffDisplay is computed from StartDateTime and EndDateTime, not from
        /// DurationValue, and IsDefaultSplitRecord is set to true whatever HasReplyData is. A null
        /// argument writes nothing, and failures are swallowed.
        /// </summary>
        public async Task InsertResponseToDB(HMIParams hMI)
        {
            try
            {
                if (null != hMI)
                {
                    TimeSpan span = Utility.GetTimeDifference(hMI.StartDateTime, hMI.EndDateTime);
                    string value = DisplayTimeDiff(span);
                    await OfflineDatabase.ManualEntryDB.InsertRecordAsync(new ManualEntry
                    {
                        ActivityImage = Utility.GetManualEntryImageByActivity(byte.Parse(hMI.ActivityType)),
                        ActivityType = byte.Parse(hMI.ActivityType),
                        EndCountryHex = hMI.EndCountryHex,
                        EndDateTime = hMI.EndDateTime,
                        RegionHex = hMI.RegionHex,
                        StartCountryHex = hMI.StartCountryHex,
                        StartDateTime = hMI.StartDateTime,
                        TimeDiffDisplay = value,
                        DateTimeUTC = hMI.DateTimeUTC,
                        IsDefaultSplitRecord = true
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fits the saved entries into the current window, then stretches the first entry back to
        /// MinBoundDateTime and the last one forward to MaxBoundDateTime. The case checks only
        /// remove whole entries; an entry that lies partly outside is trimmed by that later
        /// stretch. If no entry survives, the default split is rebuilt.
        /// </summary>
        public async void OfflineToOnlineMerge()
        {
            try
            {
                List<ManualEntry> DBRecordList = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();
                List<ManualEntry> offlineModelList = DBRecordList.OrderBy(o => o.StartDateTime).ToList();
                ManualEntry firstEntry = offlineModelList.FirstOrDefault();
                ManualEntry lastEntry = offlineModelList.LastOrDefault();
                DateTime OfflineDBMinBoundDateTime = firstEntry.StartDateTime;
                DateTime offlineDBMaxBoundDateTime = lastEntry.EndDateTime;

                // The four cases compare the saved span, from the first start to the last end,
                // with the window. They are checked in order, so equal bounds fall into case 1.
                // Example for case 2: a window of 10:00–12:00 with entries 09:00–10:00,
                // 10:00–11:30 and 11:30–13:00 deletes the first, because it ends at MinBound, and
                // keeps the other two.
                if (MinBoundDateTime <= OfflineDBMinBoundDateTime && offlineDBMaxBoundDateTime <= MaxBoundDateTime)
                {
                    // CASE 1 => Offline Wholly inside Online, keep all offline records
                }
                else if (OfflineDBMinBoundDateTime <= MinBoundDateTime && MaxBoundDateTime <= offlineDBMaxBoundDateTime)
                {
                    // CASE 2 => Online Wholly Inside Offline (negative care), Remove records out of range
                    foreach (ManualEntry entry in DBRecordList)
                    {
                        // Entries that touch the window only at an edge count as outside and are
                        // deleted.
                        if (entry.EndDateTime <= MinBoundDateTime || entry.StartDateTime >= MaxBoundDateTime)
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                        }
                    }
                }
                else if (MinBoundDateTime <= OfflineDBMinBoundDateTime && MaxBoundDateTime <= offlineDBMaxBoundDateTime)
                {
                    // CASE 3 => Right Check
                    foreach (ManualEntry entry in DBRecordList)
                    {
                        // The saved span starts inside the window but runs past its end, so
                        // entries starting at or after MaxBound are removed.
                        if (entry.StartDateTime >= MaxBoundDateTime)
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                        }
                    }
                }
                else if (OfflineDBMinBoundDateTime <= MinBoundDateTime && offlineDBMaxBoundDateTime <= MaxBoundDateTime)
                {
                    // CASE 4 => Left Check
                    foreach (ManualEntry entry in DBRecordList)
                    {
                        // The saved span starts before the window and ends inside it, so entries
                        // ending at or before MinBound are removed.
                        if (entry.EndDateTime <= MinBoundDateTime)
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                        }
                    }
                }

                // Read again because the deletions above changed the table.
                DBRecordList = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();
                // ParseResponseNChangeActivity is async void and is not awaited here, so the
                // FillManualEntryList call at the end of this method may run before the defaults
                // are inserted. The rebuild refreshes the list again when it has finished.
                if (DBRecordList.Count == 0)
                {
                    // very first launch of this page with no offline entry saved in database and no online entries either,
                    // so the default records are created from the reply range
                    ParseResponseNChangeActivity();
                }
                else
                {
                    // we arrive here when there is any saved database records
                    List<ManualEntry> offlineModelEntries = DBRecordList.OrderBy(o => o.StartDateTime).ToList();

                    // Taken again from the fresh sorted list, so the reference comparisons in the
                    // loop below match its items.
                    firstEntry = offlineModelEntries.FirstOrDefault();
                    lastEntry = offlineModelEntries.LastOrDefault();

                    // check for only one entry
                    if (DBRecordList.Count == 1)
                    {
                        // A single surviving entry is stretched over the whole window and stamped
                        // with the window start. If the window has no positive length, the entry
                        // is deleted instead.
                        firstEntry.StartDateTime = MinBoundDateTime;
                        firstEntry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs_begin).ToString(sdf1);
                        firstEntry.EndDateTime = MaxBoundDateTime;
                        TimeSpan tSpan = firstEntry.EndDateTime - (firstEntry.StartDateTime);
                        if (tSpan.TotalMinutes > 0)
                        {
                            firstEntry.TimeDiffDisplay = DisplayTimeDiff(tSpan);
                            await OfflineDatabase.ManualEntryDB.UpdateRecordAsync(firstEntry);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(firstEntry);
                        }
                    }
                    else
                    {
                        // check for more than one entry, update first and last entry times
                        long millisecs = millisecs_begin;
                        // Walks the entries in start order with a running millisecond clock that
                        // starts at millisecs_begin. Each kept entry gets the clock as its stamp,
                        // then moves the clock on by its own length. Example: kept entries of 30,
                        // 90 and 60 minutes get the start, start plus 30 and start plus 120
                        // minutes. Deleted entries do not move the clock.
                        foreach (ManualEntry entry in offlineModelEntries)
                        {
                            // Reference equality works because firstEntry and lastEntry were taken
                            // from this same list.
                            if (firstEntry == entry)
                            {
                                // Only the first entry's start and the last entry's end move to
                                // the window edges; middle entries keep their times.
                                entry.StartDateTime = MinBoundDateTime;
                                entry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs).ToString(sdf1);
                                TimeSpan tSpan = entry.EndDateTime - (entry.StartDateTime);
                                if (tSpan.TotalMinutes > 0)
                                {
                                    entry.TimeDiffDisplay = DisplayTimeDiff(tSpan);
                                    millisecs = millisecs + (long)tSpan.TotalMilliseconds;
                                    await OfflineDatabase.ManualEntryDB.UpdateRecordAsync(entry);
                                }
                                else
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                }
                            }
                            else if (lastEntry == entry)
                            {
                                // Stretched to MaxBound. An entry that started at or after the
                                // window end gets a zero or negative length and is deleted.
                                entry.EndDateTime = MaxBoundDateTime;
                                entry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs).ToString(sdf1);
                                TimeSpan tSpan = entry.EndDateTime - (entry.StartDateTime);
                                if (tSpan.TotalMinutes > 0)
                                {
                                    entry.TimeDiffDisplay = DisplayTimeDiff(tSpan);
                                    millisecs = millisecs + (long)tSpan.TotalMilliseconds;
                                    await OfflineDatabase.ManualEntryDB.UpdateRecordAsync(entry);
                                }
                                else
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                }
                            }
                            else
                            {
                                // Middle entries keep their times; only their UTC stamp and
                                // display text are refreshed.
                                entry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs).ToString(sdf1);
                                TimeSpan tSpan = entry.EndDateTime - entry.StartDateTime;
                                if (tSpan.TotalMinutes > 0)
                                {
                                    entry.TimeDiffDisplay = DisplayTimeDiff(tSpan);
                                    millisecs = millisecs + (long)tSpan.TotalMilliseconds;
                                    await OfflineDatabase.ManualEntryDB.UpdateRecordAsync(entry);
                                }
                                else
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                }
                            }
                        }
                    }
                }
                // Runs after every branch, including the one that has just started the default
                // rebuild.
                await FillManualEntryList();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses an sdf1 string with the invariant culture, takes the milliseconds since the Unix
        /// epoch, divides them into whole seconds and writes the seconds as lowercase hex without
        /// padding. Example: one hour after the epoch is 3600 seconds, written as e10. A string
        /// that does not parse returns an empty string, so that entry adds no time field to the
        /// command.
        /// </summary>
        private string TimeInMins(string dateTime)
        {
            string timeInMin = string.Empty;
            try
            {
                // The cast applies to TotalMilliseconds before the division, so the division is
                // integer division and drops any fraction of a second. DateTime.Kind plays no part
                // in the subtraction.
                long result = (long)(DateTime.ParseExact(dateTime, sdf1, CultureInfo.InvariantCulture) - new DateTime(1970, 1, 1)).TotalMilliseconds / 1000;
                timeInMin = result.ToString("x");
                return timeInMin;
            }
            catch (Exception)
            {
            }
            return timeInMin;
        }

        /// <summary>
        /// The property returns a new Command every time it is read. Stopping the ping first
        /// matters, because Receive accepts a confirmation only while startPing is false.
        /// CommandCreator is async void, so this handler returns before the command is built.
        /// </summary>
        public ICommand ConfirmManualEntriesCommand => new Command(() =>
        {
            try
            {
                StopPing();
                keepSending = false;
                CommandCreator();
            }
            catch (Exception)
            {
            }
        });

        /// <summary>
        /// Builds the confirm command from the stored entries and sends it. The layout is
        /// SERVICE_ID, ROUTINE_CONTROL_TYPE, ROUTINE_IDENTIFIER, card_slot and the record count;
        /// then, for each entry, its TimeInMins stamp and two-digit activity; then 01, the first
        /// entry's stamp, 00, its StartCountryHex and either its RegionHex or 00. An empty table
        /// sends nothing and shows no message.
        /// </summary>
        private async void CommandCreator()
        {
            try
            {
                // Entries are used in the order GetRecordListAsync returns them; no sort is
                // applied here.
                List<ManualEntry> list = await ManualEntryDB.GetRecordListAsync();
                if (null != list && list.Count > 0)
                {
                    /*
                    * Total byte count is 2 bytes
                    */
                    string NOR = "";
                    // Pads the record count to two hex digits: 12 entries gives c, which is sent
                    // as 0c, while 26 gives 1a and is used unchanged.
                    if ((list.Count.ToString("x")).Length < 2)
                    {
                        NOR = new StringBuilder("0").Append(list.Count.ToString("x")).ToString();
                    }
                    else
                    {
                        NOR = (list.Count.ToString("x"));
                    }
                    // Fixed header: three constants, the card slot and the two-digit count, joined
                    // in this order.
                    commandFinal = new StringBuilder(ZensaVioConstatnts.SERVICE_ID)
                            .Append(ZensaVioConstatnts.ROUTINE_CONTROL_TYPE)
                            .Append(ZensaVioConstatnts.ROUTINE_IDENTIFIER)
                            .Append(card_slot)
                            .Append(NOR).ToString();

                    string dummyVar = "";
                    foreach (ManualEntry entry in list)
                    {
                        // The 00 pattern on the byte is decimal with at least two digits, so 4
                        // becomes 04 and 2 becomes 02. Each record therefore adds its hex stamp
                        // followed by two decimal digits.
                        dummyVar = dummyVar + TimeInMins(entry.DateTimeUTC) + entry.ActivityType.ToString("00");
                        ConsoleManager.WriteLine("TimeInMins: " + TimeInMins(entry.DateTimeUTC));
                    }
                    commandFinal = commandFinal + dummyVar;
                    string dummyVar2 = "";
                    // The trailing block reuses the first entry's stamp, so the first entry's
                    // DateTimeUTC has to be parseable for this block to carry a time.
                    string StartTimeInMins = TimeInMins(list[0].DateTimeUTC);
                    // String.Equals is an ordinal, case-sensitive comparison, so only the exact
                    // string 0F appends the region; every other country gets 00 in its place.
                    if (list[0].StartCountryHex.Equals("0F"))
                    {
                        dummyVar2 = dummyVar2 + StartTimeInMins + "00" + list[0].StartCountryHex + list[0].RegionHex;
                    }
                    else
                    {
                        dummyVar2 = dummyVar2 + StartTimeInMins + "00" + list[0].StartCountryHex + "00";
                    }
                    // The literal 01 comes before the trailing block built from the first entry.
                    commandFinal = commandFinal + "01" + dummyVar2;
                    ConsoleManager.WriteLine("commandFinal: " + commandFinal);
                    if (App.SlClient != null)
                    {
                        // Below DTCO_3_0 the command goes out at once on the main thread.
                        // Otherwise a timestamp request goes first, and commandStatus 2 tells
                        // Receive to pass commandFinal on when the timestamp reply arrives.
                        if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0)
                        {
                            Device.BeginInvokeOnMainThread(() => { App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(commandFinal)), 2); });
                        }
                        else
                        {
                            commandStatus = 2;
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), 2);
                            }
                        }
                        // Set on both paths as soon as the send is queued. On the first path the
                        // send itself runs later, on the main thread.
                        confirmClicked = true;
                    }
                    else
                    {
                        // Without a client nothing is sent and confirmClicked keeps its earlier
                        // value.
                        Utility.ToastLong(TranslateExtension.ProvideValue("please_check_zensavio_connection"));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On the main thread it empties the table before asking, so the entries are gone whether
        /// or not the user confirms. Only an OK result reloads the remote-control screen through
        /// the static handler and pops this page.
        /// </summary>
        void DeleteDefaultSplitAndOpenGeneralMode(string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ManualEntryDB.DeleteRecordListAsync();
                ConsoleManager.WriteLine("ManualEntryViewModelBelow30: GoBackToRemoteControlMenu");
                if (await Utility.ShowMessageOKResult(message, null))
                {
                    if (null != handler)
                    {
                        handler.ReloadRemoteControlUI();
                    }
                    await Application.Current.MainPage.Navigation.PopAsync(true);
                }

            });

        }

        #region ZensavioListner

        /// <summary>
        /// Connection events need no action on this screen; only the session events below change
        /// the adapter icon.
        /// </summary>
        public void ConnectionFailed(ZensaVioClient client) { }
        public void ConnectionEstablished(ZensaVioClient client) { }
        public void ConnectionLost(ZensaVioClient client) { }
        public void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine("ManualEntryViewModelBelow30 => SessionOpened");
            UpdateZensavioIcon(true);
        }
        public void SessionClosed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ManualEntryViewModelBelow30 => SessionClosed");
            UpdateZensavioIcon(false);
        }
        /// <summary>
        /// May be called off the UI thread, so only the hex conversion happens here; all parsing
        /// and UI updates run in the main-thread callback. Replies are matched in this order:
        /// confirmation, display reply, negative reply, and anything else goes to OnBaseReceiveHMI.
        /// </summary>
        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                // Copied into a local variable, so each queued lambda works on its own message.
                string hexReply = msg.ToHexString();

                Device.BeginInvokeOnMainThread(() =>
                {
                    replyData = hexReply;
                    if (!string.IsNullOrEmpty(replyData))
                    {
                        // Drops the first ten and the last two hex characters. Example: a
                        // 30-character reply keeps characters 10 through 27, 18 characters in all.
                        replyData = replyData.Substring(10, replyData.Length - 2 - 10);
                        ConsoleManager.WriteLine(string.Format("RMode: {0}, Receive: {1}", App.RMode, replyData));

                        replyData = CheckRemoteControlErrorResponse(replyData);

                        // positive reply string for confirm button clicked
                        if (replyData.Contains("7101F000"))
                        {
                            // The single & evaluates both sides but gives the same result as &&
                            // here. Because startPing must be false, replies that arrive while
                            // pinging are not taken as confirmation.
                            if (confirmClicked & !startPing)
                            {
                                confirmClicked = false;
                                // the workaround came to be from DTCO 3.0.
                                // earlier versions of DTCO v1.x and v2.x would only respond to one of the following commands: time stamp OR manual entry.
                                // DTCO 3.0 responds to both commands
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    DeleteDefaultSplitAndOpenGeneralMode(TranslateExtension.ProvideValue("entries_saved"));
                                }
                                else
                                {
                                    DeleteDefaultSplitAndOpenGeneralMode(TranslateExtension.ProvideValue("press_ok"));
                                }
                            }
                        }
                        // positive reply string of display for 3w DTCO versions
                        else if (replyData.Contains("7103F00003"))
                        {
                            // The two characters at offset 10 choose the outcome; when the reply
                            // starts with the ten-character pattern, they are the first characters
                            // after it. 20 completes the confirm flow, while 21, 22 and 23 only
                            // show a message.
                            if (replyData.Substring(10, 2).Equals("20"))
                            {
                                // DTCO 3.0 fix for confirm button
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    if (confirmClicked & !startPing)
                                    {
                                        confirmClicked = false;
                                        DeleteDefaultSplitAndOpenGeneralMode(TranslateExtension.ProvideValue("entries_saved"));
                                    }
                                }
                                else
                                {
                                    if (confirmClicked & !startPing)
                                    {
                                        confirmClicked = false;
                                        DeleteDefaultSplitAndOpenGeneralMode(TranslateExtension.ProvideValue("press_ok"));
                                    }
                                }
                            }
                            else if (replyData.Substring(10, 2).Equals("21"))
                            {
                                // These messages leave confirmClicked set, so a later reply
                                // carrying 20 can still complete the confirm.
                                Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_pos_21"));
                            }
                            else if (replyData.Substring(10, 2).Equals("22"))
                            {
                                Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_pos_22"));
                            }
                            else if (replyData.Substring(10, 2).Equals("23"))
                            {
                                // This message is a fixed English string, not a translated
                                // resource.
                                Utility.ShowMessage(" The manual entry is stored.The manual entry procedure ends successfully.");
                            }
                        }
                        // negative responses
                        else if (replyData.Contains("7F31"))
                        {
                            // from recieved string 7F3122 get only 22
                            if (replyData.Length == 6)
                            {
                                // Only a reply of exactly six characters is read. Characters 4 and
                                // 5 choose the message key, and codes with no case show nothing.
                                string nevgValue = replyData.Substring(4, 2);
                                switch (nevgValue)
                                {
                                    case ("21"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_neg_21"));
                                        break;
                                    case ("22"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_neg_22"));
                                        break;
                                    case ("24"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_neg_24"));
                                        break;
                                    case ("31"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_neg_31"));
                                        break;
                                    case ("78"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_manual_entry_neg_78"));
                                        break;
                                    case ("92"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_92"));
                                        break;
                                    case ("93"):
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_93"));
                                        break;
                                    default:
                                        break;
                                }
                                // RMode goes back to NULL after any six-character negative reply,
                                // whether or not its code had a message.
                                App.RMode = ReplyMode.NULL;
                            }
                        }
                        else
                        {
                            bool isCommandExecuted = true;
                            // Stays empty unless this reply answers a pending timestamp request.
                            string commandSet = string.Empty;
                            /* When client request zensavio to 'start transmitting data' or 'stop transmit' 
                             * for changed icon to 'play icon' or 'stop icon' then, zensavio will reply back 
                             * with actual commandset for requested action result, which handled below.
                             */
                            if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
                            {
                                // With commandStatus 1 the follow-up is 3103F0000100, the same
                                // string the ping tick sends directly below DTCO_3_0 (3103F00001
                                // followed by card_slot 00). With 2 it is the confirm command.
                                switch (commandStatus)
                                {
                                    case 1:
                                        commandSet = "3103F0000100";
                                        break;
                                    case 2:
                                        commandSet = commandFinal;
                                        break;
                                    default:
                                        break;
                                }
                                // Reset, so each pending request is answered at most once.
                                commandStatus = 0;
                            }
                            if (isCommandExecuted)
                            {
                                // Gets the trimmed reply and the follow-up command, which is empty
                                // unless this reply was the timestamp answer to a pending request.
                                OnBaseReceiveHMI(replyData, commandSet);
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch covers only the conversion and the queuing; an exception thrown
                // inside the main-thread callback is not caught here.
                ConsoleManager.WriteLine("Exception: " + ex.Message);
            }
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            ConsoleManager.WriteLine("ManualEntryViewModelBelow30 => Error");
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine("ManualEntryViewModelBelow30 => Busy");
        }



        #endregion IListener

        #region Ping Pong

        /*
        Mode is set to MANMODE, sets the startPing flag to true, and starts a timer that sends a ping request every 20 seconds while in manual entry mode.
        */
        public void StartPing()
        {
            try
            {
                startPing = true;
                App.RMode = ReplyMode.MANMODE;
                // A due time of 0 sends the first ping at once, then one every 20,000 ms. The
                // callback runs on a thread-pool thread.
                pingTimer = new System.Threading.Timer(StartPingTimer_Tick, null, 0, 20000);
            }
            catch (Exception)
            {

            }
        }

        /*
        Sets the startPing flag to false and modifies the pingTimer so that it won’t Tick.
        */
        public void StopPing()
        {
            try
            {
                // The flag is cleared before the timer is parked, so a tick that starts in between
                // sends nothing.
                startPing = false;
                App.RMode = ReplyMode.NULL;
                if (pingTimer != null)
                {
                    // Change with Timeout.Infinite suspends the timer without disposing it.
                    pingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Below DTCO_3_0 it sends the fixed command directly. From DTCO_3_0 on it sends a
        /// timestamp request and sets commandStatus to 1, so Receive sends the same fixed command
        /// when the reply comes. Send is called here from the timer thread.
        /// </summary>
        void StartPingTimer_Tick(object state)
        {

            if (startPing)
            {
                if (App.SlClient != null)
                {
                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0)
                    {
                        string dummyCommand = "3103F00001" + card_slot;
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(dummyCommand)), 2);
                        }
                    }
                    else
                    {
                        commandStatus = 1;
                        if (App.SlClient != null)
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), 2);
                        }
                    }
                }
            }
        }

        #endregion Ping Pong

        #region DTCOManulEntrybelow3

        /// <summary>
        /// Nothing is fetched here; the periodic sends on this screen come from StartPing.
        /// </summary>
        public override void StartFetching()
        { }

        public override void StopFetching()
        { }


        /// <summary>
        /// Read only by SaveToDB. While it is null, the region comes from preferences according to
        /// the country hex.
        /// </summary>
        RegionListModel SelectedRegion { get; set; }

        ObservableCollection<ActivityModel> _activityList;
        public ObservableCollection<ActivityModel> ActivityList
        {
            get { return _activityList; }
            set
            {
                if (value != _activityList)
                {
                    _activityList = value;
                    OnPropertyChanged(nameof(ActivityList));
                }
            }
        }

        /// <summary>
        /// True only while InitDateTime assigns the date and time properties; it is set back to
        /// false right after each such block.
        /// </summary>
        public bool IsDateTimeSetFromInit = false;
        ActivityModel _selectedActivity;
        /// <summary>
        /// Selecting a tile paints it with the selected label and frame colours and paints every
        /// other tile in ActivityCollectionList with the default colours. PopulateActivityList must
        /// have filled that list first; otherwise the loop throws, the exception is only logged,
        /// and the change notification still fires.
        /// </summary>
        public ActivityModel SelectedActivity
        {
            get { return _selectedActivity; }
            set
            {
                if (value != _selectedActivity)
                {
                    _selectedActivity = value;
                    try
                    {
                        if (_selectedActivity != null)
                        {
                            _selectedActivity.labelColor = (Color)Application.Current.Resources[Constants.AddActivitySelectedLabelColor];
                            _selectedActivity.frameColor = (Color)Application.Current.Resources[Constants.AddActivitySelectedFrameColor];
                        }
                        foreach (var item in ActivityCollectionList)
                        {
                            if (item != null)
                            {
                                if (_selectedActivity != item)
                                {
                                    item.labelColor = (Color)Application.Current.Resources[Constants.AddActivityLabelColor];
                                    item.frameColor = (Color)Application.Current.Resources[Constants.AddActivityFrameColor];
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ConsoleManager.WriteLine($"{ex}");
                    }
                    OnPropertyChanged(nameof(SelectedActivity));
                }
            }
        }

        string _beginCountry;
        /// <summary>
        /// The getter falls back to CountryNameSettings when empty and keeps that value, so later
        /// changes to that setting are not picked up once a name is held. Any assignment, even of
        /// the same value, enables the Save style.
        /// </summary>
        public string BeginCountry
        {
            get
            {
                if (string.IsNullOrEmpty(_beginCountry))
                {
                    _beginCountry = CountryNameSettings;
                }
                return _beginCountry;
            }
            set
            {
                _beginCountry = value;
                SaveButtonEnableDisable = true;
                OnPropertyChanged(nameof(BeginCountry));
            }
        }

        string _beginCountryFlag;
        /// <summary>
        /// Same lazy fallback as BeginCountry, using CountryFlagSettings.
        /// </summary>
        public string BeginCountryFlag
        {
            get
            {
                if (string.IsNullOrEmpty(_beginCountryFlag))
                {
                    _beginCountryFlag = CountryFlagSettings;
                }
                return _beginCountryFlag;
            }
            set
            {
                _beginCountryFlag = value;
                SaveButtonEnableDisable = true;
                OnPropertyChanged(nameof(BeginCountryFlag));
            }
        }
        /// <summary>
        /// Read from preferences on every access; no change notification is raised for it.
        /// </summary>
        public string DriverName
        {
            get
            {
                return PreferencesUtil.DriverName;
            }
        }

        DateTime _startDate;
        /// <summary>
        /// Date pickers bind here. A real change enables the Save style; InitDateTime sets these
        /// properties too, which is why Edit mode switches Save off again after filling them.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                if (value != _startDate)
                {
                    _startDate = value;
                    SaveButtonEnableDisable = true;
                    OnPropertyChanged(nameof(StartDate));
                }
            }
        }

        TimeSpan _startTime;
        public TimeSpan StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                if (value != _startTime)
                {
                    _startTime = value;
                    SaveButtonEnableDisable = true;
                    OnPropertyChanged(nameof(StartTime));
                }
            }
        }

        bool _startTimeEnable;
        /// <summary>
        /// Has no equality check, so every assignment raises a notification.
        /// </summary>
        public bool StartTimeEnable
        {
            get
            {
                return _startTimeEnable;
            }
            set
            {
                _startTimeEnable = value;
                OnPropertyChanged(nameof(StartTimeEnable));
            }
        }

        bool _saveButtonEnableDisable;
        /// <summary>
        /// Only sets the Save button's style from resources. Whether SaveCommand can run depends on
        /// IsCommandEnabled instead.
        /// </summary>
        public bool SaveButtonEnableDisable
        {
            get
            {
                return _saveButtonEnableDisable;
            }
            set
            {
                _saveButtonEnableDisable = value;
                if (value)
                {
                    SaveButtonStyle = (Style)Application.Current.Resources[Constants.AddActivitySaveEnableButton];
                }
                else
                {
                    SaveButtonStyle = (Style)Application.Current.Resources[Constants.AddActivitySaveDisableButton];
                }
                OnPropertyChanged(nameof(SaveButtonEnableDisable));
            }
        }

        Style _saveButtonStyle;
        public Style SaveButtonStyle
        {
            get { return _saveButtonStyle; }
            set
            {
                if (value != _saveButtonStyle)
                {
                    _saveButtonStyle = value;
                    OnPropertyChanged(nameof(SaveButtonStyle));
                }
            }
        }

        DateTime _endDate;
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                if (value != _endDate)
                {
                    _endDate = value;
                    SaveButtonEnableDisable = true;
                    OnPropertyChanged(nameof(EndDate));
                }
            }
        }

        TimeSpan _endTime;
        public TimeSpan EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if (value != _endTime)
                {
                    _endTime = value;
                    SaveButtonEnableDisable = true;
                    OnPropertyChanged(nameof(EndTime));
                }
            }
        }

        ObservableCollection<ActivityModel> _activityCollectionList;
        public ObservableCollection<ActivityModel> ActivityCollectionList
        {
            get { return _activityCollectionList; }
            set
            {
                if (value != _activityCollectionList)
                {
                    _activityCollectionList = value;
                    OnPropertyChanged(nameof(ActivityCollectionList));
                }
            }
        }

        /// <summary>
        /// Rebuilds the four activity tiles in the order Rest, Working, Available, Unknown, each
        /// bound to its own selection command. Rest starts with SteelBlueColor while the others
        /// start with FrameColor. The final SelectedActivity assignment then repaints all four
        /// through its setter, and SelectedActivityType starts as Rest.
        /// </summary>
        public void PopulateActivityList()
        {
            try
            {
                ActivityModel activity;
                // A new collection on every call, so bindings see a replacement and not added
                // items.
                ActivityCollectionList = new ObservableCollection<ActivityModel>();
                activity = new ActivityModel()
                {
                    activityImageSource = "ic_rest",
                    activityLabel = TranslateExtension.ProvideValue("set_rest"),
                    labelColor = (Color)Application.Current.Resources["DarkGrayTextColor"],
                    frameColor = (Color)Application.Current.Resources["SteelBlueColor"],
                    frameSelected = ActivityType.Rest,
                    ActivityCommand = RestActivitySelectionCommand
                };
                ActivityCollectionList.Add(activity);
                activity = new ActivityModel()
                {
                    activityImageSource = "ic_working",
                    activityLabel = TranslateExtension.ProvideValue("add_activity_Working"),
                    labelColor = (Color)Application.Current.Resources["DarkGrayTextColor"],
                    frameColor = (Color)Application.Current.Resources["FrameColor"],
                    frameSelected = ActivityType.Working,
                    ActivityCommand = WorkingActivitySelectionCommand
                };
                ActivityCollectionList.Add(activity);
                activity = new ActivityModel()
                {
                    activityImageSource = "ic_available",
                    activityLabel = TranslateExtension.ProvideValue("Available"),
                    labelColor = (Color)Application.Current.Resources["DarkGrayTextColor"],
                    frameColor = (Color)Application.Current.Resources["FrameColor"],
                    frameSelected = ActivityType.Available,
                    ActivityCommand = AvailActivitySelectionCommand
                };
                ActivityCollectionList.Add(activity);
                activity = new ActivityModel()
                {
                    activityImageSource = "ic_unknown",
                    activityLabel = TranslateExtension.ProvideValue("set_unknown"),
                    labelColor = (Color)Application.Current.Resources["DarkGrayTextColor"],
                    frameColor = (Color)Application.Current.Resources["FrameColor"],
                    frameSelected = ActivityType.Unknown,
                    ActivityCommand = UnknownActivitySelectionCommand
                };
                ActivityCollectionList.Add(activity);
                SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Rest);
                SelectedActivityType = (byte)ActivityType.Rest;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Prepares the activity page. It stores the window and the operation, then fills
        /// StartDate, StartTime, EndDate and EndTime: Edit copies the entry's values, and Add
        /// proposes a start and end from HasReplyData and what is already stored. Failures are
        /// swallowed and leave the fields as they were.
        /// </summary>
        public async Task InitDateTime(AddActivityViewOperations operation, DateTime MinDateTime, DateTime MaxDateTime, ManualEntry currentEntry = null)
        {
            try
            {
                MinBoundDateTime = MinDateTime;
                MaxBoundDateTime = MaxDateTime;
                CurrentOperation = operation;
                if (operation == AddActivityViewOperations.Edit)
                {
                    // UPDATE ENTRY
                    if (null == currentEntry)
                    {
                        // Edit without an entry leaves UpdateEntry and the date fields unchanged.
                        return;
                    }
                    UpdateEntry = currentEntry;
                    IsDateTimeSetFromInit = true;
                    StartDate = UpdateEntry.StartDateTime;
                    StartTime = UpdateEntry.StartDateTime.TimeOfDay;
                    EndDate = UpdateEntry.EndDateTime;
                    EndTime = UpdateEntry.EndDateTime.TimeOfDay;
                    IsDateTimeSetFromInit = false;
                    // The tiles must already exist; HighligtSelectedActivity looks the tile up in
                    // ActivityCollectionList.
                    HighligtSelectedActivity(UpdateEntry.ActivityType);
                    BeginCountry = Utility.GetCountryNameByCountryHex(UpdateEntry.StartCountryHex);
                    BeginCountryFlag = Utility.GetCountryFlagByCountryHex(UpdateEntry.StartCountryHex);
                    SelectedActivityType = UpdateEntry.ActivityType;
                    // Reset last, because each setter above switches Save on; an unchanged edit
                    // starts with Save styled as disabled.
                    SaveButtonEnableDisable = false;
                }
                else
                {
                    // Add starts with Save styled as enabled.
                    SaveButtonEnableDisable = true;
                    if (!HasReplyData)
                    {
                        // CREATE ENTRY
                        if (await OfflineDatabase.ManualEntryDB.GetRecordsCountAsync() == 0)
                        {
                            // No Entry is Saved Yet
                            IsDateTimeSetFromInit = true;
                            // With an empty table the proposal is a zero-length period: at
                            // MinBoundDateTime when a card withdrawal or connection time is
                            // stored, at the current time otherwise. Validation rejects equal
                            // start and end, so the user has to move one of them.
                            if (PreferencesUtil.LastCardWithdrawalTime != DateTime.MinValue)
                            {
                                // CARD IS INSERTED
                                EndDate = StartDate = MinBoundDateTime;
                                StartTime = EndTime = MinBoundDateTime.TimeOfDay;
                            }
                            else if (PreferencesUtil.LastConnectionTime != DateTime.MinValue)
                            {
                                // CARD REMOVED AND APP IS CONNECTED
                                EndDate = StartDate = MinBoundDateTime;
                                StartTime = EndTime = MinBoundDateTime.TimeOfDay;
                            }
                            else
                            {
                                EndDate = StartDate = DateTime.Now;
                                StartTime = EndTime = DateTime.Now.TimeOfDay;
                            }
                            IsDateTimeSetFromInit = false;
                        }
                        else
                        {
                            // Add Activity From Lastentry i.e that activity entry is present below which we click add button
                            if (LastEntry != null)
                            {
                                // Starts and ends at LastEntry's end, so the new period follows
                                // it. With LastEntry null the fields keep their earlier values.
                                IsDateTimeSetFromInit = true;
                                EndDate = StartDate = LastEntry.EndDateTime;
                                StartTime = EndTime = LastEntry.EndDateTime.TimeOfDay;
                                IsDateTimeSetFromInit = false;
                            }
                        }
                    }
                    else if (HasReplyData)
                    {
                        // Add Activity With Default MinBound and MaxBound
                        List<ManualEntry> DBRecord = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();
                        DBRecord = DBRecord.OrderBy(o => o.StartDateTime).ToList();
                        // Empty table in reply mode: the whole window is proposed.
                        if (DBRecord == null || DBRecord.Count == 0)
                        {
                            IsDateTimeSetFromInit = true;
                            StartDate = MinBoundDateTime;
                            StartTime = MinBoundDateTime.TimeOfDay;
                            EndDate = MaxBoundDateTime;
                            EndTime = MaxBoundDateTime.TimeOfDay;
                            IsDateTimeSetFromInit = false;
                        }
                        else if (DBRecord.Count == 1)
                        {
                            // One stored entry: propose the gap before it if it starts after
                            // MinBound, otherwise the stretch from its end to MaxBound. LastEntry
                            // is read here, not the stored row.
                            if (LastEntry.StartDateTime > MinBoundDateTime)
                            {
                                // START OF NEW ENTRY = MinBoundDateTime
                                // END  OF   NEW ENTRY = LastEntry.StartDateTime
                                IsDateTimeSetFromInit = true;
                                StartDate = MinBoundDateTime;
                                StartTime = MinBoundDateTime.TimeOfDay;
                                EndDate = LastEntry.StartDateTime;
                                EndTime = LastEntry.StartDateTime.TimeOfDay;
                                IsDateTimeSetFromInit = false;
                            }
                            else
                            {
                                // START OF NEW ENTRY = LastEntry.EndDateTime
                                // END  OF   NEW ENTRY = MaxBoundDateTime
                                IsDateTimeSetFromInit = true;
                                StartDate = LastEntry.EndDateTime;
                                StartTime = LastEntry.EndDateTime.TimeOfDay;
                                EndDate = MaxBoundDateTime;
                                EndTime = MaxBoundDateTime.TimeOfDay;
                                IsDateTimeSetFromInit = false;
                            }
                        }
                        else
                        {
                            // Both branches break, so only the earliest stored entry is examined.
                            // Example: a window of 08:00–12:00 with entries 08:00–09:00 and
                            // 09:00–10:30 gives 10:30–12:00; if the first entry started at 08:30,
                            // the proposal would be 08:00–08:30.
                            foreach (ManualEntry entry in DBRecord)
                            {
                                if (entry.StartDateTime > MinBoundDateTime)
                                {
                                    // START OF NEW ENTRY = MinBoundDateTime
                                    // END  OF   NEW ENTRY = entry.StartDateTime
                                    IsDateTimeSetFromInit = true;
                                    StartDate = MinBoundDateTime;
                                    StartTime = MinBoundDateTime.TimeOfDay;
                                    EndDate = entry.StartDateTime;
                                    EndTime = entry.StartDateTime.TimeOfDay;
                                    IsDateTimeSetFromInit = false;
                                    break;
                                }
                                else
                                {
                                    // START OF NEW ENTRY = lastRecord.EndDateTime
                                    // END  OF   NEW ENTRY = MaxBoundDateTime
                                    IsDateTimeSetFromInit = true;
                                    StartDate = DBRecord[DBRecord.Count - 1].EndDateTime;
                                    StartTime = DBRecord[DBRecord.Count - 1].EndDateTime.TimeOfDay;
                                    EndDate = MaxBoundDateTime;
                                    EndTime = MaxBoundDateTime.TimeOfDay;
                                    IsDateTimeSetFromInit = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Maps a stored activity byte to a tile: 0 is Rest, 1 Available, 2 Working and 4 Unknown.
        /// Any other value leaves both the selection and SelectedActivityType unchanged.
        /// </summary>
        private void HighligtSelectedActivity(byte activityTypeId)
        {
            try
            {
                switch (activityTypeId)
                {
                    case 0:
                        SelectedActivityType = (byte)ActivityType.Rest;
                        SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Rest);
                        break;
                    case 2:
                        SelectedActivityType = (byte)ActivityType.Working;
                        SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Working);
                        break;
                    case 1:
                        SelectedActivityType = (byte)ActivityType.Available;
                        SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Available);
                        break;
                    case 4:
                        SelectedActivityType = (byte)ActivityType.Unknown;
                        SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Unknown);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Combines the date pickers and time pickers into whole minutes, dropping seconds, then
        /// checks in order: equal ends, start before MinBound, end after MaxBound, start after end.
        /// The first failing check shows a toast and stops; otherwise SaveToDB runs without being
        /// awaited. Example: day 5 at 23:30 to day 6 at 00:15 passes as 45 minutes.
        /// </summary>
        private void ValidateAndSaveToDB()
        {
            try
            {
                DateTime StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hours, StartTime.Minutes, 0);
                DateTime EndDateTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hours, EndTime.Minutes, 0);
                // DateTime comparisons use ticks only and ignore Kind, so these compare with the
                // bounds as plain clock values.
                if (StartDateTime == EndDateTime)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("end_time_equals_start_time"));
                    return;
                }
                else if (StartDateTime < MinBoundDateTime)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("add_activity_invalid_startDate"));
                    return;
                }
                else if (EndDateTime > MaxBoundDateTime)
                {
                    // The message depends on the mode: in free mode MaxBound lies seven days
                    // ahead, in reply mode it is the end of the device window.
                    if (!HasReplyData)
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("add_activity_can_enter_upto_next7days"));
                    }
                    else
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("add_activity_endDate_cannot_ExceedtheMaxBound"));
                    }
                    return;
                }
                else if (StartDateTime > EndDateTime)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("start_time_greater_than_end"));
                    return;
                }
                else if (EndDateTime <= StartDateTime)
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("end_time_less_than_start"));
                    if (UpdateEntry != null)
                    {
                        EndDate = UpdateEntry.EndDateTime;
                        EndTime = UpdateEntry.EndDateTime.TimeOfDay;
                    }
                    else
                        SaveToDB();
                }
                else
                {
                    SaveToDB();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the page's values. Edit changes UpdateEntry and hands it to MergeEntires; Add
        /// builds a new entry and either merges it into the stored entries or inserts it. After
        /// that, reply mode restamps the UTC strings through UpdateDateTimeUTCOnSave and free mode
        /// refreshes the list; these last steps run after the page has been popped.
        /// </summary>
        private async void SaveToDB()
        {
            try
            {
                DateTime StartDateTime = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, StartTime.Hours, StartTime.Minutes, 0);
                DateTime EndDateTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Hours, EndTime.Minutes, 0);
                // The span is measured on the minute-rounded values, the same ones
                // ValidateAndSaveToDB checked.
                TimeSpan tspan = Utility.GetTimeDifference(StartDateTime, EndDateTime);
                if (CurrentOperation == AddActivityViewOperations.Edit)
                {
                    UpdateEntry.ActivityType = SelectedActivityType;
                    // Both country fields take PreferencesUtil.CountryHex, which
                    // GetSelectedCountry updates, so the country chosen on the page reaches the
                    // entry through preferences.
                    UpdateEntry.EndCountryHex = PreferencesUtil.CountryHex;
                    UpdateEntry.StartCountryHex = PreferencesUtil.CountryHex;
                    UpdateEntry.ActivityImage = Utility.GetManualEntryImageByActivity(SelectedActivityType);
                    UpdateEntry.StartDateTime = StartDateTime;
                    UpdateEntry.EndDateTime = EndDateTime;
                    UpdateEntry.TimeDiffDisplay = DisplayTimeDiff(tspan);
                    if (SelectedRegion != null)
                    {
                        UpdateEntry.RegionHex = SelectedRegion.RegionHex;
                    }
                    else
                    {
                        // Without an explicit region, only a country hex containing
                        // CountrySpainHex takes the saved region; all others get DefaultRegion.
                        if (UpdateEntry.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                        {
                            UpdateEntry.RegionHex = PreferencesUtil.CountryRegionHex;
                        }
                        else
                        {
                            UpdateEntry.RegionHex = UIConstants.DefaultRegion;
                        }
                    }
                    // MergeEntires writes or deletes the entry and pops the page on each of its
                    // paths.
                    await MergeEntires(UpdateEntry);
                }
                else if (CurrentOperation == AddActivityViewOperations.Add)
                {
                    ManualEntry currentEntry = new ManualEntry
                    {
                        ActivityType = SelectedActivityType,
                        EndCountryHex = PreferencesUtil.CountryHex,
                        StartCountryHex = PreferencesUtil.CountryHex,
                        ActivityImage = Utility.GetManualEntryImageByActivity(SelectedActivityType),
                        StartDateTime = StartDateTime,
                        EndDateTime = EndDateTime,
                        TimeDiffDisplay = DisplayTimeDiff(tspan)
                    };
                    if (SelectedRegion != null)
                    {
                        currentEntry.RegionHex = SelectedRegion.RegionHex;
                    }
                    else
                    {
                        if (currentEntry.StartCountryHex.Contains(UIConstants.CountrySpainHex))
                        {
                            currentEntry.RegionHex = PreferencesUtil.CountryRegionHex;
                        }
                        else
                        {
                            currentEntry.RegionHex = UIConstants.DefaultRegion;
                        }
                    }
                    // Stored entries plus a known LastEntry lead to a merge; otherwise the new
                    // entry is inserted as it is.
                    if (await OfflineDatabase.ManualEntryDB.GetRecordsCountAsync() > 0)
                    {
                        if (LastEntry != null && currentEntry != null)
                        {
                            await MergeOnAdd(currentEntry);
                        }
                        else
                        {
                            TimeSpan span = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                            if (span.TotalMinutes > 0)
                            {
                                // InsertRecordToDB is async void, so the pop may happen before the
                                // row is written.
                                InsertRecordToDB(currentEntry, span);
                                await Application.Current.MainPage.Navigation.PopAsync(true);
                            }
                            else
                            {
                                Utility.ToastLong(TranslateExtension.ProvideValue("end_time_equals_start_time"));
                                return;
                            }
                        }
                    }
                    else
                    {
                        TimeSpan span = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            InsertRecordToDB(currentEntry, span);
                            await Application.Current.MainPage.Navigation.PopAsync(true);
                        }
                        else
                        {
                            Utility.ToastLong(TranslateExtension.ProvideValue("end_time_equals_start_time"));
                            return;
                        }
                    }
                }
                // In reply mode the UTC stamps are rebuilt, and UpdateDateTimeUTCOnSave ends with
                // its own FillManualEntryList.
                if (HasReplyData)
                {
                    UpdateDateTimeUTCOnSave();
                }
                else
                {
                    await FillManualEntryList();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lays a new entry over the stored timeline, sorted by start, by trimming, splitting,
        /// absorbing or deleting stored entries so that periods do not overlap. Four cases: the new
        /// entry covers the whole stored span, lies inside it, starts inside it and runs past its
        /// end, or starts before it and ends inside. A neighbour with the same activity merges with
        /// the new entry instead of being cut. Each case pops the page when it is done.
        /// </summary>
        private async Task MergeOnAdd(ManualEntry currentEntry)
        {
            try
            {
                List<ManualEntry> DBRecordList = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();
                // With nothing stored there is nothing to merge with, and the page stays open.
                if (DBRecordList.Count == 0)
                {
                    return;
                }

                List<ManualEntry> DBManualModelEntries = DBRecordList.OrderBy(o => o.StartDateTime).ToList();
                ManualEntry firstEntry = DBManualModelEntries.FirstOrDefault();
                ManualEntry lastEntry = DBManualModelEntries.LastOrDefault();
                DateTime DBMinBoundDateTime = firstEntry.StartDateTime;
                DateTime DBMaxBoundDateTime = lastEntry.EndDateTime;
                // Covering the whole stored span replaces everything with the single new entry.
                if (currentEntry.StartDateTime <= DBMinBoundDateTime && currentEntry.EndDateTime >= DBMaxBoundDateTime)
                {
                    // We have Default MinMax Bound entry and selected dateTime is MinBound to MaxBound
                    await OfflineDatabase.ManualEntryDB.DeleteRecordListAsync();
                    TimeSpan span = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                    if (span.TotalMinutes > 0)
                    {
                        InsertRecordToDB(currentEntry, span);
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                }
                else
                {
                    // Not MinMax Bound
                    if (currentEntry.StartDateTime >= DBMinBoundDateTime && currentEntry.EndDateTime <= DBMaxBoundDateTime)
                    {
                        // New Entry Start and End Time is present between or at the exact border of offlineModelList
                        bool isStartTime = false;
                        // startTime tracks where the merged new period will begin; endTime tracks
                        // the end of any stored remainder that still has to be recreated.
                        DateTime startTime = currentEntry.StartDateTime;
                        DateTime endTime = currentEntry.EndDateTime;
                        // This is the same list object, not a copy; entries are changed in place
                        // during the loop.
                        List<ManualEntry> offlineModelListCopy = DBManualModelEntries;
                        // Example: Rest 08–10, Work 10–12, Rest 12–14, then add Work 09–13. The
                        // first entry holds 09 but not 13 and differs, so it is cut to 08–09. The
                        // second lies fully inside and is deleted. The third holds 13 and differs,
                        // so it becomes Work 09–13 and Rest 13–14 is inserted.
                        foreach (ManualEntry entry in offlineModelListCopy)
                        {
                            // Both ends are inclusive, so an entry ending exactly at the new start
                            // counts as containing it.
                            if (entry.StartDateTime <= currentEntry.StartDateTime && currentEntry.StartDateTime <= entry.EndDateTime)
                            {
                                isStartTime = true;
                                if (entry.StartDateTime <= currentEntry.EndDateTime && currentEntry.EndDateTime <= entry.EndDateTime)
                                {
                                    if (entry.ActivityType == currentEntry.ActivityType)
                                    {
                                        // A new entry inside a single entry of the same activity
                                        // changes nothing.
                                        break;
                                    }
                                    else
                                    {
                                        // A different activity inside a single entry splits it in
                                        // three: the stored entry up to the new start, the new
                                        // entry, and a copy of the stored activity from the new
                                        // end to the old end.
                                        endTime = entry.EndDateTime;
                                        entry.EndDateTime = currentEntry.StartDateTime;
                                        // Pieces inserted by this merge take their country fields
                                        // from PreferencesUtil.EndCountryHex and from the hex
                                        // looked up for BeginCountry.
                                        ManualEntry dModel = new ManualEntry
                                        {
                                            ActivityType = currentEntry.ActivityType,
                                            EndCountryHex = PreferencesUtil.EndCountryHex,
                                            StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                            ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType),
                                            StartDateTime = currentEntry.StartDateTime,
                                            EndDateTime = currentEntry.EndDateTime
                                        };
                                        if (dModel.StartDateTime != dModel.EndDateTime)
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(dModel.StartDateTime, dModel.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                InsertRecordToDB(dModel, span);
                                            }
                                        }
                                        ManualEntry oModel = new ManualEntry
                                        {
                                            ActivityType = entry.ActivityType,
                                            EndCountryHex = PreferencesUtil.EndCountryHex,
                                            StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                            ActivityImage = Utility.GetManualEntryImageByActivity(entry.ActivityType),
                                            StartDateTime = currentEntry.EndDateTime,
                                            EndDateTime = endTime
                                        };
                                        if (oModel.StartDateTime != oModel.EndDateTime)
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(oModel.StartDateTime, oModel.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                InsertRecordToDB(oModel, span);
                                            }
                                        }
                                        // A stored entry cut to zero length is deleted instead of
                                        // written.
                                        if (entry.StartDateTime == entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            }
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    // The new entry runs past this one. A different activity cuts
                                    // this entry at the new start; the same activity deletes it,
                                    // and the merged period will begin at its start.
                                    if (entry.ActivityType != currentEntry.ActivityType)
                                    {
                                        startTime = currentEntry.StartDateTime;
                                        entry.EndDateTime = currentEntry.StartDateTime;
                                        if (entry.StartDateTime == entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            break;
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        startTime = entry.StartDateTime;
                                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                    }
                                }
                            }
                            else
                            {
                                // For entries after the starting one, the entry holding the new
                                // end finishes the loop, and any entry before it is deleted as
                                // fully covered.
                                if (isStartTime && entry.StartDateTime <= currentEntry.EndDateTime && currentEntry.EndDateTime <= entry.EndDateTime)
                                {
                                    // if new entry start and end time lies inbetween 2 or more than 2 entries
                                    // OR new entry start somewhere and end time with entries like
                                    // ++++++                   ++++++++++++++
                                    //    -------  -------          -------
                                    if (entry.ActivityType != currentEntry.ActivityType)
                                    {
                                        ManualEntry oModel = new ManualEntry
                                        {
                                            ActivityType = entry.ActivityType,
                                            EndCountryHex = PreferencesUtil.EndCountryHex,
                                            StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                            ActivityImage = Utility.GetManualEntryImageByActivity(entry.ActivityType),
                                            StartDateTime = currentEntry.EndDateTime,
                                            EndDateTime = endTime
                                        };
                                        // The values are moved around so that oModel runs from the
                                        // new end to this entry's old end with its old activity,
                                        // while the entry itself becomes the new period from
                                        // startTime to the new end.
                                        endTime = entry.EndDateTime;
                                        entry.ActivityType = currentEntry.ActivityType;
                                        entry.ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType);
                                        entry.StartDateTime = startTime;
                                        entry.EndDateTime = currentEntry.EndDateTime;
                                        oModel.StartDateTime = entry.EndDateTime;
                                        oModel.EndDateTime = endTime;
                                        if (oModel.StartDateTime != oModel.EndDateTime)
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(oModel.StartDateTime, oModel.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                InsertRecordToDB(oModel, span);
                                            }
                                        }
                                        if (entry.StartDateTime == entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Same activity: the entry absorbs the new period by
                                        // starting at startTime and keeping its own end.
                                        entry.ActivityType = currentEntry.ActivityType;
                                        entry.ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType);
                                        entry.StartDateTime = startTime;
                                        if (entry.StartDateTime == entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            }
                                        }
                                    }
                                    break;
                                }
                                else if (isStartTime)
                                {
                                    // Entries fully covered between the starting and ending
                                    // entries are removed.
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                }
                            }
                        }
                        // The page is popped here whichever way the loop ended.
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                    else if (currentEntry.StartDateTime >= DBMinBoundDateTime && currentEntry.EndDateTime >= DBMaxBoundDateTime)
                    {
                        // Selected Start and End Time is within last and its out of the last, So delete others and update Last
                        bool isStartTime = false;
                        // Here startTime holds the new end and endTime holds the new start; below
                        // they become the end and start of the inserted period.
                        DateTime startTime = currentEntry.EndDateTime;
                        DateTime endTime = currentEntry.StartDateTime;
                        // The new entry starts at or after the last stored end. A different
                        // activity is inserted from the last entry's end to the new end, so any
                        // gap before it is filled with the new activity; the same activity only
                        // extends the last entry. Example: the last Rest ends at 12:00, adding
                        // Work 12:30–14:00 inserts Work 12:00–14:00.
                        if (currentEntry.StartDateTime >= lastEntry.EndDateTime)
                        {
                            if (lastEntry.ActivityType != currentEntry.ActivityType)
                            {
                                endTime = lastEntry.EndDateTime;
                                startTime = currentEntry.EndDateTime;
                                ManualEntry model = new ManualEntry
                                {
                                    ActivityType = currentEntry.ActivityType,
                                    EndCountryHex = PreferencesUtil.EndCountryHex,
                                    StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                    ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType),
                                    StartDateTime = endTime,
                                    EndDateTime = startTime
                                };
                                if (model.StartDateTime != model.EndDateTime)
                                {
                                    TimeSpan span = Utility.GetTimeDifference(model.StartDateTime, model.EndDateTime);
                                    if (span.TotalMinutes > 0)
                                    {
                                        InsertRecordToDB(model, span);
                                    }
                                }
                            }
                            else
                            {
                                lastEntry.EndDateTime = currentEntry.EndDateTime;
                                if (lastEntry.StartDateTime == lastEntry.EndDateTime)
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(lastEntry);
                                }
                                else
                                {
                                    TimeSpan span = Utility.GetTimeDifference(lastEntry.StartDateTime, lastEntry.EndDateTime);
                                    if (span.TotalMinutes > 0)
                                    {
                                        UpdateDBRecord(lastEntry, span);
                                    }
                                    else
                                    {
                                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(lastEntry);
                                    }
                                }
                            }
                            await Application.Current.MainPage.Navigation.PopAsync(true);
                            return;
                        }
                        else
                        {
                            // Once the containing entry is found, every later entry is deleted,
                            // since the new period runs to or past the stored end.
                            foreach (ManualEntry offline_entry in DBManualModelEntries)
                            {
                                // The entry's end is inclusive, so an entry ending exactly at the
                                // new start is counted as containing it.
                                if (offline_entry.StartDateTime < currentEntry.StartDateTime && currentEntry.StartDateTime <= offline_entry.EndDateTime)
                                {
                                    isStartTime = true;
                                    // A different activity cuts the containing entry at the new
                                    // start. The same activity deletes it, and the new period then
                                    // starts where the deleted entry started.
                                    if (offline_entry.ActivityType != currentEntry.ActivityType)
                                    {
                                        offline_entry.EndDateTime = currentEntry.StartDateTime;
                                        endTime = currentEntry.StartDateTime;
                                        if (offline_entry.StartDateTime == offline_entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(offline_entry);
                                            break;
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(offline_entry.StartDateTime, offline_entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(offline_entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(offline_entry);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(offline_entry);
                                        endTime = offline_entry.StartDateTime;
                                    }
                                }
                                else if (isStartTime)
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(offline_entry);
                                }
                            }
                            // The new period runs from endTime to startTime, that is from the cut
                            // point or the absorbed entry's start to the new end.
                            ManualEntry oModel = new ManualEntry
                            {
                                ActivityType = currentEntry.ActivityType,
                                EndCountryHex = PreferencesUtil.EndCountryHex,
                                StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType),
                                StartDateTime = endTime,
                                EndDateTime = startTime
                            };
                            if (oModel.StartDateTime != oModel.EndDateTime)
                            {
                                TimeSpan span = Utility.GetTimeDifference(oModel.StartDateTime, oModel.EndDateTime);
                                if (span.TotalMinutes > 0)
                                {
                                    InsertRecordToDB(oModel, span);
                                    await Application.Current.MainPage.Navigation.PopAsync(true);
                                }
                                else
                                {
                                    Utility.ToastLong(TranslateExtension.ProvideValue("end_time_equals_start_time"));
                                    return;
                                }
                            }
                        }
                    }
                    else if (currentEntry.StartDateTime <= DBMinBoundDateTime && currentEntry.EndDateTime <= DBMaxBoundDateTime)
                    {
                        // Selected Start and End Time is within first time range and its out of the first, So delete others and update first
                        DateTime startTime = currentEntry.StartDateTime;
                        // The new entry starts at or before the first stored start and ends inside
                        // the stored span.
                        DateTime endTime = currentEntry.EndDateTime;
                        // The new entry ends at or before the first stored start. A different
                        // activity is inserted up to the first entry's start, closing any gap; the
                        // same activity moves the first entry's start back.
                        if (currentEntry.EndDateTime <= DBMinBoundDateTime)
                        {
                            if (firstEntry.ActivityType != currentEntry.ActivityType)
                            {
                                startTime = currentEntry.StartDateTime;
                                endTime = firstEntry.StartDateTime;
                                ManualEntry dModel = new ManualEntry
                                {
                                    ActivityType = currentEntry.ActivityType,
                                    EndCountryHex = PreferencesUtil.EndCountryHex,
                                    StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                    ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType),
                                    StartDateTime = startTime,
                                    EndDateTime = endTime
                                };
                                if (dModel.StartDateTime != dModel.EndDateTime)
                                {
                                    TimeSpan span = Utility.GetTimeDifference(dModel.StartDateTime, dModel.EndDateTime);
                                    if (span.TotalMinutes > 0)
                                    {
                                        InsertRecordToDB(dModel, span);
                                    }
                                }
                            }
                            else
                            {
                                firstEntry.StartDateTime = currentEntry.StartDateTime;
                                if (firstEntry.StartDateTime == firstEntry.EndDateTime)
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(firstEntry);
                                }
                                else
                                {
                                    TimeSpan span = Utility.GetTimeDifference(firstEntry.StartDateTime, firstEntry.EndDateTime);
                                    if (span.TotalMinutes > 0)
                                    {
                                        UpdateDBRecord(firstEntry, span);
                                    }
                                    else
                                    {
                                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(firstEntry);
                                    }
                                }
                            }
                            await Application.Current.MainPage.Navigation.PopAsync(true);
                            return;
                        }
                        else
                        {
                            // Entries before the one holding the new end are deleted as covered.
                            // The entry holding it either becomes the new activity from the new
                            // start to the new end, with its remainder inserted again, or, with
                            // the same activity, just moves its start back.
                            foreach (ManualEntry entry in DBManualModelEntries)
                            {
                                if (entry.StartDateTime < currentEntry.EndDateTime && currentEntry.EndDateTime <= entry.EndDateTime)
                                {
                                    if (entry.ActivityType != currentEntry.ActivityType)
                                    {
                                        ManualEntry dModel = new ManualEntry
                                        {
                                            ActivityType = entry.ActivityType,
                                            EndCountryHex = PreferencesUtil.EndCountryHex,
                                            StartCountryHex = Utility.GetCountryHexByCountryName(BeginCountry),
                                            ActivityImage = Utility.GetManualEntryImageByActivity(entry.ActivityType),
                                            StartDateTime = entry.StartDateTime,
                                            EndDateTime = entry.EndDateTime
                                        };
                                        entry.ActivityType = currentEntry.ActivityType;
                                        entry.ActivityImage = Utility.GetManualEntryImageByActivity(currentEntry.ActivityType);
                                        entry.StartDateTime = startTime;
                                        entry.EndDateTime = currentEntry.EndDateTime;
                                        // dModel keeps the old activity and now covers the rest of
                                        // the entry after the new end.
                                        dModel.StartDateTime = entry.EndDateTime;
                                        if (dModel.StartDateTime != dModel.EndDateTime)
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(dModel.StartDateTime, dModel.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                InsertRecordToDB(dModel, span);
                                            }
                                        }

                                        if (entry.StartDateTime == entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        entry.StartDateTime = currentEntry.StartDateTime;
                                        if (entry.StartDateTime == entry.EndDateTime)
                                        {
                                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                        }
                                        else
                                        {
                                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                                            if (span.TotalMinutes > 0)
                                            {
                                                UpdateDBRecord(entry, span);
                                            }
                                            else
                                            {
                                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                            }
                                        }
                                    }
                                    break;
                                }
                                else
                                {
                                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                                }
                            }
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Settles an edited entry against the entry before it (LastEntry) and the entry after it
        /// (NextEntry). Neighbours with the same activity merge with it; others are cut back so
        /// they meet the edited times. Any piece left with zero or negative length is deleted, and
        /// each path pops the page.
        /// </summary>
        private async Task MergeEntires(ManualEntry currentEntry)
        {
            try
            {
                // Example with both neighbours and different activities: Rest 08–10, edited Work
                // 09:30–11 and Available 10:30–12 become Rest 08–09:30, Work 09:30–11 and
                // Available 11–12.
                if (LastEntry != null && NextEntry != null)
                {
                    // Entry BELOW To Entry To BE UPDATED
                    if (currentEntry.ActivityType == LastEntry.ActivityType && currentEntry.ActivityType == NextEntry.ActivityType)
                    {
                        // UPDATED ENTRY BECOMES LASTENTRY
                        // 1 2 3
                        if (currentEntry.StartDateTime < LastEntry.StartDateTime)
                        {
                            // DELETE LASTENTRY
                            // CURRENTENTRY.STARTTIME = LASTENTRY.STARTDATETIME
                            LastEntry.StartDateTime = currentEntry.StartDateTime;
                        }
                        // All three share the activity, so LastEntry absorbs the other two: it
                        // keeps the earlier start and the later of the two ends, and the edited
                        // and next rows are deleted.
                        if (currentEntry.EndDateTime > NextEntry.EndDateTime)
                        {
                            // DELETE NEXTENTRY
                            // DELETE CURRENTENTRY
                            // UPDATE LASTENTRY.ENDTIME = CURRENTENTRY.ENDTIME
                            LastEntry.EndDateTime = currentEntry.EndDateTime;
                        }
                        else
                        {
                            // CURRENTENTRY.ENDTIME == NEXTENTRY.ENDTIME
                            // DELETE NEXTENTRY
                            // DELETE CURRENTENTRY
                            // UPDATE LASTENTRY.ENDTIME = NEXTENTRY.ENDTIME
                            LastEntry.EndDateTime = NextEntry.EndDateTime;
                        }
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        TimeSpan span = Utility.GetTimeDifference(LastEntry.StartDateTime, LastEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(LastEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(LastEntry);
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                    // Entry ABOVE to Entry To Be UPDATED
                    if (currentEntry.ActivityType == LastEntry.ActivityType)
                    {
                        // UPDATED ENTRY REMAINS SAME
                        // 1 2 4
                        if (currentEntry.StartDateTime < LastEntry.StartDateTime)
                        {
                            // DELETE LASTENTRY
                            // CURRENTENTRY.STARTTIME = LASTENTRY.STARTDATETIME
                            LastEntry.StartDateTime = currentEntry.StartDateTime;
                        }
                        // Same activity as the previous entry only: the previous entry absorbs the
                        // edit, and the next entry is moved to start at the edited end.
                        if (currentEntry.EndDateTime > LastEntry.EndDateTime)
                        {
                            // DELETE LASTENTRY
                            // UPDATE CURRENTENTRY.ENDTIME = LASTENTRY.ENDTIME
                            LastEntry.EndDateTime = currentEntry.EndDateTime;
                        }
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                        TimeSpan span = Utility.GetTimeDifference(LastEntry.StartDateTime, LastEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(LastEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(LastEntry);
                        }
                        // The next entry is moved to the edited end even when the edited end lies
                        // inside it; an overrun to zero or below deletes it.
                        NextEntry.StartDateTime = currentEntry.EndDateTime;
                        span = Utility.GetTimeDifference(NextEntry.StartDateTime, NextEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(NextEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                    // Entry BELOW To Entry To BE UPDATED
                    if (currentEntry.ActivityType == NextEntry.ActivityType)
                    {
                        // UPDATED ENTRY REMAINS SAME
                        // 1 4 3
                        if (currentEntry.StartDateTime > NextEntry.StartDateTime)
                        {
                            // Same activity as the next entry only: the edited entry absorbs the
                            // next one, keeping the earlier start and the later end.
                            currentEntry.StartDateTime = NextEntry.StartDateTime;
                        }
                        if (currentEntry.EndDateTime < NextEntry.EndDateTime)
                        {
                            // DELETE CURRENTENTRY
                            // UPDATE NEXTENTRY.STARTTIME = CURRENTENTRY.STARTTIME
                            currentEntry.EndDateTime = NextEntry.EndDateTime;
                        }
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        TimeSpan span = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(currentEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                        }
                        // CURRENTENTRY.ENDTIME = NEXTENTRY.ENDTIME
                        ManualEntry adModel = await OfflineDatabase.ManualEntryDB.GetNthEntryFromCurrent(currentEntry.ID, 2);
                        // When GetNthEntryFromCurrent returns an entry for this ID and 2, that
                        // entry is moved to start at the edited end.
                        if (adModel != null)
                        {
                            adModel.StartDateTime = currentEntry.EndDateTime;
                            span = Utility.GetTimeDifference(adModel.StartDateTime, adModel.EndDateTime);
                            if (span.TotalMinutes > 0)
                            {
                                UpdateDBRecord(adModel, span);
                            }
                            else
                            {
                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(adModel);
                            }
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                    // The entry will be added between the current 3 entries
                    //1 2 3
                    if (currentEntry.StartDateTime != LastEntry.EndDateTime)
                    {
                        // No shared activity: the previous entry is cut to end at the edited start
                        // and the next one to start at the edited end, each only where they
                        // differ.
                        LastEntry.EndDateTime = currentEntry.StartDateTime;
                        TimeSpan span = Utility.GetTimeDifference(LastEntry.StartDateTime, LastEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(LastEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(LastEntry);
                        }
                    }
                    if (currentEntry.EndDateTime != NextEntry.StartDateTime)
                    {
                        NextEntry.StartDateTime = currentEntry.EndDateTime;
                        TimeSpan span = Utility.GetTimeDifference(NextEntry.StartDateTime, NextEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(NextEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        }
                    }
                    // The edited entry is written last, after both neighbours have been settled.
                    TimeSpan span1 = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                    if (span1.TotalMinutes > 0)
                    {
                        UpdateDBRecord(currentEntry, span1);
                    }
                    else
                    {
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                    }
                    await Application.Current.MainPage.Navigation.PopAsync(true);
                    return;
                }
                else if (LastEntry != null && NextEntry == null)
                {
                    //1 2 4
                    if (currentEntry.ActivityType == LastEntry.ActivityType)
                    {
                        // Only a previous neighbour: merge with it when the activity matches,
                        // otherwise cut it back to the edited start.
                        if (currentEntry.StartDateTime < LastEntry.StartDateTime)
                        {
                            // DELETE LASTENTRY
                            // CURRENTENTRY.STARTTIME = LASTENTRY.STARTDATETIME
                            LastEntry.StartDateTime = currentEntry.StartDateTime;
                        }
                        if (currentEntry.EndDateTime > LastEntry.EndDateTime)
                        {
                            // DELETE LASTENTRY
                            // UPDATE CURRENTENTRY.ENDTIME = LASTENTRY.ENDTIME
                            LastEntry.EndDateTime = currentEntry.EndDateTime;
                        }
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                        TimeSpan span = Utility.GetTimeDifference(LastEntry.StartDateTime, LastEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(LastEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(LastEntry);
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                    if (currentEntry.StartDateTime != LastEntry.EndDateTime)
                    {
                        LastEntry.EndDateTime = currentEntry.StartDateTime;
                        TimeSpan span = Utility.GetTimeDifference(LastEntry.StartDateTime, LastEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(LastEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(LastEntry);
                        }
                    }
                    TimeSpan span1 = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                    if (span1.TotalMinutes > 0)
                    {
                        UpdateDBRecord(currentEntry, span1);
                    }
                    else
                    {
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                    }
                    await Application.Current.MainPage.Navigation.PopAsync(true);
                    return;
                }
                else if (LastEntry == null && NextEntry != null)
                {
                    //1 2 4
                    if (currentEntry.ActivityType == NextEntry.ActivityType)
                    {
                        // Only a following neighbour: merge with it when the activity matches,
                        // otherwise move its start to the edited end.
                        if (currentEntry.EndDateTime < NextEntry.EndDateTime)
                        {
                            // DELETE CURRENTENTRY
                            // UPDATE NEXTENTRY.STARTTIME = CURRENTENTRY.STARTTIME
                            currentEntry.EndDateTime = NextEntry.EndDateTime;
                        }
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        TimeSpan span = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(currentEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        }
                        // CURRENTENTRY.ENDTIME = NEXTENTRY.ENDTIME
                        ManualEntry adModel = await OfflineDatabase.ManualEntryDB.GetNthEntryFromCurrent(currentEntry.ID, 2);
                        if (adModel != null)
                        {
                            adModel.StartDateTime = currentEntry.EndDateTime;
                            span = Utility.GetTimeDifference(adModel.StartDateTime, adModel.EndDateTime);
                            if (span.TotalMinutes > 0)
                            {
                                UpdateDBRecord(adModel, span);
                            }
                            else
                            {
                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(adModel);
                            }
                        }
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                        return;
                    }
                    if (currentEntry.EndDateTime != NextEntry.StartDateTime)
                    {
                        NextEntry.StartDateTime = currentEntry.EndDateTime;
                        TimeSpan span = Utility.GetTimeDifference(NextEntry.StartDateTime, NextEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(NextEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(NextEntry);
                        }
                    }
                    TimeSpan span1 = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                    if (span1.TotalMinutes > 0)
                    {
                        UpdateDBRecord(currentEntry, span1);
                    }
                    else
                    {
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                    }
                    await Application.Current.MainPage.Navigation.PopAsync(true);
                    return;
                }
                // No neighbours: only the edited entry itself is written or deleted.
                TimeSpan spanOnly = Utility.GetTimeDifference(currentEntry.StartDateTime, currentEntry.EndDateTime);
                if (spanOnly.TotalMinutes > 0)
                {
                    UpdateDBRecord(currentEntry, spanOnly);
                }
                else
                {
                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(currentEntry);
                }
                await Application.Current.MainPage.Navigation.PopAsync(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restamps DateTimeUTC on the stored entries after a save in reply mode, without changing
        /// their times. The running clock starts at millisecs_begin and moves on by the first
        /// entry's length measured from MinBound, each middle entry's own length, and the last
        /// entry's length up to MaxBound. Example: a window of 08:00–12:00 with 08:30–09:00,
        /// 09:00–11:00 and 11:00–11:30 gets stamps at the start, start plus 60 and start plus 180
        /// minutes.
        /// </summary>
        private async void UpdateDateTimeUTCOnSave()
        {
            try
            {
                List<ManualEntry> DBRecordList = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();
                DBRecordList = DBRecordList.OrderBy(o => o.StartDateTime).ToList();
                ManualEntry firstEntry = DBRecordList.FirstOrDefault();
                ManualEntry lastEntry = DBRecordList.LastOrDefault();
                // A single entry gets the window start as its stamp and is kept while the window
                // has positive length.
                if (DBRecordList.Count == 1)
                {
                    firstEntry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs_begin).ToString(sdf1);
                    TimeSpan span = Utility.GetTimeDifference(MinBoundDateTime, MaxBoundDateTime);
                    if (span.TotalMinutes > 0)
                    {
                        UpdateDateTimeUTC(firstEntry);
                    }
                    else
                    {
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(firstEntry);
                    }
                }
                else
                {
                    // check for more than one entry, update first and last entry times
                    long millisecs = millisecs_begin;
                    foreach (ManualEntry entry in DBRecordList)
                    {
                        if (firstEntry == entry)
                        {
                            entry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs).ToString(sdf1);
                            // The first entry is measured from MinBound, not from its own start,
                            // so a gap before it still moves the clock on.
                            TimeSpan span = Utility.GetTimeDifference(MinBoundDateTime, entry.EndDateTime);
                            if (span.TotalMinutes > 0)
                            {
                                millisecs = millisecs + (long)span.TotalMilliseconds;
                                UpdateDateTimeUTC(entry);
                            }
                            else
                            {
                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                            }
                        }
                        else if (lastEntry == entry)
                        {
                            entry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs).ToString(sdf1);
                            // The last entry is measured up to MaxBound, so a gap after it counts
                            // as part of its length here.
                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, MaxBoundDateTime);
                            if (span.TotalMinutes > 0)
                            {
                                millisecs = millisecs + (long)span.TotalMilliseconds;
                                UpdateDateTimeUTC(entry);
                            }
                            else
                            {
                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                            }
                        }
                        else
                        {
                            entry.DateTimeUTC = DateTimeHelper.GetDateFromTicks(millisecs).ToString(sdf1);
                            TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                            if (span.TotalMinutes > 0)
                            {
                                millisecs = millisecs + (long)span.TotalMilliseconds;
                                UpdateDateTimeUTC(entry);
                            }
                            else
                            {
                                await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(entry);
                            }
                        }
                    }
                }
                // Refreshes the list once all rows have been restamped or deleted.
                await FillManualEntryList();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// async void, so callers cannot await it, and a read or page pop that follows may run
        /// before the row is written. It stores HasReplyData as IsDefaultSplitRecord and formats
        /// the span for display; failures are swallowed.
        /// </summary>
        private async void InsertRecordToDB(ManualEntry entry, TimeSpan span)
        {
            try
            {
                entry.IsDefaultSplitRecord = HasReplyData;
                entry.TimeDiffDisplay = DisplayTimeDiff(span);
                await OfflineDatabase.ManualEntryDB.InsertRecordAsync(entry);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like InsertRecordToDB but updates the existing row; the caller must already have
        /// set the new times on the entry.
        /// </summary>
        private async void UpdateDBRecord(ManualEntry entry, TimeSpan span)
        {
            try
            {
                entry.IsDefaultSplitRecord = HasReplyData;
                entry.TimeDiffDisplay = DisplayTimeDiff(span);
                await OfflineDatabase.ManualEntryDB.UpdateRecordAsync(entry);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the entry as it stands, without touching IsDefaultSplitRecord or the display
        /// text; it is used after only DateTimeUTC has changed.
        /// </summary>
        private async void UpdateDateTimeUTC(ManualEntry entry)
        {
            try
            {
                await OfflineDatabase.ManualEntryDB.UpdateRecordAsync(entry);
            }
            catch (Exception)
            {
            }
        }

        Command _changeCountryCommand;

        /// <summary>
        /// Created once and cached. It disables itself, and Save too through the shared flag,
        /// refuses to push a second SelectCountryPage when one is already on top, passes this view
        /// model as the page's ICountrySelectionPage, and enables the command again after two
        /// seconds.
        /// </summary>
        public ICommand ChangeCountryCommand => _changeCountryCommand ?? (_changeCountryCommand = new Command(async () =>
        {
            EnableChangeCountryCommand(ChangeCountryCommand as Command, false);

            CountryBeforeChange = BeginCountry;
            Page lastPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
            if (lastPage == null || lastPage.GetType() == typeof(SelectCountryPage))
            {
                return;
            }
            await Application.Current.MainPage.Navigation.PushAsync(new SelectCountryPage(this), true);

            await Task.Delay(TimeSpan.FromSeconds(2));
            EnableChangeCountryCommand(ChangeCountryCommand as Command, true);

        }, () =>
        {
            Task.Delay(TimeSpan.FromSeconds(2));
            return IsCommandEnabled;
        }));

        /// <summary>
        /// Shared by ChangeCountryCommand and SaveCommand, so disabling either one also disables
        /// the other until it is enabled again.
        /// </summary>
        bool IsCommandEnabled = true;
        /// <summary>
        /// ChangeCanExecute is raised on the main thread so that bound controls query CanExecute
        /// again.
        /// </summary>
        void EnableChangeCountryCommand(Command command, bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                command.ChangeCanExecute();
            });
        }

        /// <summary>
        /// Takes the country picked on SelectCountryPage. Besides the page fields, it overwrites
        /// the global country preferences that SaveToDB later uses. The region is first reset to
        /// DefaultRegion and set from CurrentRegion only when the hex matches CountrySpainHex,
        /// ignoring case, and a region is present. A null country changes nothing.
        /// </summary>
        public void GetSelectedCountry(CountriesListModel country)
        {
            try
            {
                if (country == null)
                {
                    return;
                }
                BeginCountry = country.CountryName;
                BeginCountryFlag = country.FlagSource;
                PreferencesUtil.CountryName = country.CountryName;
                PreferencesUtil.CountryCode = country.CountryCode;
                PreferencesUtil.CountryHex = country.CountryHex;
                PreferencesUtil.CountryFlag = country.FlagSource;

                // Save default to pref
                PreferencesUtil.CountryRegionHex = UIConstants.DefaultRegion;
                PreferencesUtil.CountryRegion = string.Empty;

                // Save selected region to pref
                if (StringHelper.EqualsIgnoreCase(PreferencesUtil.CountryHex, UIConstants.CountrySpainHex)
                    && country.CurrentRegion != null)
                {
                    PreferencesUtil.CountryRegionHex = country.CurrentRegion.RegionHex;
                    PreferencesUtil.CountryRegion = country.CurrentRegion.RegionName;
                }

            }
            catch (Exception)
            {
            }
        }

        Command _saveCommand;

        /// <summary>
        /// Created once and cached. The finally block waits two seconds and then enables the
        /// command again, so even the early returns leave both buttons off for that time.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () =>
        {
            try
            {
                EnableSaveCommand(SaveCommand as Command, false);
                // With no begin country nothing is validated or saved.
                if (string.IsNullOrEmpty(BeginCountry))
                {
                    Utility.ToastLong(TranslateExtension.ProvideValue("add_activity_begin_country_not_found"));
                    return;
                }


                // Preserved manual entry limit is maximum 50 entries
                List<ManualEntry> DBRecordList = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();

                // One record for each distinct StartCountryHex, so its count is the number of
                // countries already stored.
                List<ManualEntry> countryWise = DBRecordList.GroupBy(i => i.StartCountryHex)
                .Select(group => group.First()).ToList();


                if (DBRecordList.Count > 0)
                {
                    // Both limits apply to what is stored before this save: 51 or more records, or
                    // six or more countries, block it.
                    if (DBRecordList.Count > 50)
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("max_activities"));
                        return;
                    }
                    else if (countryWise.Count > 5)
                    {
                        Utility.ToastLong(TranslateExtension.ProvideValue("max_countries"));
                        return;
                    }
                    else
                    {
                        // ValidateAndSaveToDB starts SaveToDB without awaiting it, so the
                        // two-second delay below runs alongside the save.
                        ValidateAndSaveToDB();
                    }
                }
                else
                {
                    ValidateAndSaveToDB();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                EnableSaveCommand(SaveCommand as Command, true);
            }
        }, () =>
        {
            return IsCommandEnabled;
        }));

        void EnableSaveCommand(Command command, bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                command.ChangeCanExecute();
            });
        }

        /// <summary>
        /// Leaves the page without saving; the table is not changed.
        /// </summary>
        public ICommand CancelCommand => new Command(async () =>
        {
            try
            {
                await Application.Current.MainPage.Navigation.PopAsync(true);
            }
            catch (Exception)
            {
            }
        });

        /// <summary>
        /// Each selection command is created again on every read. It sets the activity byte, styles
        /// Save as enabled and moves the highlight to the matching tile.
        /// </summary>
        public ICommand RestActivitySelectionCommand => new Command(() =>
        {
            try
            {
                SelectedActivityType = (byte)ActivityType.Rest;
                SaveButtonEnableDisable = true;
                SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Rest);
            }
            catch (Exception)
            {
            }
        });

        public ICommand WorkingActivitySelectionCommand => new Command(() =>
        {
            try
            {
                SelectedActivityType = (byte)ActivityType.Working;
                SaveButtonEnableDisable = true;
                SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Working);
            }
            catch (Exception)
            {
            }
        });

        public ICommand AvailActivitySelectionCommand => new Command(() =>
        {
            try
            {
                SelectedActivityType = (byte)ActivityType.Available;
                SaveButtonEnableDisable = true;
                SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Available);
            }
            catch (Exception)
            {
            }
        });

        public ICommand UnknownActivitySelectionCommand => new Command(() =>
        {
            try
            {
                SelectedActivityType = (byte)ActivityType.Unknown;
                SaveButtonEnableDisable = true;
                SelectedActivity = ActivityCollectionList.FirstOrDefault(w => w.frameSelected == ActivityType.Unknown);
            }
            catch (Exception)
            {
            }
        });
        #endregion ActivityEntryPageBelow3

        #region ManualEntryListPage_For_DTCO_Below3

        ObservableCollection<ManualEntry> _manualEntriesList;
        /// <summary>
        /// Every assignment runs UpdateTitleTimelines before notifying, including the empty
        /// collection set at the start of FillManualEntryList.
        /// </summary>
        public ObservableCollection<ManualEntry> ManualEntriesList
        {
            get { return _manualEntriesList; }
            set
            {
                _manualEntriesList = value;
                UpdateTitleTimelines();
                OnPropertyChanged(nameof(ManualEntriesList));
            }
        }
        /// <summary>
        /// Setting it also switches AddButtonStyle between the enabled and disabled Save styles.
        /// </summary>
        bool _addButtonEnableDisable;
        public bool AddButtonEnableDisable
        {
            get { return _addButtonEnableDisable; }
            set
            {
                _addButtonEnableDisable = value;
                if (value)
                {
                    AddButtonStyle = (Style)Application.Current.Resources[Constants.AddActivitySaveEnableButton];
                }
                else
                {
                    AddButtonStyle = (Style)Application.Current.Resources[Constants.AddActivitySaveDisableButton];
                }
                OnPropertyChanged(nameof(AddButtonEnableDisable));
            }
        }
        bool _addButtonVisibility;
        public bool AddButtonVisibility
        {
            get { return _addButtonVisibility; }
            set
            {
                _addButtonVisibility = value;
                OnPropertyChanged(nameof(AddButtonVisibility));
            }
        }
        bool _confirmButtonVisibility;
        public bool ConfirmButtonVisibility
        {
            get { return _confirmButtonVisibility; }
            set
            {
                _confirmButtonVisibility = value;
                OnPropertyChanged(nameof(ConfirmButtonVisibility));
            }
        }

        bool _confirmButtonIsEnabled;
        /// <summary>
        /// Also switches ConfirmButtonStyle between the same two styles.
        /// </summary>
        public bool ConfirmButtonIsEnabled
        {
            get { return _confirmButtonIsEnabled; }
            set
            {
                _confirmButtonIsEnabled = value;
                if (value)
                {
                    ConfirmButtonStyle = (Style)Application.Current.Resources[Constants.AddActivitySaveEnableButton];
                }
                else
                {
                    ConfirmButtonStyle = (Style)Application.Current.Resources[Constants.AddActivitySaveDisableButton];
                }
                OnPropertyChanged(nameof(ConfirmButtonIsEnabled));
            }
        }
        bool _untrackedTitleTextVisibility;
        public bool UntrackedTitleTextVisibility
        {
            get { return _untrackedTitleTextVisibility; }
            set
            {
                _untrackedTitleTextVisibility = value;
                OnPropertyChanged(nameof(UntrackedTitleTextVisibility));
            }
        }
        Style _addButtonStyle;
        public Style AddButtonStyle
        {
            get { return _addButtonStyle; }
            set
            {
                if (value != _addButtonStyle)
                {
                    _addButtonStyle = value;
                    OnPropertyChanged(nameof(AddButtonStyle));
                }
            }
        }

        Style _confirmButtonStyle;
        public Style ConfirmButtonStyle
        {
            get { return _confirmButtonStyle; }
            set
            {
                if (value != _confirmButtonStyle)
                {
                    _confirmButtonStyle = value;
                    OnPropertyChanged(nameof(ConfirmButtonStyle));
                }
            }
        }

        ManualEntry _manualEntriesListSlecteItem;
        public ManualEntry ManualEntriesListSlecteItem
        {
            get { return _manualEntriesListSlecteItem; }
            set
            {
                if (value != _manualEntriesListSlecteItem)
                {
                    _manualEntriesListSlecteItem = value;
                    OnPropertyChanged(nameof(ManualEntriesListSlecteItem));
                }
            }
        }

        string _pageTitle;
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (value != _pageTitle)
                {
                    _pageTitle = value;
                    OnPropertyChanged(nameof(PageTitle));
                }
            }
        }

        string _fromDateTimeTitle;
        public string FromDateTimeTitle
        {
            get { return _fromDateTimeTitle; }
            set
            {
                if (value != _fromDateTimeTitle)
                {
                    _fromDateTimeTitle = value;
                    OnPropertyChanged(nameof(FromDateTimeTitle));
                }
            }
        }

        string _toDateTimeTitle;
        public string ToDateTimeTitle
        {
            get { return _toDateTimeTitle; }
            set
            {
                if (value != _toDateTimeTitle)
                {
                    _toDateTimeTitle = value;
                    OnPropertyChanged(nameof(ToDateTimeTitle));
                }
            }
        }

        /// <summary>
        /// Returns 0: followed by the date pattern, a dash and the time pattern; with dd.MM.yyyy
        /// and HH:mm that is 0:dd.MM.yyyy - HH:mm.
        /// </summary>
        public string ListDateTImeDisplayFormat
        {
            get
            {
                return "0:" + DisplayDeviceShortDateFromat + " - " + DisplayDeviceShortTimeFromatWithOutAMPM;
            }
        }
        bool _noManualEntriesVisibility;
        public bool NoManualEntriesVisibility
        {
            get
            {
                return _noManualEntriesVisibility;
            }
            set
            {
                if (value != _noManualEntriesVisibility)
                {
                    _noManualEntriesVisibility = value;
                    OnPropertyChanged(nameof(NoManualEntriesVisibility));
                }
            }
        }
        bool _manualEntriesVisibility;
        public bool ManualEntriesVisibility
        {
            get
            {
                return _manualEntriesVisibility;
            }
            set
            {
                if (value != _manualEntriesVisibility)
                {
                    _manualEntriesVisibility = value;
                    OnPropertyChanged(nameof(ManualEntriesVisibility));
                }
            }
        }

        bool _deleteAllVisibility;
        public bool DeleteAllVisibility
        {
            get { return _deleteAllVisibility; }
            set
            {
                if (value != _deleteAllVisibility)
                {
                    _deleteAllVisibility = value;
                    OnPropertyChanged(nameof(DeleteAllVisibility));
                }
            }
        }

        bool _deleteNavBarVisibility;
        public bool DeleteNavBarVisibility
        {
            get { return _deleteNavBarVisibility; }
            set
            {
                if (value != _deleteNavBarVisibility)
                {
                    _deleteNavBarVisibility = value;
                    OnPropertyChanged(nameof(DeleteNavBarVisibility));
                }
            }
        }

        bool _selectAllVisibility;
        public bool SelectAllVisibility
        {
            get { return _selectAllVisibility; }
            set
            {
                if (value != _selectAllVisibility)
                {
                    _selectAllVisibility = value;
                    OnPropertyChanged(nameof(SelectAllVisibility));
                }
            }
        }

        /// <summary>
        /// Reloads the list from the table in start order, sets visibility, titles and buttons for
        /// the current mode, then sends the graph segments. Many edit paths end here, so it handles
        /// an empty table as well as a null result.
        /// </summary>
        public async Task FillManualEntryList()
        {
            try
            {
                // Cleared first, so bindings get a fresh collection; this assignment already runs
                // UpdateTitleTimelines with no entries.
                ManualEntriesList = new ObservableCollection<ManualEntry>();
                AddButtonEnableDisable = true;
                List<ManualEntry> DBRecordList = await OfflineDatabase.ManualEntryDB.GetRecordListAsync();
                if (DBRecordList != null)
                {
                    if (DBRecordList.Count > 0)
                    {
                        DBRecordList = DBRecordList.OrderBy(o => o.StartDateTime).ToList();
                        // Records in preferences whether entries are stored; the empty branches
                        // clear it again.
                        PreferencesUtil.IsOfflineManualEntryData = true;
                        ManualEntriesList = new ObservableCollection<ManualEntry>(DBRecordList);
                        ManualEntriesVisibility = true;
                        NoManualEntriesVisibility = false;
                        DeleteAllVisibility = true;
                        UntrackedTitleTextVisibility = false;

                        ManualEntry firstEntry = DBRecordList.FirstOrDefault();
                        ManualEntry lastEntry = DBRecordList.LastOrDefault();
                        if (HasReplyData)
                        {
                            // In reply mode the titles show the window bounds, not the entries.
                            FromDateTimeTitle = MinBoundDateTime.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                            ToDateTimeTitle = MaxBoundDateTime.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);

                            if (null == firstEntry && null == lastEntry)
                            {
                                ConfirmButtonVisibility = false;
                                AddButtonVisibility = true;
                                return;
                            }
                            else
                            {
                                // Confirm replaces Add once the time from the first start to the
                                // last end matches the window length. Example: a 240-minute window
                                // whose entries run from its start to its end also gives 240, so
                                // Confirm shows and Add hides.
                                TimeSpan diff = Utility.GetTimeDifference(MinBoundDateTime, MaxBoundDateTime);
                                TimeSpan timeDev = Utility.GetTimeDifference(firstEntry.StartDateTime, lastEntry.EndDateTime);
                                if (diff == timeDev)
                                {
                                    // OfflineModeEntries occupies the entire maxbound so enable the confirm button
                                    ConfirmButtonVisibility = true;
                                    AddButtonVisibility = false;
                                }
                                else
                                {
                                    // OfflineModeEntries occupies a part the maxbound so enable the add button
                                    ConfirmButtonVisibility = false;
                                    AddButtonVisibility = true;
                                }
                            }
                        }
                        else
                        {
                            // Free mode: the titles show the first start and the last end, after
                            // UpdateTitleTimelines has updated MaxBound and the Add state.
                            UpdateTitleTimelines();
                            FromDateTimeTitle = firstEntry.StartDateTime.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                            ToDateTimeTitle = lastEntry.EndDateTime.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                        }

                    }
                    else
                    {
                        // Empty table: placeholder shown, Add enabled and visible, Confirm hidden.
                        DeleteAllVisibility = false;
                        ConfirmButtonVisibility = false;
                        UntrackedTitleTextVisibility = true;
                        PreferencesUtil.IsOfflineManualEntryData = false;
                        ManualEntriesVisibility = false;
                        NoManualEntriesVisibility = true;
                        AddButtonEnableDisable = AddButtonVisibility = true;
                        if (!HasReplyData)
                        {
                            // With nothing stored in free mode the titles show the last minute up
                            // to now.
                            FromDateTimeTitle = DateTime.Now.AddMinutes(-1).ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                            ToDateTimeTitle = DateTime.Now.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                        }
                    }
                }
                else
                {
                    DeleteAllVisibility = false;
                    ConfirmButtonVisibility = false;
                    UntrackedTitleTextVisibility = true;
                    PreferencesUtil.IsOfflineManualEntryData = false;
                    ManualEntriesVisibility = false;
                    NoManualEntriesVisibility = true;
                    AddButtonEnableDisable = AddButtonVisibility = true;
                    if (!HasReplyData)
                    {
                        FromDateTimeTitle = DateTime.Now.AddMinutes(-1).ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                        ToDateTimeTitle = DateTime.Now.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                    }
                }

                // Setting null first guarantees a change notification even when the title already
                // has this text.
                PageTitle = null;
                PageTitle = TranslateExtension.ProvideValue("manualentry");

                // Gets the sorted list, so its first and last items are the edge entries.
                InvokeUpdateProgress(DBRecordList);
            }
            catch (Exception)
            {
                AddButtonEnableDisable = true;
            }
        }

        /// <summary>
        /// Free mode only. It moves MaxBoundDateTime to seven days from now, cut to the minute, and
        /// sets the Add button and titles. Add is disabled only when the last entry ends exactly at
        /// that new MaxBound and the entries span at least LAST_MANUAL_ENTRY_AVAILABLE_UPTO_DAY
        /// days. Reply mode leaves everything unchanged.
        /// </summary>
        public void UpdateTitleTimelines()
        {
            try
            {
                if (!HasReplyData)
                {
                    DateTime tempDate = DateTime.Now.AddDays(7);
                    MaxBoundDateTime = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, tempDate.Hour, tempDate.Minute, 0);
                    // The list here is whatever was last assigned; the empty collection at the
                    // start of FillManualEntryList takes the else branch.
                    if (ManualEntriesList.Count > 0)
                    {
                        ManualEntry firstEntry = ManualEntriesList.FirstOrDefault();
                        ManualEntry lastEntry = ManualEntriesList.LastOrDefault();
                        if (null == firstEntry)
                        {
                            return;
                        }
                        if (null == lastEntry)
                        {
                            return;
                        }
                        TimeSpan tSpan = Utility.GetTimeDifference(firstEntry.StartDateTime, lastEntry.EndDateTime);
                        int entryDurationInMins = (int)tSpan.TotalMinutes;

                        // Converts days to minutes: a constant of 7 would give 7 × 24 × 60 =
                        // 10,080.
                        int maxMinutes = ((Constants.LAST_MANUAL_ENTRY_AVAILABLE_UPTO_DAY * 24) * 60);
                        // disable the + add button if the last entry reaches the max bound and the whole range is used
                        if (lastEntry.EndDateTime == MaxBoundDateTime && entryDurationInMins >= maxMinutes)
                        {
                            // Because MaxBound follows the clock, this equality holds only while
                            // the last entry ends in the very minute now plus seven days.
                            AddButtonEnableDisable = false;
                        }
                        else
                        {
                            AddButtonEnableDisable = true;
                        }
                        UntrackedTitleTextVisibility = false;
                    }
                    else
                    {
                        AddButtonVisibility = true;
                        AddButtonEnableDisable = true;
                        UntrackedTitleTextVisibility = true;
                        // Empty list: a one-minute title range from the last card withdrawal, else
                        // from the last connection, else from now.
                        if (PreferencesUtil.LastCardWithdrawalTime != DateTime.MinValue)
                        {
                            FromDateTimeTitle = PreferencesUtil.LastCardWithdrawalTime.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                            ToDateTimeTitle = PreferencesUtil.LastCardWithdrawalTime.AddMinutes(1).ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                        }
                        else if (PreferencesUtil.LastConnectionTime != DateTime.MinValue)
                        {
                            FromDateTimeTitle = PreferencesUtil.LastConnectionTime.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                            ToDateTimeTitle = PreferencesUtil.LastConnectionTime.AddMinutes(1).ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                        }
                        else
                        {
                            FromDateTimeTitle = DateTime.Now.ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                            ToDateTimeTitle = DateTime.Now.AddMinutes(1).ToString(DisplayDeviceShortDateFromat + " " + DisplayDeviceShortTimeFromatWithOutAMPM);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the delegate into a local first, so a subscriber removed between the null check
        /// and the call cannot lead to a call on null. Inside this method the local name hides the
        /// static handler field.
        /// </summary>
        protected virtual void OnUpdateProgressBarEvent(ManualEntryProgressEventArgs eventArgs)
        {
            try
            {
                EventHandler<ManualEntryProgressEventArgs> handler = UpdateProgressBarEvent;
                if (handler != null)
                {
                    handler(this, eventArgs);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns the entries into graph segments measured in minutes. Reply mode adds NA segments
        /// for the gap from MinBound to the first start and from the last end to MaxBound. Example:
        /// a window of 08:00–12:00 with Work 08:30–10:00 and Rest 10:00–11:00 gives NA 30, 90, 60
        /// and NA 60. An empty list raises the event with no segments.
        /// </summary>
        private void InvokeUpdateProgress(List<ManualEntry> manualEntries)
        {
            try
            {
                List<ManualEntryGraphDataSourceModel> modelList = new List<ManualEntryGraphDataSourceModel>();
                if (manualEntries.Count > 0)
                {
                    ManualEntry firstEntry = manualEntries.FirstOrDefault();
                    ManualEntry lastEntry = manualEntries.LastOrDefault();

                    if (HasReplyData)
                    {
                        if (null != firstEntry)
                        {
                            if (MinBoundDateTime != firstEntry.StartDateTime)
                            {
                                TimeSpan frist = firstEntry.StartDateTime - MinBoundDateTime;
                                if (frist.TotalMinutes > 0)
                                {
                                    modelList.Add(new ManualEntryGraphDataSourceModel(frist.TotalMinutes, ActivityType.NA, null));
                                }
                            }
                        }
                    }

                    // One segment per entry in list order, so the list must already be sorted by
                    // start.
                    foreach (ManualEntry entry in manualEntries)
                    {
                        TimeSpan span = Utility.GetTimeDifference(entry.StartDateTime, entry.EndDateTime);
                        modelList.Add(new ManualEntryGraphDataSourceModel(span.TotalMinutes, Utility.GetActivityTypeByActivity(entry.ActivityType), null));
                    }

                    if (HasReplyData)
                    {
                        if (null != lastEntry)
                        {
                            if (MaxBoundDateTime != lastEntry.EndDateTime)
                            {
                                TimeSpan last = MaxBoundDateTime - lastEntry.EndDateTime;
                                if (last.TotalMinutes > 0)
                                {
                                    modelList.Add(new ManualEntryGraphDataSourceModel(last.TotalMinutes, ActivityType.NA, null));
                                }
                            }
                        }
                    }
                }
                OnUpdateProgressBarEvent(new ManualEntryProgressEventArgs(modelList));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UpdateTitleTimelines runs again after the refresh, so in free mode its empty-list titles
        /// replace the last-minute titles FillManualEntryList has just set.
        /// </summary>
        private async Task DeleteAllListRecord()
        {
            await OfflineDatabase.ManualEntryDB.DeleteRecordListAsync();
            await FillManualEntryList();
            UpdateTitleTimelines();
            DeleteNavBarVisibility = false;
            SelectAllVisibility = false;
        }



        /// <summary>
        /// Also resets the Add and Delete-all buttons when this was the only entry.
        /// MergeRecordsOnDelete is not awaited here, so these flags are set before the delete has
        /// finished.
        /// </summary>
        public ICommand DeleteManualEntryCommand => new Command<MergeOnDeleteModel>((MergeOnDeleteModel deleteModel) =>
        {
            try
            {
                if (null == deleteModel)
                {
                    return;
                }
                if (ManualEntriesList != null && ManualEntriesList.Count > 0)
                {
                    if (ManualEntriesList.Count == 1)
                    {
                        MergeRecordsOnDelete(deleteModel);
                        DeleteAllVisibility = false;
                        AddButtonEnableDisable = true;
                        AddButtonVisibility = true;
                    }
                    else
                    {
                        MergeRecordsOnDelete(deleteModel);
                    }
                }

            }
            catch (Exception)
            {

            }
        });

        /// <summary>
        /// A single entry is deleted at once; several need confirmation, and cancelling keeps
        /// Delete-all visible.
        /// </summary>
        public ICommand DeleteAllManualEntryCommand => new Command(async () =>
        {
            try
            {
                if (ManualEntriesList != null && ManualEntriesList.Count > 0)
                {
                    if (ManualEntriesList.Count == 1)
                    {
                        await DeleteAllListRecord();
                        DeleteAllVisibility = false;
                        AddButtonEnableDisable = true;
                        AddButtonVisibility = true;
                    }
                    else
                    {
                        if (await Utility.UserAction(
                        TranslateExtension.ProvideValue("delete_all"),
                        TranslateExtension.ProvideValue("ack_delete"),
                        TranslateExtension.ProvideValue("del"),
                        TranslateExtension.ProvideValue("cancel")))
                        {
                            await DeleteAllListRecord();
                            DeleteAllVisibility = false;
                            AddButtonEnableDisable = true;
                            AddButtonVisibility = true;
                        }
                        else
                        {
                            DeleteAllVisibility = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        });

        public ICommand DeleteSelectedManualEntryCommand => new Command(async () =>
        {
            try
            {
                IsLongPressedSelected = false;
                // Selected rows are those whose ActivityImage was replaced by SelectedIconSource.
                List<ManualEntry> DeleteListItem = ManualEntriesList.Where(w => w.ActivityImage == SelectedIconSource).ToList();
                if (DeleteListItem.Count == 1)
                {
                    ManualEntry entry = DeleteListItem.FirstOrDefault();
                    // Neighbours are taken from list positions, which follow start order because
                    // FillManualEntryList sorts the list.
                    int index = ManualEntriesList.ToList().FindIndex(m => m.ID == entry.ID);
                    int prevIndex = index - 1;
                    ManualEntry prevEntry = null;
                    if (prevIndex > -1)
                    {
                        prevEntry = ManualEntriesList[prevIndex];
                    }
                    int nextIndex = index + 1;
                    ManualEntry nextEntry = null;
                    if (nextIndex < ManualEntriesList.Count)
                    {
                        nextEntry = ManualEntriesList[nextIndex];
                    }
                    MergeOnDeleteModel model = new MergeOnDeleteModel
                    {
                        CurrentEntry = entry,
                        NextEntry = nextEntry,
                        PrevEntry = prevEntry
                    };
                    // Not awaited. The merge refreshes the list itself when it is done, and the
                    // refresh below may run first.
                    MergeRecordsOnDelete(model);

                    await FillManualEntryList();

                    DeleteNavBarVisibility = false;
                    SelectAllVisibility = false;
                }
                else if (DeleteListItem.Count > 1)
                {
                    // Each merge is awaited and reloads ManualEntriesList, so the next item's
                    // neighbours are looked up in the list as the earlier merges left it.
                    foreach (ManualEntry entry in DeleteListItem)
                    {
                        int index = ManualEntriesList.ToList().FindIndex(m => m.ID == entry.ID);
                        int prevIndex = index - 1;
                        ManualEntry prevEntry = null;
                        if (prevIndex > -1)
                        {
                            prevEntry = ManualEntriesList[prevIndex];
                        }
                        int nextIndex = index + 1;
                        ManualEntry nextEntry = null;
                        if (nextIndex < ManualEntriesList.Count)
                        {
                            nextEntry = ManualEntriesList[nextIndex];
                        }
                        MergeOnDeleteModel model = new MergeOnDeleteModel
                        {
                            CurrentEntry = entry,
                            NextEntry = nextEntry,
                            PrevEntry = prevEntry
                        };
                        await MergeRecordsOnDelete(model);
                    }
                    await FillManualEntryList();

                    DeleteNavBarVisibility = false;
                    SelectAllVisibility = false;
                }
            }
            catch (Exception)
            {
            }
        });

        /// <summary>
        /// Toggles the selection. When every row is selected it restores each activity image and
        /// shows the per-row delete buttons; otherwise it marks every row. ToList copies the list,
        /// but the items are the same objects, so DeleteButtonVisibility reaches the displayed
        /// rows.
        /// </summary>
        public ICommand SelectedAllManualEntryCommand => new Command(() =>
        {
            try
            {
                IsLongPressedSelected = false;
                if (ManualEntriesList != null && ManualEntriesList.Where(w => w.ActivityImage == SelectedIconSource).ToList().Count == ManualEntriesList.Count)
                {
                    foreach (ManualEntry item in ManualEntriesList)
                    {
                        item.ActivityImage = Utility.GetManualEntryImageByActivity(item.ActivityType);
                    }
                    ManualEntriesList.ToList().ForEach(w => w.DeleteButtonVisibility = true);
                    DeleteAllVisibility = true;
                    SelectAllVisibility = false;
                }
                else
                {
                    foreach (ManualEntry item in ManualEntriesList)
                    {
                        item.ActivityImage = SelectedIconSource;
                    }
                }
                UpdateSelectedCount();
            }
            catch (Exception)
            {
            }
        });

        /// <summary>
        /// Restores every row's activity image, which ends any selection.
        /// </summary>
        public ICommand DeSelectedAllManualEntryCommand => new Command(() =>
        {
            try
            {
                IsLongPressedSelected = false;
                foreach (ManualEntry item in ManualEntriesList)
                {
                    item.ActivityImage = Utility.GetManualEntryImageByActivity(item.ActivityType);
                }
                DeleteAllVisibility = true;
                SelectAllVisibility = false;
            }
            catch (Exception)
            {
            }
        });

        /// <summary>
        /// Sets the page title from the selection count and swaps the delete bar and select-all
        /// against Delete-all. The title goes through null and empty first to force a change
        /// notification. The count text adds a fixed English word, e.g. 3 Selected.
        /// </summary>
        public void UpdateSelectedCount()
        {
            if (ManualEntriesList == null)
            {
                PageTitle = null;
                PageTitle = string.Empty;
                PageTitle = TranslateExtension.ProvideValue("manualentry");
            }
            else if (ManualEntriesList.Count <= 0)
            {
                PageTitle = null;
                PageTitle = string.Empty;
                PageTitle = TranslateExtension.ProvideValue("manualentry");
            }
            else
            {
                int selectAllCountString = ManualEntriesList.Where(w => w.ActivityImage == SelectedIconSource).ToList().Count;
                PageTitle = null;
                PageTitle = string.Empty;
                if (selectAllCountString > 0)
                {
                    DeleteNavBarVisibility = true;
                    PageTitle = selectAllCountString.ToString() + " Selected";
                    SelectAllVisibility = true;
                    DeleteAllVisibility = false;
                }
                else
                {
                    DeleteNavBarVisibility = false;
                    PageTitle = TranslateExtension.ProvideValue("manualentry");
                    SelectAllVisibility = false;
                    DeleteAllVisibility = true;
                }
            }
        }

        /// <summary>
        /// Deletes one entry and closes the gap it leaves when it has neighbours on both sides.
        /// With different neighbours, the next one moves its start back to the previous end. With
        /// the same activity, the previous one extends to the next one's end and the next one is
        /// deleted. Example: Rest 08–09, Work 09–10 removed, Rest 10–12 gives Rest 08–12; with
        /// Available 10–12 instead, Available becomes 09–12. At either edge only the entry itself
        /// is deleted.
        /// </summary>
        private async Task MergeRecordsOnDelete(MergeOnDeleteModel deleteModel)
        {
            try
            {
                if (deleteModel.PrevEntry != null && deleteModel.NextEntry != null)
                {
                    if (deleteModel.PrevEntry.ActivityType != deleteModel.NextEntry.ActivityType)
                    {
                        deleteModel.NextEntry.StartDateTime = deleteModel.PrevEntry.EndDateTime;
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(deleteModel.CurrentEntry);

                        TimeSpan span = Utility.GetTimeDifference(deleteModel.NextEntry.StartDateTime, deleteModel.NextEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(deleteModel.NextEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(deleteModel.NextEntry);
                        }

                        await FillManualEntryList();
                    }
                    else
                    {
                        deleteModel.PrevEntry.EndDateTime = deleteModel.NextEntry.EndDateTime;
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(deleteModel.CurrentEntry);
                        await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(deleteModel.NextEntry);

                        TimeSpan span = Utility.GetTimeDifference(deleteModel.PrevEntry.StartDateTime, deleteModel.PrevEntry.EndDateTime);
                        if (span.TotalMinutes > 0)
                        {
                            UpdateDBRecord(deleteModel.PrevEntry, span);
                        }
                        else
                        {
                            await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(deleteModel.PrevEntry);
                        }

                        await FillManualEntryList();
                    }

                }
                else
                {
                    // An edge entry has no neighbour on one side, so the gap it leaves stays open.
                    await OfflineDatabase.ManualEntryDB.DeleteRecordAsync(deleteModel.CurrentEntry);
                }
                await FillManualEntryList();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Formats a span as hours and minutes. The cast binds before the division and drops
        /// fractions of a minute, so 125.7 minutes gives 02:05. D2 is only a minimum width, so 130
        /// hours prints as 130:00.
        /// </summary>
        public string DisplayTimeDiff(TimeSpan span)
        {
            string displayTimeDifferenceString = string.Empty;
            double diffMinutes = span.TotalMinutes;
            try
            {
                int diffHour = (int)diffMinutes / 60;
                int diffMin = (int)diffMinutes % 60;
                if (diffHour > 99)
                {
                    displayTimeDifferenceString = string.Format("{0:D3}:{1:D2}", diffHour, diffMin);
                }
                displayTimeDifferenceString = string.Format("{0:D2}:{1:D2}", diffHour, diffMin);
            }
            catch (Exception)
            {
            }
            return displayTimeDifferenceString;
        }
        #endregion ManualEntryListPage_For_DTCO_Below3
    }
}
