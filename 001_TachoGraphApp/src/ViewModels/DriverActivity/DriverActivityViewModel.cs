/*
 * Shows a calendar of driver-card activity. It talks to a tachograph through a ZensaVio client,
 * reads the driver card details, downloads a card data dump and turns it into one calendar button
 * per day. Listener callbacks move the flow forward through App.RMode, the firstCommandReceived
 * handshake flag and the iface field. User confirmation in DownloadCalendarData starts the bulk
 * transfer. Received chunks are joined, cached in PreferencesUtil and passed to
 * ProcessCalendarData, which parses places, vehicles and daily activity records into
 * CalendarButtonList, and CalendarDateChosen opens a tabbed page for the chosen day.
 */
namespace TachoGraphApp.ViewModels.DriverActivity
{
    using Rg.Plugins.Popup.Extensions;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using TachoGraphApp.Calendar;
    using TachoGraphApp.DTCOZensaVioLib.Kwp;
    using TachoGraphApp.DTCOZensaVioLib.Listener;
    using TachoGraphApp.DTCOZensaVioLib.SLException;
    using TachoGraphApp.DTCOZensaVioLib.SLUtil;
    using TachoGraphApp.Enum;
    using TachoGraphApp.Localisation;
    using TachoGraphApp.Models;
    using TachoGraphApp.Utilities;
    using TachoGraphApp.Utilities.DriverActivity;
    using TachoGraphApp.Utilities.DTCOUtilities;
    using TachoGraphApp.Utilities.ZensavioUtilities;
    using TachoGraphApp.Views.DriverCardDownload;
    using TachoGraphApp.Views.DriverActivity;

    using Xamarin.Forms;

    /// <summary>
    /// The ZensaVio client calls the connection, session, Receive, Busy and Error members below;
    /// several of them post UI work through Device.BeginInvokeOnMainThread.
    /// </summary>
    public class DriverActivityViewModel : BaseViewModel, ZensaVioListener
    {
        #region fields

        /// <summary>
        /// Filled from the places block by ProcessVehiclePlaceData and read day by day in
        /// ProcessCalendarDataBinding; when a later parse has no places block it keeps its earlier
        /// value.
        /// </summary>
        private PlaceRecords place_records;

        /// <summary>
        /// Filled from the vehicles-used block; ProcessCalendarDataBinding replaces its list with a
        /// copy sorted by starting odometer.
        /// </summary>
        private VehiclesUsedRecords vehiclesUsedRecords;

        /// <summary>
        /// Raw hex replies collected during a download. StartDownloading creates a fresh list and
        /// Receive appends each chunk to it.
        /// </summary>
        private List<string> dataList;

        /// <summary>
        /// Day records cut from the daily activity block, in unrolled order; each starts with its
        /// own length field at hex 4 to 8 and its date at hex 8 to 16.
        /// </summary>
        private List<string> mDays;

        private bool IsTimeStarted, IsConnectionFailed;

        /// <summary>
        /// Set once the initial request has been sent, in SessionOpened or in the resend from
        /// Receive. Session close, connection loss or failure, Error and a missing card clear it.
        /// </summary>
        public bool IsInitCompleted;

        private bool isDownloading;

        /// <summary>
        /// Static, so constructing another instance replaces the handler that every instance
        /// notifies from ProcessCalendarData.
        /// </summary>
        private static ICalenderDownload handler;

        public ICommand CalendarDateChosen;

        /// <summary>
        /// Read by the command's CanExecute. It starts true so the first tap is accepted.
        /// </summary>
        private bool IsDateSelected = true;

        #endregion

        #region properties

        /// <summary>
        /// Raises a change notification only when the value really changes. SessionOpened also
        /// reads it to decide whether to resume a download after the session reopens.
        /// </summary>
        public bool IsDownloading
        {
            get => isDownloading;
            set
            {
                if (value != isDownloading)
                {
                    isDownloading = value;
                    OnPropertyChanged("IsDownloading");
                }
            }
        }

        /// <summary>
        /// Created on the first CALMODE reply, then filled field by field as the K-line reply chain
        /// runs in Receive. Values from an earlier card stay until overwritten.
        /// </summary>
        public CalendarDataDetails DriverCardDetails { get; set; }

        /// <summary>
        /// Set by CalendarDateChosen just before the tabbed page is pushed; the pushed page
        /// receives this view model, which holds the chosen day here.
        /// </summary>
        public CalendarButtonModel SelectedCalendarButtonModel { get; set; }

        /// <summary>
        /// Replaced by a new collection each time ProcessCalendarDataBinding runs with at least one
        /// day record.
        /// </summary>
        public ObservableCollection<CalendarButtonModel> CalendarButtonList { get; set; }

        #endregion properties

        public DriverActivityViewModel(ICalenderDownload _handler)
        {
            handler = _handler;
            IsDownloading = IsTimeStarted = IsConnectionFailed = IsInitCompleted = false;

            // The command takes the tapped DateTime, finds the button with the same year, month
            // and day, and pushes the tabbed activity page for it. Its CanExecute returns
            // IsDateSelected, which is cleared for the whole lookup and navigation, so the command
            // reports itself unavailable while a push is in progress.
            CalendarDateChosen = new Command(async (selected_date) =>
            {
                if (CalendarButtonList == null)
                {
                    return;
                }

                DisableEnableSelection(false);

                // The command parameter must be a boxed DateTime; any other type throws an
                // InvalidCastException here.
                var selected_dt = (DateTime)selected_date;
                if (CalendarButtonList.Count > 0)
                {
                    // Only the date part is compared, so a tapped value with any time of day
                    // matches the button for that day. If no button matches, nothing is pushed.
                    SelectedCalendarButtonModel = CalendarButtonList.Where(cb =>
                    {
                        if (cb.BM_Date.Year == selected_dt.Year)
                        {
                            if (cb.BM_Date.Month == selected_dt.Month)
                            {
                                return cb.BM_Date.Day == selected_dt.Day;
                            }
                        }

                        return false;

                    }).FirstOrDefault();

                    if (SelectedCalendarButtonModel != null)
                    {
                        DriverActivityTabbedView nextPage = new DriverActivityTabbedView(this);

                        await Application.Current.MainPage.Navigation.PushAsync(nextPage, true);
                    }
                }

                // Re-enabled after the push completes, or at once when no button matched.
                DisableEnableSelection(true);
            }, (selected_dt) => { return IsDateSelected; });
        }

        /// <summary>
        /// The flag changes at once; only the re-query of CanExecute is posted to the main thread,
        /// where the bound control updates.
        /// </summary>
        private void DisableEnableSelection(bool _IsDateSelected)
        {
            IsDateSelected = _IsDateSelected;

            //Since "CanExecute" method returns the IsDateSelected value, we need to call
            // ChangeCanExecute for changes get reflected
            Device.BeginInvokeOnMainThread(() =>
            {
                (CalendarDateChosen as Command).ChangeCanExecute();
            });
        }

        /// <summary>
        /// Sends the sample calendar string from GlobalResource through the same parsing path as a
        /// real download.
        /// </summary>
        public void ProcessTestData()
        {
            ProcessCalendarData(GlobalResource.Current.GetCalendarDataString());
        }

