/*
 * Runs the driver printout flow over a ZensaVio connection. Receive decodes each tachograph reply,
 * and the reply to a print request either opens a popup or ends the flow with a message. The
 * popups get this view model, whose GetDaySelectionTimePreference and
 * GetUTCLocalTimePopupTimePreference build the print command from Option, the time preference and,
 * for day prints, the chosen date in hex seconds. On a DTCO at version 3.0 or newer the command is
 * not sent at once: a time stamp request goes first, and Receive passes the stored command on when
 * that reply comes back, picking it through Position or the local-time flag. Replies are acted on
 * only while App.RMode is GENERALMODE, and the closing replies set it to NULL.
 */
using Plugin.Messaging;
using Plugin.Messaging.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Globalization;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;
using ZensavioUtilities = TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3
{
    /// <summary>
    /// Handles ZensaVio client events and serves as the callback target of both popup types.
    /// Position, Status and the printout dates are not declared here, so they come from
    /// PrintDriverViewAbstract.
    /// </summary>
    public class PrintDriverViewModelBelow3 : PrintDriverViewAbstract, ZensaVioListener, IUTCLocalTimePopup, IDaySelectionPopup
    {
        /// <summary>
        /// Events-and-faults command held back on DTCO 3.0+ until the time stamp reply arrives.
        /// IsCommandLocalTime marks it as pending, and Receive clears the flag when it uses the
        /// command.
        /// </summary>
        private string commandLocalTime;
        private bool IsCommandLocalTime;

        private string commandSelectTime;
        private bool IsCommandSelectTime;
        /// <summary>
        /// Receive sets this and SessionOpened resets it. In this class it is only written to the
        /// log.
        /// </summary>
        private bool firstCommandReceive;

        private string command = String.Empty;

        /// <summary>
        /// Builds the menu entries and records once whether the connected DTCO is generation 3 or
        /// above.
        /// </summary>
        public PrintDriverViewModelBelow3()
        {
            CreatePrintDriverMenus();
            IsDTCO3AndAbove = DTCOHelper.IsDTCO3AndAbove();
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {

        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            UpdateZensavioIcon(true);
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void ConnectionLost(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        /// <summary>
        /// Logs the error code, then leaves the handling to the base class.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            System.Console.WriteLine("Error " + ex.Code);
            OnBaseError(client, ex);
        }

        /// <summary>
        /// Runs once per reply. The work is moved to the UI thread because it shows messages and
        /// pushes popups, and the lambda is async so that ShowPrintDialog can be awaited.
        /// </summary>
        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    firstCommandReceive = true;
                    // Any reply clears App.lastCommand, so SessionOpened has nothing to replay
                    // once the tachograph has answered.
                    TachoGraphApp.App.lastCommand = String.Empty;
                    string strReplyData = msg.ToHexString();

                    // Drops the first 10 hex characters (5 bytes) and the last 2 (1 byte) of the
                    // frame. For example, a 30-character frame keeps characters 10 to 27, 18 in
                    // all. A frame shorter than 12 characters throws, and the catch below only
                    // logs it.
                    strReplyData = strReplyData.Substring(10, strReplyData.Length - 2 - 10);
                    ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + strReplyData + " firstCommandReceive " + firstCommandReceive);

                    // All matching below uses the payload as returned by
                    // CheckRemoteControlErrorResponse, not the trimmed raw one.
                    strReplyData = CheckRemoteControlErrorResponse(strReplyData);

                    // Replies are ignored unless a request set GENERALMODE. The final replies
                    // below set NULL, so replies arriving after the flow has ended are dropped.
                    if (App.RMode.Equals(ReplyMode.GENERALMODE))
                    {

                        // A "7E" heads the else-if chain, so it only resends: the reply mode and
                        // a pending events-and-faults command stay for the resent command's answer.
                        if (StringHelper.EqualsIgnoreCase(strReplyData, "7E"))
                        {
                            App.SlClient.Send(App.SlClient.KlineRequest(CommandResend.command), CommandResend.priority);
                        }
                        else if (strReplyData.Contains("7101F01001"))
                        {
                            // This is the answer to the print request. Characters 10-11 hold the
                            // slot code, 12-19 the oldest and 20-27 the newest printout date, each
                            // as 8 hex digits of seconds. A shorter payload throws here.
                            string strCardslot = strReplyData.Substring(10, 2);

                            OldestPrintoutDate = strReplyData.Substring(12, 8);
                            NewestPrintoutDate = strReplyData.Substring(20, 8);


                            // Slot codes 03, 04, 08 and 09 give a full print: status PRINT, and
                            // the popup is opened with status false. Any other code is a day print
                            // over the reported date range.
                            if (StringHelper.EqualsIgnoreCase(strCardslot, "03")
                                || StringHelper.EqualsIgnoreCase(strCardslot, "04")
                                || StringHelper.EqualsIgnoreCase(strCardslot, "08")
                                || StringHelper.EqualsIgnoreCase(strCardslot, "09"))
                            {
                                Status = PRINTSTATUS.PRINT;
                                // Option keeps START_PRINT plus the slot code, and the popup
                                // callbacks append the time preference, plus the date for day
                                // prints.
                                PrintDriverViewAbstract.Option = PrintDriverViewAbstract.START_PRINT + strCardslot;
                                await ShowPrintDialog(false);
                            }
                            else
                            {
                                // Converts hex seconds to milliseconds. For example, 5F5E1000 is
                                // 1600000000 s and is stored as 1600000000000. The newest date
                                // becomes the default selection.
                                NewestPrintoutDateLong = Convert.ToInt64(NewestPrintoutDate, 16) * 1000;
                                OldestPrintoutDateLong = Convert.ToInt64(OldestPrintoutDate, 16) * 1000;
                                SelectedPrintoutDateLong = NewestPrintoutDateLong;

                                Status = PRINTSTATUS.DAYPRINT;
                                PrintDriverViewAbstract.Option = PrintDriverViewAbstract.START_PRINT + strCardslot;
                                await ShowPrintDialog(true);
                            }
                        }
                        else if (strReplyData.Contains("7101F01002"))
                        {
                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_started"));
                            // Position -1 matches no case in the switch further down, so no
                            // further command is chosen from it. RMode NULL stops handling of
                            // later replies.
                            Position = -1;
                            App.RMode = ReplyMode.NULL;
                        }
                        else if (strReplyData.Contains("7103F010"))
                        {
                            // The period code is at characters 8-9. Codes other than 61, 63, 78
                            // and FF show no message but still end the flow.
                            string strValue = strReplyData.Substring(8, 2);
                            switch (strValue)
                            {
                                case "61":
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_period_61"));
                                    break;
                                case "63":
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_period_63"));
                                    break;
                                case "78":
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_period_78"));
                                    break;
                                case "FF":
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_period_FF"));
                                    break;
                            }
                            Position = -1;
                            App.RMode = ReplyMode.NULL;
                        }
                        else if (strReplyData.Contains("7F31"))
                        {
                            // Only a 6-character negative reply (7F, 31, code) is shown and ends
                            // the flow. A longer payload containing 7F31 matches this branch, does
                            // nothing and never reaches the HMI handling below.
                            if (strReplyData.Length == 6)
                            {
                                // The error code sits at characters 4-5. An unlisted code shows
                                // nothing but still resets Position and RMode.
                                string strValue = strReplyData.Substring(4, 2);
                                switch (strValue)
                                {
                                    case "21":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_error_21"));
                                        break;
                                    case "22":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_error_22"));
                                        break;
                                    case "31":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_error_31"));
                                        break;
                                    case "78":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_error_78"));
                                        break;
                                    case "92":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_specific_92"));
                                        break;
                                    case "93":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_specific_93"));
                                        break;
                                }
                                Position = -1;
                                App.RMode = ReplyMode.NULL;
                            }
                        }
                        else
                        {
                            // Every other reply goes to OnBaseReceiveHMI together with the next
                            // command in news. news stays empty unless the reply is a time stamp,
                            // open-session or session-status response.
                            bool isHmiCommand = true;
                            string news = string.Empty;
                            if (strReplyData.Contains(ZensavioUtilities.CommandSet.RESPONSE_DTCO_TIMESTAMP)
                                || strReplyData.Contains(ZensavioUtilities.CommandSet.OPENHMI_SESSION_RESPONSE)
                                || strReplyData.Contains(ZensavioUtilities.CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                            {
                                // Position picks the next command. Positions 0, 1 and 2 append 01,
                                // 03 or 05 when CARD_SLOT is "00", and otherwise 02, 04 or 06; for
                                // example, Position 1 with slot "01" gives COMMAND_PRINT + "04".
                                // Position 5 takes the command built by
                                // GetDaySelectionTimePreference, and any other value leaves news
                                // empty.
                                switch (Position)
                                {
                                    case 0:
                                        if (PrintDriverViewAbstract.CARD_SLOT.Equals("00"))
                                        {
                                            news = PrintDriverViewAbstract.COMMAND_PRINT + "01";
                                        }
                                        else
                                        {
                                            news = PrintDriverViewAbstract.COMMAND_PRINT + "02";
                                        }
                                        break;
                                    case 1:
                                        if (PrintDriverViewAbstract.CARD_SLOT.Equals("00"))
                                        {
                                            news = PrintDriverViewAbstract.COMMAND_PRINT + "03";
                                        }
                                        else
                                        {
                                            news = PrintDriverViewAbstract.COMMAND_PRINT + "04";
                                        }
                                        break;
                                    case 2:
                                        if (PrintDriverViewAbstract.CARD_SLOT.Equals("00"))
                                        {
                                            news = PrintDriverViewAbstract.COMMAND_PRINT + "05";
                                        }
                                        else
                                        {
                                            news = PrintDriverViewAbstract.COMMAND_PRINT + "06";
                                        }
                                        break;
                                    case 5:
                                        news = PrintDriverViewAbstract.PRINT_COMMAND_CREATED;
                                        break;
                                }

                                // A pending events-and-faults command replaces whatever Position
                                // chose. The flag is cleared only here, where the command is
                                // used, so it is sent once and other replies before the time
                                // stamp reply do not drop it.
                                if (IsCommandLocalTime)
                                {
                                    news = commandLocalTime;
                                    IsCommandLocalTime = false;
                                }
                            }

                            if (isHmiCommand)
                                OnBaseReceiveHMI(strReplyData, news);
                        }
                    }

                }
                catch (Exception e)
                {
                    // Parsing failures, such as a payload too short for a Substring call, are only
                    // logged. RMode and Position keep their values.
                    ConsoleManager.WriteLine(String.Format("Exception: {0}", e));
                }
            });


        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        /// <summary>
        /// On a new session this hides the loading indicator and replays App.lastCommand in
        /// GENERALMODE, but only if it is not blank. It is blank once any reply has arrived,
        /// because Receive clears it.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            HideLoading();
            UpdateZensavioIcon(true);
            firstCommandReceive = false;
            if (!string.IsNullOrWhiteSpace(App.lastCommand))
            {
                App.RMode = ReplyMode.GENERALMODE;
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(App.lastCommand.HexStringToSByteArray()));
                }
            }
        }

        /// <summary>
        /// Opens the popup for the menu entry in DaySelection. Day and graphical-activity prints
        /// get the day-selection popup with the oldest and newest dates, and status false for a
        /// full print. Events and faults get the UTC/local-time popup. Any other DaySelection value
        /// opens nothing, and failures while pushing a popup are swallowed.
        /// </summary>
        async Task ShowPrintDialog(bool status)
        {
            try
            {
                switch (DaySelection)
                {
                    case DaySelectionPopupFrom.OnDay:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new DaySelectionPopup(this, TranslateExtension.ProvideValue("print_day"), OldestPrintoutDateLong, NewestPrintoutDateLong, status)).ConfigureAwait(false);
                        break;

                    case DaySelectionPopupFrom.OnEventsAndFaults:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new UTCAndLocalTimePopup(this, TranslateExtension.ProvideValue("events_and_faults1"))).ConfigureAwait(false);
                        break;

                    case DaySelectionPopupFrom.OnGraphicalActivity:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new DaySelectionPopup(this, TranslateExtension.ProvideValue("graphical_activity_setting"), OldestPrintoutDateLong, NewestPrintoutDateLong, status)).ConfigureAwait(false);
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Callback from the UTC/local-time popup. RMode is set to GENERALMODE before anything is
        /// sent, so that Receive handles the reply.
        /// </summary>
        public void GetUTCLocalTimePopupTimePreference(string timePreference)
        {
            try
            {
                App.RMode = ReplyMode.GENERALMODE;

                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                {
                    // On DTCO 3.0+ the command is parked and only a time stamp request goes out.
                    // Receive sends the parked command when the time stamp or session reply
                    // arrives. An empty preference is parked as well, since only the older-DTCO
                    // branch checks for it.
                    commandLocalTime = PrintDriverViewAbstract.Option + timePreference;
                    IsCommandLocalTime = true;
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp));
                    }
                }
                else if (!string.IsNullOrEmpty(timePreference))
                {
                    string command = PrintDriverViewAbstract.Option + timePreference;
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(command.HexStringToSByteArray()));
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Callback from the day-selection popup. It builds the command into PRINT_COMMAND_CREATED,
        /// then either sends it directly or, on DTCO 3.0+, requests a time stamp and lets Receive
        /// send it.
        /// </summary>
        public void GetDaySelectionTimePreference(string timePreference, long selectedPrintoutDateLong)
        {
            try
            {
                string command = string.Empty;

                if (Status == PRINTSTATUS.PRINT)//for full print
                {
                    command = PrintDriverViewAbstract.Option + timePreference;
                    PrintDriverViewAbstract.PRINT_COMMAND_CREATED = command;
                }
                else
                {
                    // Zero means no date was picked, so the default from the print reply, the
                    // newest printout date, is used.
                    if (selectedPrintoutDateLong == 0)
                        selectedPrintoutDateLong = SelectedPrintoutDateLong;

                    // Both bounds are inclusive, so the oldest and newest dates themselves pass.
                    if ((selectedPrintoutDateLong < OldestPrintoutDateLong) || (selectedPrintoutDateLong > NewestPrintoutDateLong))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("selected_date_wrong"));
                    }
                    else
                    {
                        // Converts back to seconds as lowercase hex without padding. For example,
                        // 1600000000000 ms gives "5f5e1000", and values below 0x10000000 s give
                        // fewer than 8 digits.
                        string strSelectedDateHex = ((selectedPrintoutDateLong / 1000).ToString("x", CultureInfo.CurrentCulture));

                        command = PrintDriverViewAbstract.Option + timePreference + strSelectedDateHex;
                        PrintDriverViewAbstract.PRINT_COMMAND_CREATED = command;
                    }
                }
                ConsoleManager.WriteLine("Print Driver command: " + command);
                App.RMode = ReplyMode.GENERALMODE;

                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                {
                    // Position 5 makes Receive take PRINT_COMMAND_CREATED on the time stamp reply,
                    // so that field has to be set before this request goes out.
                    Position = 5;
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp));
                    }
                }
                else
                {
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(command.HexStringToSByteArray()));
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This view model does no polling. It acts only on client callbacks and popup answers.
        /// </summary>
        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