        /// <summary>
        /// Asks the user to confirm a download. Cancelling shows the cached data, if there is any.
        /// Confirming marks the listener busy. If the background listener is not active, it sends
        /// the request at once. If it is active, it only records CALMODE in App.LastMode and shows
        /// the loading overlay, with no request sent.
        /// </summary>
        public async void DownloadCalendarData()
        {
            // RMode is cleared while the dialog is open, so replies that arrive meanwhile match no
            // case of the mode switch in Receive.
            App.RMode = ReplyMode.NULL;
            bool action_res = await Utility.UserAction(
                TranslateExtension.ProvideValue("calendar_data_download_title"),
                TranslateExtension.ProvideValue("calendar_data_download_message"),
                TranslateExtension.ProvideValue("ok"),
                TranslateExtension.ProvideValue("cancel")
                ).ConfigureAwait(true);

            // IsDownloading mirrors the user's answer before any request is sent.
            IsDownloading = action_res;
            if (!action_res)
            {
                //show previous data if present
                ShowOldDownloadedCalendarData();
            }
            else
            {
                App.IsSLListnerBusy = true;
                //start fetching data
                if (App.IsBglistner)
                {
                    App.LastMode = ReplyMode.CALMODE;
                    ShowLoading();
                }
                else
                {
                    App.RMode = ReplyMode.CALMODE;
                    StartDownloading();
                }
            }
        }

        /// <summary>
        /// Cached data is reused only when it was saved for the card number now in preferences
        /// (case-insensitive match) and is not blank. Otherwise the listener flag is just released.
        /// </summary>
        public void ShowOldDownloadedCalendarData()
        {
            try
            {
                if (StringHelper.EqualsIgnoreCase(PreferencesUtil.CalendarLastDriverCardNumber, PreferencesUtil.DriverCardNumber)
                    && !string.IsNullOrWhiteSpace(PreferencesUtil.CalendarData))
                {
                    ProcessCalendarData(PreferencesUtil.CalendarData);
                }
                else
                {
                    App.IsSLListnerBusy = false;
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
            }
        }

        /// <summary>
        /// Does nothing without a client. After a 500 ms pause it shows progress and clears the
        /// chunk list that Receive appends to. It sets iface to DOWNLOAD so an Error before the
        /// next reply is reported as a download failure, then sends the card download request.
        /// </summary>
        private async void StartDownloading()
        {
            if (App.SlClient != null)
            {
                await Task.Delay(500);
                ShowLoading(TranslateExtension.ProvideValue("calendar_data_progress_message"));
                dataList = new List<string>();
                iface = ZensaVioConstatnts.DOWNLOAD;
                App.SlClient.Send(Download.RequestCard(App.SlClient));
            }
        }

        /// <summary>
        /// Starts as KLINE. StartDownloading and every Receive update it, and Error uses it to
        /// choose between the base handler and the download failure path.
        /// </summary>
        int iface = ZensaVioConstatnts.KLINE;

        /// <summary>
        /// Parses a complete calendar hex string, then notifies the handler and frees the listener.
        /// ListProcess catches its own exceptions, so the handler is still notified when parsing
        /// stops part way.
        /// </summary>
        public void ProcessCalendarData(string cal_data_str, bool is_live = false)
        {
            try
            {
                IsDownloading = false;
                ListProcess(cal_data_str);
                HideLoading();

                if (handler != null)
                {
                    handler.CalenderDownloadCompleted(this);
                }

                App.IsSLListnerBusy = false;
            }
            catch (Exception e)
            {
                HideLoading();
                App.IsSLListnerBusy = false;
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
            }
        }

        /// <summary>
        /// Process calendar actual string data
        /// </summary>
        /// <param name="cal_data_str"></param>
        private void ListProcess(string cal_data_str)
        {
            // Blank input leaves mDays and CalendarButtonList as they were.
            if (string.IsNullOrWhiteSpace(cal_data_str))
            {
                return;
            }

            // Each block is 6 hex characters of id, 4 hex characters giving the data length in
            // bytes, then twice that many hex characters of data. For "0A0B0C00021122…" the entry
            // stored is map["0A0B0C"] = "1122", and 10 + 4 = 14 characters are consumed. A
            // repeated id keeps the last block.
            Dictionary<string, string> map = new Dictionary<string, string>();
            try
            {
                while (!string.IsNullOrWhiteSpace(cal_data_str))
                {
                    // Stops when a record's declared end passes the end of the remaining
                    // string. This ends the loop on a truncated tail instead of throwing from
                    // Substring; a record ending exactly at the end is still stored.
                    if (10 + Convert.ToInt32(cal_data_str.Substring(6, 4), 16) * 2 > cal_data_str.Length)
                    {
                        cal_data_str = "";
                        break;
                    }

                    map[cal_data_str.Substring(0, 6)] = cal_data_str.Substring(10, (Convert.ToInt32(cal_data_str.Substring(6, 4), 16) * 2));

                    cal_data_str = cal_data_str.Substring(10 + (Convert.ToInt32(cal_data_str.Substring(6, 4), 16) * 2));
                }

                // Places and vehicles are parsed first because ProcessCalendarDataBinding, reached
                // below, reads the fields they fill.
                ProcessVehiclePlaceData(map);

                // The daily block starts with two 4-hex byte offsets: where reading begins and
                // where the last record sits. Both count from the data after those 8 characters,
                // and they are doubled to get hex positions.
                if (map.ContainsKey("050400"))
                {
                    var dailyString = map["050400"];

                    var hexDataPointer = dailyString.Substring(0, 4);
                    int actividadBegining = Convert.ToInt32(hexDataPointer, 16) * 2;
                    hexDataPointer = dailyString.Substring(4, 4);
                    int actividadLast = Convert.ToInt32(hexDataPointer, 16) * 2;

                    dailyString = dailyString.Substring(8);
                    string initial = dailyString.Substring(actividadBegining);

                    // Unrolls the buffer: everything from the start offset to the end, then the
                    // head of the buffer up to the end of the record at the last offset. With
                    // offsets 0x0010 and 0x0004, reading starts at hex 32, and the head is cut at
                    // hex 8 plus twice the length found at hex 12 to 16.
                    int remainingLists_num = (Convert.ToInt32(dailyString.Substring((actividadLast + 4), (actividadLast + 8) - (actividadLast + 4)), 16)) * 2;
                    initial = initial + dailyString.Substring(0, actividadLast + remainingLists_num);
                    List<string> list = new List<string>();
                    int iterIndex = 0;
                    // Splits the unrolled buffer into day records using each record's length at
                    // hex 4..8. A zero length ends the split, as does a length that does not fit
                    // in what remains.
                    while (!string.IsNullOrWhiteSpace(initial))
                    {
                        ++iterIndex;
                        int i = Convert.ToInt32(initial.Substring(4, 4), 16) * 2;
                        if (i == 0)
                        {
                            i = i + 12;
                            initial = initial.Substring(i);
                            break;
                        }

                        if (i > initial.Length)
                        {
                            break;
                        }

                        list.Add(initial.Substring(0, i));
                        initial = initial.Substring(i);
                    }

                    // Replaces the previous day list even when the split produced no records.
                    mDays = list;

                    ProcessCalendarDataBinding();
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine("Exception: " + ex);
                HideLoading();
            }
        }

        /// <summary>
        /// Fills place_records and vehiclesUsedRecords from their blocks. Each part has its own try
        /// block, so a malformed places block does not stop vehicles from being parsed, and a
        /// failure keeps the records added before it.
        /// </summary>
        private void ProcessVehiclePlaceData(Dictionary<string, string> map)
        {
            try
            {
                if (map.ContainsKey(Constants.PLACES_BLOCK_ID))
                {
                    string str = map[Constants.PLACES_BLOCK_ID];
                    if (str != null)
                    {
                        string strData = "Places Data: " + str;
                        ConsoleManager.WriteLine(strData);

                        // The first byte is the record count, followed by 10-byte (20 hex) records
                        // from hex 2. With num = 2 the loop visits offsets 2 and 22.
                        int num = Convert.ToInt32(str.Substring(0, 2), 16);
                        place_records = new PlaceRecords(num);

                        for (int i = 2; i < 20 * num; i += 20)
                        {
                            PlaceRecord placeRecord = new PlaceRecord();
                            // Within a record, hex 0 to 8 is the entry time in seconds, 8 to 10
                            // the begin/end flag (parsed as decimal digits), 10 to 12 the country
                            // and 12 to 14 the region. The region is only looked up when the
                            // country name equals the localised "spain" text.
                            placeRecord.isBegin = Utility.ReturnBeginOrEnd(int.Parse(str.Substring(i + 8, (i + 10) - (i + 8))));
                            placeRecord.countryName = Utility.ReturnCountryName((str.Substring(i + 10, (i + 12) - (i + 10))));

                            if (placeRecord.countryName.Equals(TranslateExtension.ProvideValue("spain")))
                            {
                                placeRecord.regionName = Utility.ReturnRegionName((str.Substring(i + 12, (i + 14) - (i + 12))));
                                placeRecord.countryName = placeRecord.countryName + "(" + placeRecord.regionName + ")";
                            }
                            else
                            {
                                placeRecord.regionName = null;
                            }

                            // Seconds are scaled to milliseconds so they compare with the vehicle
                            // first-used and last-used values.
                            placeRecord.entryTime = (Convert.ToInt64(str.Substring(i, 8), 16)) * 1000;
                            place_records.placeRecordContainer.Add(placeRecord);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
                HideLoading();
            }

            try
            {
                if (map.ContainsKey(Constants.VEHICLES_USED))
                {
                    string str1 = map[Constants.VEHICLES_USED];
                    if (str1 != null)
                    {
                        string strData = "Vehicle Data: " + str1;
                        ConsoleManager.WriteLine(strData);

                        // Vehicles use a 2-byte count, followed by 31-byte (62 hex) records from
                        // hex 4; with num1 = 1 only offset 4 is visited.
                        int num1 = Convert.ToInt32(str1.Substring(0, 4), 16);
                        vehiclesUsedRecords = new VehiclesUsedRecords(num1);

                        for (int i = 4; i < 62 * num1; i += 62)
                        {
                            VehicleDetail vehicleDetail = new VehicleDetail();

                            // Field offsets for i = 4: 4 start odometer (6 hex), 10 end odometer
                            // (6 hex), 16 first used (8 hex), 24 last used (8 hex), then num6 = 32
                            // and num7 = 64.
                            int num2 = i;
                            int num3 = num2 + 6;
                            int num4 = num3 + 6;
                            int num5 = num4 + 8;
                            int num6 = num5 + 8;
                            int num7 = num6 + 32;

                            vehicleDetail.Odo_Meter_Reading_Start = Convert.ToInt32(str1.Substring(num2, num3 - num2), 16);
                            vehicleDetail.Odo_Meter_Reading_End = Convert.ToInt32(str1.Substring(num3, num4 - num3), 16);
                            vehicleDetail.Vehicle_First_Used = (Convert.ToInt64(str1.Substring(num4, num5 - num4), 16)) * 1000;
                            vehicleDetail.Vehicle_Last_Used = (Convert.ToInt64(str1.Substring(num5, num6 - num5), 16)) * 1000;
                            // Distance is the odometer difference within this one record.
                            vehicleDetail.Distance = vehicleDetail.Odo_Meter_Reading_End - vehicleDetail.Odo_Meter_Reading_Start;

                            // The VRN text is the 36 hex characters ending at num7, which is hex
                            // 28 to 64 when i = 4, decoded by Utility.ReturnVRNWithEncoding.
                            vehicleDetail.VRN_Number = Utility.ReturnVRNWithEncoding(str1.Substring((num6 - 4), (num7 - (num6 - 4))));
                            vehiclesUsedRecords.vehiclesUsedRecordsList.Add(vehicleDetail);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
                HideLoading();
            }
        }

        /// <summary>
        /// Builds CalendarButtonList from mDays. For each day it collects that day's places,
        /// attaches vehicles whose use ends that day, parses activities and drops buttons that end
        /// up with neither activities nor vehicles. An exception ends the build and keeps the
        /// buttons added so far.
        /// </summary>
        private void ProcessCalendarDataBinding()
        {
            // A null or empty mDays leaves the previous CalendarButtonList untouched.
            if (mDays != null && mDays.Count > 0)
            {
                CalendarButtonModel calendarButtonModel = null;
                CalendarButtonList = new ObservableCollection<CalendarButtonModel>();
                try
                {
                    foreach (string o in mDays)
                    {
                        // The date is read from hex 8 to 16 of the record in seconds and scaled to
                        // milliseconds for DateTimeHelper.GetDateFromTicks.
                        DateTime dt = DateTimeHelper.GetDateFromTicks(Convert.ToInt64(o.Substring(8, 8), 16) * 1000);
                        // A new button starts only when the date differs from the previous
                        // record's. Only adjacent records are merged, so a date that reappears
                        // later gets a second button; Data ends up holding the last record of each
                        // run.
                        if (calendarButtonModel == null)
                        {
                            calendarButtonModel = new CalendarButtonModel(dt);
                            calendarButtonModel.Summary = new CalendarSummary();
                            calendarButtonModel.VehicleList = new ObservableCollection<VehicleDetail>();
                            CalendarButtonList.Add(calendarButtonModel);
                        }
                        else if (calendarButtonModel.BM_Date != dt)
                        {
                            calendarButtonModel = new CalendarButtonModel(dt);
                            calendarButtonModel.Summary = new CalendarSummary();
                            calendarButtonModel.VehicleList = new ObservableCollection<VehicleDetail>();
                            CalendarButtonList.Add(calendarButtonModel);
                        }

                        calendarButtonModel.BM_Type = ButtonType.BORDERED;
                        calendarButtonModel.BM_Style = CalendarButtonModel.GetButtonStyle(ButtonType.BORDERED);
                        calendarButtonModel.Data = o;
                        string strCountryBegin = string.Empty, strCountryEnd = string.Empty;

                        // Per-day list of copies of the places whose entry date equals dt, used
                        // below to pick each vehicle's countries.
                        PlaceRecords place_records_temp = new PlaceRecords(1);

                        if (place_records != null && place_records.placeRecordContainer != null)
                        {
                            foreach (PlaceRecord item in place_records.placeRecordContainer)
                            {
                                DateTime itemDt = item.Entry_Date;
                                if (itemDt.Month == dt.Month && itemDt.Day == dt.Day && itemDt.Year == dt.Year)
                                {
                                    PlaceRecord temp = new PlaceRecord();
                                    temp.isBegin = item.isBegin;
                                    temp.countryName = item.countryName;
                                    if (temp.countryName.Equals(TranslateExtension.ProvideValue("spain")))
                                    {
                                        temp.regionName = item.regionName;
                                        temp.countryName = item.countryName + "(" + item.regionName + ")";
                                    }
                                    else
                                    {
                                        item.regionName = null;
                                    }

                                    temp.entryTime = item.entryTime;
                                    place_records_temp.placeRecordContainer.Add(temp);
                                }
                            }
                        }

                        if (vehiclesUsedRecords != null)
                        {
                            if (vehiclesUsedRecords.vehiclesUsedRecordsList != null)
                            {
                                // The sorted list replaces the shared one, so every later day sees
                                // the vehicles in order of starting odometer.
                                vehiclesUsedRecords.vehiclesUsedRecordsList = vehiclesUsedRecords.vehiclesUsedRecordsList.OrderBy(v => v.Odo_Meter_Reading_Start).ToList();
                                // One temp entry is filled over several iterations. It is added,
                                // then replaced by a new one, only when the current vehicle's last
                                // use falls on dt; the earliest first use on dt supplies its start
                                // time and odometer.
                                VehicleDetail vehicleDetailTemp = new VehicleDetail();
                                foreach (VehicleDetail item in vehiclesUsedRecords.vehiclesUsedRecordsList)
                                {
                                    vehicleDetailTemp.VRN_Number = item.VRN_Number.Trim();
                                    vehicleDetailTemp.Country_Begin = strCountryBegin;
                                    vehicleDetailTemp.Country_End = strCountryEnd;
                                    vehicleDetailTemp.Distance = item.Distance;

                                    // Searching Country Begin & Country End using Entry Diff
                                    foreach (var placeItem in place_records_temp.placeRecordContainer)
                                    {
                                        // strCountryBegin and strCountryEnd stay empty in this
                                        // method, so each later place inside the vehicle's use
                                        // window overwrites the earlier one for its begin or end
                                        // flag.
                                        if (placeItem.entryTime >= item.Vehicle_First_Used && placeItem.entryTime <= item.Vehicle_Last_Used)
                                        {
                                            if (placeItem.isBegin && string.IsNullOrWhiteSpace(strCountryBegin) && !string.IsNullOrWhiteSpace(placeItem.countryName))
                                            {
                                                vehicleDetailTemp.Country_Begin = placeItem.countryName;
                                            }

                                            if (!placeItem.isBegin && string.IsNullOrWhiteSpace(strCountryEnd) && !string.IsNullOrWhiteSpace(placeItem.countryName))
                                            {
                                                vehicleDetailTemp.Country_End = placeItem.countryName;
                                            }
                                        }
                                    }

                                    DateTime dtEnd = item.Vehicle_First_Used_Date;
                                    if (dtEnd.Month == dt.Month && dtEnd.Day == dt.Day && dtEnd.Year == dt.Year)
                                    {
                                        if (vehicleDetailTemp.Vehicle_First_Used == 0 || vehicleDetailTemp.Vehicle_First_Used > item.Vehicle_First_Used)
                                        {
                                            vehicleDetailTemp.Vehicle_First_Used = item.Vehicle_First_Used;
                                            vehicleDetailTemp.Odo_Meter_Reading_Start = item.Odo_Meter_Reading_Start;
                                        }
                                    }

                                    DateTime dtVehicle_Last_Used = item.Vehicle_Last_Used_Date;
                                    if (dtVehicle_Last_Used.Month == dt.Month && dtVehicle_Last_Used.Day == dt.Day && dtVehicle_Last_Used.Year == dt.Year)
                                    {

                                        if (vehicleDetailTemp.Vehicle_Last_Used == 0 || vehicleDetailTemp.Vehicle_Last_Used < item.Vehicle_Last_Used)
                                        {
                                            vehicleDetailTemp.Vehicle_Last_Used = item.Vehicle_Last_Used;
                                            vehicleDetailTemp.Odo_Meter_Reading_End = item.Odo_Meter_Reading_End;
                                            // The day's total distance adds the distance of each
                                            // vehicle record whose last use is on this day.
                                            calendarButtonModel.Summary.Total_Distance += (item.Distance);
                                            calendarButtonModel.VehicleList.Add(vehicleDetailTemp);
                                            vehicleDetailTemp = new VehicleDetail();
                                        }
                                    }
                                }
                            }

                            // Activities are parsed only when vehicle data exists, because this
                            // call sits inside the vehiclesUsedRecords check.
                            ProcessActivity(calendarButtonModel, dt);
                        }

                        if (CalendarButtonList != null && CalendarButtonList.Count > 0)
                        {
                            // Removes buttons that have no activities left and no vehicles; this
                            // runs after every record, over the whole list.
                            List<CalendarButtonModel> list = CalendarButtonList.Where(c => (c.AllDriverActivityDetailList == null || c.AllDriverActivityDetailList.Count <= 0) && (c.VehicleList == null || !(c.VehicleList.Count > 0))).ToList();

                            if (list != null)
                            {
                                foreach (CalendarButtonModel cb in list)
                                {
                                    CalendarButtonList.Remove(cb);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
                }
            }
        }

        /// <summary>
        /// Decodes the button's day record into DriverActivityDetails and adds each activity's
        /// minutes to the day summary. Its finally block then attaches activities to vehicles and
        /// merges vehicles that share a VRN. An exception part way keeps the activities already
        /// added.
        /// </summary>
        private void ProcessActivity(CalendarButtonModel calendarButtonModel, DateTime date)
        {
            if (calendarButtonModel == null)
            {
                return;
            }

            string str = calendarButtonModel.Data;
            if (string.IsNullOrWhiteSpace(str))
            {
                return;
            }

            try
            {
                // The activity words start at hex 24, 4 hex characters (16 bits) each.
                string str3 = str.Substring(20, 4);

                int num = Convert.ToInt32(str3, 16);
                string str4 = str.Substring(24);
                // The list is cleared rather than appended to, so processing the same button again
                // rebuilds it.
                if (calendarButtonModel.AllDriverActivityDetailList == null)
                {
                    calendarButtonModel.AllDriverActivityDetailList = new List<DriverActivityDetails>();
                }
                else
                {
                    calendarButtonModel.AllDriverActivityDetailList.Clear();
                }

                // Word i spans hex 4i-4 to 4i; the word after it, when there is one, supplies the
                // end time.
                for (int i = 1; i <= str4.Length / 4; i++)
                {
                    int num2 = 4 * i - 4;
                    int num3 = 4 * i - num2;
                    string str5 = Convert.ToString(Convert.ToInt32(str4.Substring(num2, num3), 16), 2);
                    string str6 = "";
                    if (i + 1 <= str4.Length / 4)
                    {
                        int num4 = 4 * (i + 1) - 4;
                        int num5 = 4 * (i + 1) - num4;
                        str6 = Convert.ToString(Convert.ToInt32(str4.Substring(num4, num5), 16), 2);
                    }

                    // Padding to 16 bits keeps the bit positions below fixed. Word 0x0C3C gives
                    // 0000110000111100: bit 1 is 0, bit 2 is 0, bits 3-4 are 01 (activity 1), and
                    // the last 11 bits, 10000111100, are 1084 minutes, shown as 18:04.
                    while (str5.Length < 16)
                    {
                        str5 = "0" + str5;
                    }

                    while (str6.Length < 16 && str6 != "")
                    {
                        str6 = "0" + str6;
                    }

                    DriverActivityDetails driverActivityDetails = new DriverActivityDetails();
                    driverActivityDetails.Date = date;
                    driverActivityDetails.StartTimeInMins = Convert.ToInt32(str5.Substring(5).Trim(), 2);
                    driverActivityDetails.StartTime = FormatTime((long)driverActivityDetails.StartTimeInMins);

                    if (str6 != "")
                    {
                        driverActivityDetails.EndTimeInMins = Convert.ToInt32(str6.Substring(5), 2);
                        driverActivityDetails.EndTime = FormatTime((long)driverActivityDetails.EndTimeInMins);
                    }

                    // Bit 2 is a single binary digit: 0 means inserted and 1 means not inserted.
                    int num6 = Convert.ToInt32(str5.Substring(2, 1), 2);
                    switch (num6)
                    {
                        case 0:
                            driverActivityDetails.CardStatus = TranslateExtension.ProvideValue("calendardetailinserted");
                            break;
                        case 1:
                            driverActivityDetails.CardStatus = TranslateExtension.ProvideValue("calendardetailnotinserted");
                            break;
                        default:
                            driverActivityDetails.CardStatus = TranslateExtension.ProvideValue("calendardetailnotknown");
                            break;
                    }

                    // Read together with bit 2. With the card not inserted, bit 1 = 1 means manual
                    // entry and 0 leaves unknown. With it inserted, 0 means single and 1 crew.
                    int num7 = Convert.ToInt32(str5.Substring(1, 1), 2);
                    string driverStatus = TranslateExtension.ProvideValue("calendardetailnotknown");
                    if (num6 == 1)
                    {
                        if (num7 == 1)
                        {
                            driverStatus = TranslateExtension.ProvideValue("manualentry");
                        }
                    }
                    else if (num7 == 0)
                    {
                        driverStatus = TranslateExtension.ProvideValue("single");
                    }
                    else
                    {
                        driverStatus = TranslateExtension.ProvideValue("crew");
                    }

                    driverActivityDetails.DriverStatus = driverStatus;
                    driverActivityDetails.Duration = "";
                    int num8 = 0;
                    if (str6 != "")
                    {
                        // Duration is the next word's minute minus this word's minute. FormatTime
                        // turns any negative value into text with "-", for example -75 gives
                        // "00:0-75". Such entries are skipped and never added.
                        num8 = Convert.ToInt32(str6.Substring(5), 2) - Convert.ToInt32(str5.Substring(5), 2);
                        if (FormatTime(Convert.ToInt32(str6.Substring(5), 2) - Convert.ToInt32(str5.Substring(5), 2)).Contains("-"))
                        {
                            continue;
                        }

                        string duration = FormatTime(Convert.ToInt32(str6.Substring(5), 2) - Convert.ToInt32(str5.Substring(5), 2));
                        driverActivityDetails.Duration = duration;

                        // Bits 3-4 select the activity: 0 rest, 1 available, 2 working, 3 driving.
                        // Each adds its minutes to the matching summary total, and driving also
                        // marks the button as driving.
                        driverActivityDetails.ActivityType = Convert.ToInt32(str5.Substring(3, 2), 2);

                        switch (driverActivityDetails.ActivityType)
                        {
                            case 0:
                                driverActivityDetails.ImageSource = "ic_activity_list_rest";
                                calendarButtonModel.Summary.Total_Rest += num8;
                                break;
                            case 1:
                                driverActivityDetails.ImageSource = "ic_activity_list_available";
                                calendarButtonModel.Summary.Total_Passive += num8;
                                break;
                            case 2:
                                driverActivityDetails.ImageSource = "ic_activity_list_working";
                                calendarButtonModel.Summary.Total_Active += num8;
                                break;
                            case 3:
                                driverActivityDetails.ImageSource = "ic_activity_list_driving";
                                calendarButtonModel.IsDriving = true;
                                calendarButtonModel.Summary.Total_Driving += num8;
                                calendarButtonModel.BM_Type = ButtonType.BORDERED;
                                calendarButtonModel.BM_Style = CalendarButtonModel.GetButtonStyle(ButtonType.BORDERED);
                                break;
                            default:
                                driverActivityDetails.ImageSource = "";
                                break;
                        }
                    }
                    else
                    {
                        // The last word of the day runs to minute 1440, midnight; a start of 1084
                        // gives 356 minutes, shown as 05:56.
                        driverActivityDetails.EndTimeInMins = 1440;
                        num8 = (int)(driverActivityDetails.EndTimeInMins - driverActivityDetails.StartTimeInMins);
                        driverActivityDetails.Duration = FormatTime(num8);

                        driverActivityDetails.ActivityType = Convert.ToInt32(str5.Substring(3, 2), 2);

                        switch (driverActivityDetails.ActivityType)
                        {
                            case 0:
                                driverActivityDetails.ImageSource = "ic_activity_list_rest";
                                calendarButtonModel.Summary.Total_Rest += num8;
                                break;
                            case 1:
                                driverActivityDetails.ImageSource = "ic_activity_list_available";
                                calendarButtonModel.Summary.Total_Passive += num8;
                                break;
                            case 2:
                                driverActivityDetails.ImageSource = "ic_activity_list_working";
                                calendarButtonModel.Summary.Total_Active += num8;
                                break;
                            case 3:
                                driverActivityDetails.ImageSource = "ic_activity_list_driving";
                                calendarButtonModel.IsDriving = true;
                                calendarButtonModel.Summary.Total_Driving += num8;
                                calendarButtonModel.BM_Type = ButtonType.BORDERED;
                                calendarButtonModel.BM_Style = CalendarButtonModel.GetButtonStyle(ButtonType.BORDERED);
                                break;
                            default:
                                driverActivityDetails.ImageSource = "";
                                break;
                        }
                    }

                    calendarButtonModel.AllDriverActivityDetailList.Add(driverActivityDetails);
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));
                HideLoading();
            }
            finally
            {
                // These run even after an exception above, on whatever activities were parsed. The
                // order matters because MergeSameVehicles joins the per-vehicle activity lists
                // that FilterVehicleActivitiesDateWise builds.
                FilterVehicleActivitiesDateWise(calendarButtonModel);
                MergeSameVehicles(calendarButtonModel);
            }
        }

        /// <summary>
        /// Moves each activity under every vehicle whose use window contains it. Use times are cut
        /// to whole minutes, and an activity qualifies when it starts no earlier than first use and
        /// ends no later than last use. Leftover activities go into one extra vehicle entry
        /// spanning the whole day, with no VRN set here.
        /// </summary>
        private static void FilterVehicleActivitiesDateWise(CalendarButtonModel calendarButtonModel)
        {
            if (calendarButtonModel == null)
            {
                return;
            }

            try
            {
                if (calendarButtonModel.VehicleList != null && calendarButtonModel.AllDriverActivityDetailList != null)
                {
                    foreach (var vd in calendarButtonModel.VehicleList)
                    {
                        DateTime vFirstUsedDate = vd.Vehicle_First_Used_Date;
                        vFirstUsedDate = vFirstUsedDate.AddSeconds(-vFirstUsedDate.Second);

                        DateTime vLastUsedDate = vd.Vehicle_Last_Used_Date;
                        vLastUsedDate = vLastUsedDate.AddSeconds(-vLastUsedDate.Second);

                        foreach (var ad in calendarButtonModel.AllDriverActivityDetailList)
                        {
                            // Activity times are built as UTC midnight of the activity date plus
                            // the stored minute counts.
                            DateTime sDT = new DateTime(ad.Date.Year, ad.Date.Month, ad.Date.Day, 0, 0, 0, 0, DateTimeKind.Utc);
                            DateTime sStartTime = sDT.AddMinutes(ad.StartTimeInMins);
                            DateTime sEndTime = sDT.AddMinutes(ad.EndTimeInMins);
                            sEndTime = new DateTime(sEndTime.Year, sEndTime.Month, sEndTime.Day, sEndTime.Hour,
                                sEndTime.Minute, 0, 0, DateTimeKind.Utc);

                            // An end of 1440 minutes falls on the next day. Moving it back one
                            // minute makes it 23:59 of the same day, so it can still fit a window
                            // that ends that day.
                            if (sEndTime.Day != sStartTime.Day)
                            {
                                sEndTime = sEndTime.AddMinutes(-1);
                            }

                            if (DateTime.Compare(vFirstUsedDate, sStartTime) <= 0 && DateTime.Compare(vLastUsedDate, sEndTime) >= 0)
                            {
                                if (vd.DriverActivityDetailList == null)
                                {
                                    vd.DriverActivityDetailList = new List<DriverActivityDetails>();
                                }

                                // Activities with no end time get a display end of 23:59 when they
                                // are attached to a vehicle.
                                if (string.IsNullOrWhiteSpace(ad.EndTime))
                                {
                                    ad.EndTime = "23:59";
                                }

                                vd.DriverActivityDetailList.Add(ad);
                            }
                        }
                    }

                    // Takes every attached activity out of the day list, so an activity shown
                    // under a vehicle is not also put into the leftover entry.
                    if (calendarButtonModel.VehicleList != null)
                    {
                        foreach (var item in calendarButtonModel.VehicleList)
                        {
                            foreach (var item2 in item.DriverActivityDetailList)
                                calendarButtonModel.AllDriverActivityDetailList.Remove(item2);
                        }
                    }

                    if (calendarButtonModel.AllDriverActivityDetailList.Count > 0)
                    {
                        if (calendarButtonModel.VehicleList == null)
                        {
                            calendarButtonModel.VehicleList = new ObservableCollection<VehicleDetail>();
                        }

                        VehicleDetail vehicleDetail = new VehicleDetail();
                        // The leftover entry covers 00:00:00 to 23:59:59 UTC of the button date,
                        // in Unix milliseconds.
                        vehicleDetail.Vehicle_First_Used = DateTimeHelper.GetUnixMilliseconds(
                            new DateTime(calendarButtonModel.BM_Date.Year, calendarButtonModel.BM_Date.Month,
                            calendarButtonModel.BM_Date.Day, 0, 0, 0, 0, DateTimeKind.Utc));
                        vehicleDetail.Vehicle_Last_Used = DateTimeHelper.GetUnixMilliseconds(
                            new DateTime(calendarButtonModel.BM_Date.Year, calendarButtonModel.BM_Date.Month,
                            calendarButtonModel.BM_Date.Day, 23, 59, 59, 00, DateTimeKind.Utc));

                        // A copy is taken because the day list is cleared right after.
                        vehicleDetail.DriverActivityDetailList = new List<DriverActivityDetails>(calendarButtonModel.AllDriverActivityDetailList);

                        calendarButtonModel.VehicleList.Add(vehicleDetail);
                        calendarButtonModel.AllDriverActivityDetailList.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));

                Device.BeginInvokeOnMainThread(() =>
                {
                    Utility.HideLoading();
                });
            }
        }

        /// <summary>
        /// Sorts the day's vehicles by VRN in descending order and merges adjacent entries whose
        /// VRN matches ignoring case. The first entry of a group supplies the start odometer and
        /// first-use time. Later entries replace the end odometer, countries and last-use time,
        /// distances are summed and activity lists are concatenated.
        /// </summary>
        private static void MergeSameVehicles(CalendarButtonModel calendarButtonModel)
        {
            try
            {
                if (calendarButtonModel.VehicleList != null || calendarButtonModel.VehicleList.Count <= 0)
                {
                    // Starting value for the previous VRN, so the first vehicle opens a group
                    // unless its VRN equals this text.
                    string str2 = "~*^!@";
                    List<VehicleDetail> bijouDriveDetailList = new List<VehicleDetail>();
                    VehicleDetail bijouDriveDetail = null;
                    foreach (VehicleDetail item in calendarButtonModel.VehicleList.OrderByDescending(v => v.VRN_Number))
                    {
                        if (!StringHelper.EqualsIgnoreCase(str2, item.VRN_Number))
                        {
                            if (bijouDriveDetail != null && bijouDriveDetail.DriverActivityDetailList != null)
                            {
                                // A group's activities are ordered by start minute when the next
                                // group begins.
                                bijouDriveDetail.DriverActivityDetailList = bijouDriveDetail.DriverActivityDetailList.OrderBy(da => da.StartTimeInMins).ToList();
                            }

                            bijouDriveDetail = new VehicleDetail();
                            bijouDriveDetailList.Add(bijouDriveDetail);

                            str2 = bijouDriveDetail.VRN_Number = item.VRN_Number;

                            bijouDriveDetail.Odo_Meter_Reading_Start = item.Odo_Meter_Reading_Start;
                            bijouDriveDetail.Odo_Meter_Reading_End = item.Odo_Meter_Reading_End;
                            bijouDriveDetail.Distance = item.Distance;
                            bijouDriveDetail.Country_Begin = item.Country_Begin;
                            bijouDriveDetail.Country_End = item.Country_End;
                            bijouDriveDetail.Vehicle_First_Used = item.Vehicle_First_Used;
                            bijouDriveDetail.Vehicle_Last_Used = item.Vehicle_Last_Used;

                            if (bijouDriveDetail.DriverActivityDetailList == null)
                            {
                                bijouDriveDetail.DriverActivityDetailList = new List<DriverActivityDetails>();
                            }

                            bijouDriveDetail.DriverActivityDetailList.AddRange(item.DriverActivityDetailList);
                        }
                        else
                        {
                            bijouDriveDetail.Odo_Meter_Reading_End = item.Odo_Meter_Reading_End;
                            bijouDriveDetail.Distance = bijouDriveDetail.Distance + item.Distance;
                            bijouDriveDetail.Country_Begin = item.Country_Begin;
                            bijouDriveDetail.Country_End = item.Country_End;
                            bijouDriveDetail.Vehicle_Last_Used = item.Vehicle_Last_Used;

                            bijouDriveDetail.DriverActivityDetailList.AddRange(item.DriverActivityDetailList);
                        }
                    }

                    // A new collection is assigned rather than the existing one edited.
                    calendarButtonModel.VehicleList = new ObservableCollection<VehicleDetail>(bijouDriveDetailList);
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("{0}", e));

                Device.BeginInvokeOnMainThread(() =>
                {
                    Utility.HideLoading();
                });
            }
        }

        /// <summary>
        /// Formats a minute count as HH:MM. Below 60 the hours part is 00. From 60 to 5999, hours
        /// and minutes are split, so 1084 gives 18:04. At 6000 or more neither branch runs and the
        /// result is 00:00. Negative input takes the first branch and produces text with "-", which
        /// ProcessActivity checks for.
        /// </summary>
        private string FormatTime(long mins)
        {
            long hours = 0L;
            long mins_temp = 0L;
            StringBuilder s2 = new StringBuilder();
            if (mins < 60L)
            {
                mins_temp = mins;
            }
            else if (mins < 6000L)
            {
                hours = mins / 60L;
                mins -= hours * 60L;
                mins_temp = mins;
            }

            if (hours > 0L)
            {
                s2.Append(FormatDigits(hours)).Append(":").Append(FormatDigits(mins_temp));
            }
            else
            {
                s2.Append("00:").Append(FormatDigits(mins_temp));
            }

            return s2.ToString();
        }

        /// <summary>
        /// Values of 10 or more are printed as they are. Anything smaller, negatives included, gets
        /// a leading 0, so 7 gives 07 and -5 gives 0-5.
        /// </summary>
        private string FormatDigits(long num)
        {

            return num >= 10L ? num.ToString() : "0" + num;
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }

        /// <summary>
        /// Resets the download and handshake flags so the next SessionOpened starts again from the
        /// initial request; IsConnectionFailed is only ever set here.
        /// </summary>
        public void ConnectionFailed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionFailed");
            IsDownloading = false;
            IsInitCompleted = false;
            IsConnectionFailed = true;
            App.veiwModelNumber = 1;

            UpdateZensavioIcon(false);
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            UpdateZensavioIcon(true);
        }

        /// <summary>
        /// On the first open after a reset, it sends the initial K-line request and enters CALMODE;
        /// Receive then waits for the expected reply. On a later open during a calendar download,
        /// it restarts the transfer after one second.
        /// </summary>
        public async void SessionOpened(ZensaVioClient client, int id)
        {
            try
            {
                ConsoleManager.WriteLine("SessionOpened");
                HideLoading();
                UpdateZensavioIcon(true);
                if (!IsInitCompleted)
                {
                    // Cleared so Receive waits again for the first expected reply before acting on
                    // any other.
                    firstCommandReceived = false;
                    if (App.SlClient != null)
                    {
                        IsDownloading = true;
                        cancelTapped = false;
                        IsInitCompleted = true;
                        App.RMode = ReplyMode.CALMODE;
                        App.LastMode = ReplyMode.NULL;
                        App.SlClient.Send((App.SlClient.KlineRequest((new sbyte[] { 34, -7, 48 }))));
                    }
                }
                else if (IsDownloading && App.RMode == ReplyMode.CALMODE)
                {
                    await Task.Delay(1000).ContinueWith(t =>
                    {
                        StartDownloading();
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
            }
        }

        /// <summary>
        /// Handles every reply from the client. Until the first expected reply arrives, it resends
        /// the initial request up to three times, one second apart, then forces the session closed.
        /// After that it dispatches by App.RMode. In CALMODE, K-line replies walk a request chain
        /// for the card details, while replies on interface 1 are download chunks that are
        /// collected, acknowledged and finally joined and parsed.
        /// </summary>
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                string str = msg.ToHexString();
                // Drops the first 10 and the last 2 hex characters, so a 30-character message
                // keeps characters 10 to 27.
                str = str.Substring(10, str.Length - 2 - 10);
                ConsoleManager.WriteLine(
                    "RMode : " + App.RMode.ToString() + " ReplyData : " + str + " firstCommandReceive " +
                    firstCommandReceived.ToString());
                // iface follows the interface of the latest message, which Error later checks.
                iface = msg.Interface;
                if (!firstCommandReceived)
                {
                    // The length check guards the read of hex 2 to 6 below.
                    if (str.Contains(DTCOConstants.RESPONSE_DRIVER_CARD_TYPE) && str.Length >= 6)
                    {
                        if (str.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_CARD_TYPE))
                        {
                            ShowLoading();
                            firstCommandReceived = true;
                        }
                    }
                }

                if (!firstCommandReceived)
                {
                    // App.retryCount is shared app state. It returns to 0 once the expected reply
                    // arrives or after the third resend.
                    App.retryCount++;
                    if (App.retryCount <= 3)
                    {
                        ConsoleManager.WriteLine("Resending Command - firstCommandReceive " + firstCommandReceived.ToString());
                        ConsoleManager.WriteLine("Wait for 1 sec...");
                        await Task.Delay(1000).ContinueWith(t =>
                        {
                            ConsoleManager.WriteLine("Send Session open command");

                            IsDownloading = true;
                            IsInitCompleted = true;
                            App.RMode = ReplyMode.CALMODE;
                            App.SlClient.Send((App.SlClient.KlineRequest((new sbyte[] { 34, -7, 48 }))));
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        // After three resends the session is force-closed with IsReconnect set,
                        // and the count starts over.
                        App.retryCount = 0;
                        App.IsReconnect = true;
                        App.SlClient.ForceCloseSession();
                    }

                    return;
                }

                App.retryCount = 0;
                // A bare "7E" reply also force-closes the session with IsReconnect set.
                if (str.Equals("7E"))
                {
                    App.IsReconnect = true;
                    App.SlClient.ForceCloseSession();
                    return;
                }

                switch (App.RMode)
                {
                    case ReplyMode.MANUALPINGMODE:
                        OnBaseReceive(iface, str, VIEW_MODEL.DRIVER_ACTIVITY_VIEW_MODEL);
                        break;
                    case ReplyMode.CALMODE:
                        if (DriverCardDetails == null)
                        {
                            DriverCardDetails = new CalendarDataDetails();
                        }

                        if (iface == ZensaVioConstatnts.KLINE && App.SlClient != null)
                        {
                            // Chain order: the driver-card reply asks for the next item, and each
                            // later reply stores its value and requests the next one. The
                            // registration reply hands the collected details to GotDriverDetails,
                            // and a no-card reply does so at once with IsDriverCardFound false.
                            if (str.Equals(DTCOConstants.CARD_TYPE_DRIVER_CARD))
                            {
                                DriverCardDetails.IsDriverCardFound = true;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send((App.SlClient.KlineRequest((new sbyte[] { 34, -7, 3 }))));
                                }
                            }
                            else if (str.Equals(DTCOConstants.CARD_TYPE_DRIVER_CARD_NO))
                            {
                                DriverCardDetails.IsDriverCardFound = false;
                                GotDriverDetails(DriverCardDetails);
                            }
                            else if (str.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_WORKING_STATE))
                            {
                                DriverCardDetails.DriverStatus = DTCOHelper.ReturnDriverState(DTCOHelper.ReturnDriverStatus(str));
                                App.DriverStatus = DTCOHelper.ReturnDriverStatus(str);
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send((App.SlClient.KlineRequest((new sbyte[] { 34, -7, 22 }))));
                                }
                            }
                            else if (str.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_CARD))
                            {
                                DriverCardDetails.CardNumber = DTCOHelper.ReturnCardNumber(str);
                                // Also stored in preferences, where ShowOldDownloadedCalendarData
                                // and the cache write compare it.
                                PreferencesUtil.DriverCardNumber = DriverCardDetails.CardNumber;
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send((App.SlClient.KlineRequest((new sbyte[] { 34, -7, 49 }))));
                                }
                            }
                            else if (str.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_1_NAME, StringComparison.OrdinalIgnoreCase))
                            {
                                DriverCardDetails.DriverName = DTCOHelper.ReturnDriverNameWithEncoding(str, false);
                                if (App.SlClient != null)
                                {
                                    App.SlClient.Send((App.SlClient.KlineRequest((new sbyte[] { 34, -7, unchecked((sbyte)126) }))));
                                }
                            }
                            else if (str.Substring(2, 4).Equals(DTCOConstants.RESPONSE_VEHICLE_REGISTRATION_NUMBER))
                            {
                                HideLoading();
                                // The backing field is set directly, so no IsDownloading
                                // notification is raised at this point.
                                isDownloading = false;
                                DriverCardDetails.Vrn = Utility.ReturnVRNWithEncoding(str);

                                GotDriverDetails(DriverCardDetails);
                            }
                            else if (str.Substring(2, 4).Equals(DTCOConstants.RESPONSE_DRIVER_2_NAME) || StringHelper.EqualsIgnoreCase(str, "7f2222"))
                                ErrorInDownloading(TranslateExtension.ProvideValue("download_failed"));
                        }

                        // Interface 1 carries the download replies. The listed codes abort with a
                        // failure message and end the handling of this message.
                        if (iface == 1)
                        {
                            if (StringHelper.EqualsIgnoreCase(str, "7F3610") || StringHelper.EqualsIgnoreCase(str, "7F3611") ||
                                StringHelper.EqualsIgnoreCase(str, "7F3612") || StringHelper.EqualsIgnoreCase(str, "7F3613") ||
                                StringHelper.EqualsIgnoreCase(str, "7F3622") || StringHelper.EqualsIgnoreCase(str, "7F3631") ||
                                StringHelper.EqualsIgnoreCase(str, "7F3650") || StringHelper.EqualsIgnoreCase(str, "7F36FA") ||
                                StringHelper.EqualsIgnoreCase(str, "7F8331"))
                            {
                                try
                                {
                                    ErrorInDownloading(TranslateExtension.ProvideValue("download_failed"));
                                }
                                catch (Exception)
                                {
                                }

                                return;
                            }
                            else if (str.CompareTo("7F3678") != 0 &&
                                str.CompareTo("7F8378") != 0)
                            {
                                // Every other reply except the two listed codes is kept as a
                                // chunk.
                                dataList.Add(str);
                            }

                            // A chunk shorter than 255 bytes marks the end of the transfer. Each
                            // kept chunk loses its first 8 hex characters, shorter ones become
                            // empty, and the rest are joined; chunks of 510 and 100 hex characters
                            // give 502 + 92 = 594.
                            if (str.Length / 2 != 255 && str.CompareTo("7F3678") != 0 && str.CompareTo("7F8378") != 0)
                            {
                                for (int i = 0; i < dataList.Count; i++)
                                {
                                    if (dataList[i].Length > 8)
                                    {
                                        dataList[i] = dataList[i].Substring(8, dataList[i].Length - 8);
                                    }
                                    else
                                    {
                                        dataList[i] = "";
                                    }
                                }

                                string s = "";
                                foreach (string s2 in dataList)
                                {
                                    s += s2;
                                }

                                // RMode is cleared before parsing, and the joined data is cached
                                // together with the current card number for
                                // ShowOldDownloadedCalendarData.
                                App.RMode = ReplyMode.NULL;

                                HideLoading();
                                //Preferences
                                PreferencesUtil.CalendarLastDriverCardNumber = PreferencesUtil.DriverCardNumber;
                                PreferencesUtil.CalendarData = s;
                                ConsoleManager.WriteLine("PreferencesUtil.CalendarData: " + PreferencesUtil.CalendarData);
                                ProcessCalendarData(s, true);
                            }

                            // For a positive transfer reply, a full 255-byte message is
                            // acknowledged with index + 1 to ask for the next chunk. If the user
                            // cancelled, the download state is reset instead and navigation
                            // returns to the root page.
                            if (DTCOZensaVioLib.Kwp.Download.IsPositiveResponseTransferData(msg))
                            {
                                int index = msg.GetDataInt16(2);
                                if (!cancelTapped)
                                {
                                    if (msg.Length == 255 && App.SlClient != null)
                                    {
                                        App.SlClient.Send(Download.AcknowledgeSubMessage(App.SlClient, index + 1));
                                    }
                                }
                                else
                                {
                                    HideLoading();
                                    IsDownloading = false;
                                    cancelTapped = false;
                                    App.LastMode = App.RMode = ReplyMode.NULL;

                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PopToRootAsync(true)
                                        .ConfigureAwait(false);
                                    });
                                }
                            }
                            else
                            {
                                // Any other reply on this interface ends the busy state.
                                IsDownloading = false;
                                HideLoading();
                            }
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception ends the download state and frees the listener.
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
                IsDownloading = false;
                HideLoading();
                App.IsSLListnerBusy = false;
            }
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine("Busy");
            UpdateZensavioIcon(true);
        }

        /// <summary>
        /// Posts HideLoading to the main thread and clears the flags, so the next SessionOpened
        /// repeats the initial request.
        /// </summary>
        public void SessionClosed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("SessionClosed");
            Device.BeginInvokeOnMainThread(() =>
            {
                HideLoading();
            });
            IsDownloading = false;
            IsInitCompleted = false;
            UpdateZensavioIcon(false);
        }

        /// <summary>
        /// Synchronized locks on this instance, so Error, ErrorInDownloading and GotDriverDetails
        /// do not run at the same time on different threads.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Error(ZensaVioClient client, ZensaVioError slError)
        {
            HideLoading();
            ConsoleManager.WriteLine("Error - " + slError.Code.ToString());

            IsInitCompleted = false;
            App.IsSLListnerBusy = false;

            // The route follows iface, the interface of the last message or request. K-line errors
            // go to the base handler, and download errors show the failure message, then fall back
            // to the cached data.
            if (iface == ZensaVioConstatnts.KLINE)
            {
                OnBaseError(client, slError);
            }
            else if (iface == ZensaVioConstatnts.DOWNLOAD)
            {
                ErrorInDownloading(TranslateExtension.ProvideValue("download_failed"));
                App.RMode = ReplyMode.NULL;
                ShowOldDownloadedCalendarData();
            }
        }

        /// <summary>
        /// Same resets as ConnectionFailed, except that IsConnectionFailed keeps its value.
        /// </summary>
        public void ConnectionLost(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionLost");
            App.veiwModelNumber = 1;
            IsDownloading = false;
            IsInitCompleted = false;
            UpdateZensavioIcon(false);
        }

        private void GotDateTime(object p)
        {
        }

        /// <summary>
        /// Error processing during downloading
        /// </summary>
        /// <param name="errorMessage"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ErrorInDownloading(string errorMessage)
        {
            // Ends the download state and frees the listener before the optional message; a blank
            // message shows nothing.
            HideLoading();
            IsDownloading = false;
            App.IsSLListnerBusy = false;

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                Utility.ShowMessage(errorMessage);
            }
        }

        /// <summary>
        /// Checked on each positive transfer reply in Receive; when set, the download is abandoned
        /// and the flag reset.
        /// </summary>
        public bool cancelTapped;

        /// <summary>
        /// Posts its work to the main thread, where it may show messages or the download prompt.
        /// With no card found it resets the flags and shows the dni_text message. Otherwise it
        /// prompts at once in offline mode, or only after CheckCardBelongsToUser(true) returns
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void GotDriverDetails(CalendarDataDetails calendarDataDetails)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!calendarDataDetails.IsDriverCardFound)
                    {
                        IsDownloading = false;
                        IsInitCompleted = false;

                        Utility.ShowMessage(TranslateExtension.ProvideValue("dni_text"));
                    }
                    else
                    {
                        if (PreferencesUtil.AppConnectionType == ConnectionType.OFFLINE)
                        {
                            DownloadCalendarData();
                        }
                        else
                        {
                            var driverCheck = CheckCardBelongsToUser(true);

                            if (driverCheck)
                            {
                                DownloadCalendarData();
                            }
                            else
                            {
                                IsDownloading = false;
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine(string.Format("Exception: {0}", e));
            }
        }

        /// <summary>
        /// Set when the first expected reply arrives; until then Receive treats every reply as a
        /// failed handshake attempt.
        /// </summary>
        private bool firstCommandReceived;

        #region static
        /// <summary>
        /// Finalize
        /// </summary>
        ~DriverActivityViewModel()
        {
            StopFetching();
        }
        #endregion
    }
}
