/*
 * Runs the vehicle printout flow over a ZensaVio connection. Receive decodes each tachograph
 * reply, and the reply to a print request opens a day-selection or UTC/local-time popup or ends
 * the flow with a message. The popup callbacks build the print command from Option, the time
 * preference and, for day prints, the chosen date in hex seconds. On DTCO 3.0 or newer a time
 * stamp request goes first, and Receive passes the stored command on when that reply arrives.
 * Positions 0 to 3 instead select the fixed vehicle print codes 07 to 0A. Replies are handled only
 * in GENERALMODE, and an exception in Receive resets the mode to NULL.
 */
using Plugin.Messaging;
using Plugin.Messaging.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Globalization;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3;
using TachoGraphApp.ViewModels;
using ZensavioUtilities = TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3
{
    /// <summary>
    /// Handles ZensaVio client events and serves as the callback target of both popup types.
    /// Position, Status and the printout dates are not declared here, so they come from
    /// PrintVehicleViewAbstract.
    /// </summary>
    public class PrintVehicleViewModelBelow3 : PrintVehicleViewAbstract, ZensaVioListener, IDaySelectionPopup, IUTCLocalTimePopup
    {
        /// <summary>
        /// Command parked on DTCO 3.0+ until the time stamp reply arrives. IsCommandLocalTime can
        /// be read from outside but is set only in this class.
        /// </summary>
        private string commandLocalTime;
        public bool IsCommandLocalTime { get; private set; }

        /// <summary>
        /// Receive sets this and SessionOpened resets it. In this class it is only written to the
        /// log.
        /// </summary>
        private bool firstCommandReceive;

        public PrintVehicleViewModelBelow3()
        {
            CreateVehicleMenus();
            IsDTCO3AndAbove = DTCOHelper.IsDTCO3AndAbove();
            // CARD_SLOT is fixed at "00" here, and the Position switch in this class does not read
            // it.
            CARD_SLOT = "00";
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

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Runs on the UI thread. The lambda is not async, and ShowPrintDialog is async void
            // and not awaited, so Receive returns before the popup appears.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    firstCommandReceive = true;
                    // Any reply clears App.lastCommand, so SessionOpened replays nothing after the
                    // tachograph has answered.
                    TachoGraphApp.App.lastCommand = String.Empty;
                    string strReplyData = msg.ToHexString();

                    // Strips 5 leading and 1 trailing byte of hex. For example, a 24-character
                    // frame keeps characters 10 to 21. A frame under 12 characters throws and
                    // lands in the catch.
                    strReplyData = strReplyData.Substring(10, strReplyData.Length - 2 - 10);
                    ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + strReplyData + " firstCommandReceive " + firstCommandReceive);
                    strReplyData = CheckRemoteControlErrorResponse(strReplyData);

                    if (App.RMode.Equals(ReplyMode.GENERALMODE))
                    {
                        // A "7E" only triggers the resend, and the resend is skipped if there is
                        // no client. The reply mode and the pending flag are left as they are for
                        // the next answer.
                        if (StringHelper.EqualsIgnoreCase(strReplyData, "7E"))
                        {
                            if (App.SlClient != null)
                            {
                                App.SlClient.Send(App.SlClient.KlineRequest(TachoGraphApp.DTCOZensaVioLib.Resends.CommandResend.command), TachoGraphApp.DTCOZensaVioLib.Resends.CommandResend.priority);
                            }
                        }
                        else if (strReplyData.Contains("7101F01001"))
                        {
                            // This is the answer to the print request. Characters 10-11 hold the
                            // slot code, followed by the oldest (12-19) and newest (20-27)
                            // printout dates in hex seconds.
                            string strCardslot = strReplyData.Substring(10, 2);

                            OldestPrintoutDate = strReplyData.Substring(12, 8);
                            NewestPrintoutDate = strReplyData.Substring(20, 8);

                            // Slot codes 03, 04, 08 and 09 give a full print without day choice.
                            // Any other code is a day print over the reported date range.
                            if (StringHelper.EqualsIgnoreCase(strCardslot, "03")
                                || StringHelper.EqualsIgnoreCase(strCardslot, "04")
                                || StringHelper.EqualsIgnoreCase(strCardslot, "08")
                                || StringHelper.EqualsIgnoreCase(strCardslot, "09"))
                            {
                                Status = PRINTSTATUS.PRINT;
                                PrintVehicleViewAbstract.Option = PrintVehicleViewAbstract.START_PRINT + strCardslot;
                                ShowPrintDialog(false);
                            }
                            else
                            {
                                // Converts hex seconds to milliseconds. For example, 60000000 is
                                // 1610612736 s and is stored as 1610612736000. The newest date is
                                // the default selection.
                                NewestPrintoutDateLong = Convert.ToInt64(NewestPrintoutDate, 16) * 1000;
                                OldestPrintoutDateLong = Convert.ToInt64(OldestPrintoutDate, 16) * 1000;
                                SelectedPrintoutDateLong = NewestPrintoutDateLong;

                                Status = PRINTSTATUS.DAYPRINT;
                                PrintVehicleViewAbstract.Option = PrintVehicleViewAbstract.START_PRINT + strCardslot; 
                                ShowPrintDialog(true);
                            }
                        }
                        else if (strReplyData.Contains("7101F01002"))
                        {
                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_print_started"));
                            // Print accepted. Position -1 selects no further command, and RMode
                            // NULL ends the handling of replies.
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
                            // Only the 6-character negative reply is handled. Any other length
                            // containing 7F31 is neither shown nor passed on.
                            if (strReplyData.Length == 6)
                            {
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
                            // Remaining replies go to OnBaseReceiveHMI with the next command in
                            // news. news stays empty unless the reply is a time stamp,
                            // open-session or session-status response.
                            bool isHmiCommand = true;
                            string news = string.Empty;
                            if (strReplyData.Contains(ZensavioUtilities.CommandSet.RESPONSE_DTCO_TIMESTAMP)
                            || strReplyData.Contains(ZensavioUtilities.CommandSet.OPENHMI_SESSION_RESPONSE)
                                || strReplyData.Contains(ZensavioUtilities.CommandSet.GETRHMISESSIONSTATUS_RESPONSE)
                            )
                            {
                                // Position 0 to 3 map to codes 07, 08, 09 and 0A. Position 5 takes
                                // PRINT_COMMAND_CREATED, and Position 4 or any other value leaves
                                // news empty.
                                switch (Position)
                                {
                                    case 0:
                                        news = PrintVehicleViewAbstract.COMMAND_PRINT + "07";
                                        break;
                                    case 1:
                                        news = PrintVehicleViewAbstract.COMMAND_PRINT + "08";
                                        break;
                                    case 2:
                                        news = PrintVehicleViewAbstract.COMMAND_PRINT + "09";
                                        break;
                                    case 3:
                                        news = PrintVehicleViewAbstract.COMMAND_PRINT + "0A";
                                        break;
                                    case 5:
                                        news = PrintVehicleViewAbstract.PRINT_COMMAND_CREATED;
                                        break;
                                }

                                // A parked UTC/local-time command replaces the one chosen by
                                // Position.
                                if (IsCommandLocalTime)
                                {
                                    news = commandLocalTime;
                                }
                            }

                            // The flag is cleared for every reply that reaches this branch. The
                            // parked command is therefore used only if the next such reply is one
                            // of the three responses above.
                            IsCommandLocalTime = false;

                            if (isHmiCommand)
                                OnBaseReceiveHMI(strReplyData, news);
                        }
                    }

                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine(String.Format("Exception: {0}", e));
                    // After a failure, later replies are ignored until a popup callback sets
                    // GENERALMODE again.
                    TachoGraphApp.App.RMode = ReplyMode.NULL;
                }
            });

        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        /// <summary>
        /// Hides the loading indicator only when there is a command to replay. The command is
        /// replayed in GENERALMODE and is blank once any reply has been received.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(true);
            firstCommandReceive = false;
            if (!string.IsNullOrWhiteSpace(App.lastCommand))
            {
                HideLoading();
                App.RMode = ReplyMode.GENERALMODE;
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(App.lastCommand.HexStringToSByteArray()));
                }
            }
        }

        /// <summary>
        /// Opens the popup for DaySelection. Day and V-diagram prints get the day-selection popup
        /// with the date range and status. Event and technical-data prints get the UTC/local-time
        /// popup. Any other value opens nothing, and this method has no catch of its own.
        /// </summary>
        async void ShowPrintDialog( bool status)
        {
                switch (DaySelection)
                {
                    case DaySelectionPopupFrom.OnDay:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new DaySelectionPopup(this, TranslateExtension.ProvideValue("print_day"), OldestPrintoutDateLong, NewestPrintoutDateLong, status)).ConfigureAwait(false);
                        break;
                    case DaySelectionPopupFrom.OnEvent:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new UTCAndLocalTimePopup(this, TranslateExtension.ProvideValue("event_setting"))).ConfigureAwait(false);
                        break;
                    case DaySelectionPopupFrom.OnTechnicalData:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new UTCAndLocalTimePopup(this, TranslateExtension.ProvideValue("technical_data_setting"))).ConfigureAwait(false);
                        break;
                    case DaySelectionPopupFrom.OnVDiagram:
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new DaySelectionPopup(this, TranslateExtension.ProvideValue("V_Diagram_setting"), OldestPrintoutDateLong, NewestPrintoutDateLong, status)).ConfigureAwait(false);
                        break;
                }
        }

        /// <summary>
        /// Callback from the day-selection popup. It builds PRINT_COMMAND_CREATED, then sends it
        /// directly or, on DTCO 3.0+, requests a time stamp first.
        /// </summary>
        public void GetDaySelectionTimePreference(string timePreference, long selectedPrintoutDateLong)
        {
            try
            {
                string command = string.Empty;


                if (Status == PRINTSTATUS.PRINT)//for full print
                {
                    command = PrintVehicleViewAbstract.Option + timePreference;
                    PrintVehicleViewAbstract.PRINT_COMMAND_CREATED = command;
                }
                else
                {
                    // Zero means no date was picked, so the newest printout date set by Receive is
                    // used.
                    if (selectedPrintoutDateLong == 0)
                        selectedPrintoutDateLong = SelectedPrintoutDateLong;

                    // The range check is inclusive at both ends.
                    if ((selectedPrintoutDateLong < OldestPrintoutDateLong) || (selectedPrintoutDateLong > NewestPrintoutDateLong))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("selected_date_wrong"));
                    }
                    else
                    {
                        // Converts milliseconds to unpadded lowercase hex seconds. For example,
                        // 1610612736000 gives "60000000".
                        string strSelectedDateHex = ((selectedPrintoutDateLong / 1000).ToString("x", CultureInfo.CurrentCulture));

                        command = PrintVehicleViewAbstract.Option + timePreference + strSelectedDateHex;
                        PrintVehicleViewAbstract.PRINT_COMMAND_CREATED = command;
                    }
                }
                ConsoleManager.WriteLine("Print Vehicle command: " + command);
                App.RMode = ReplyMode.GENERALMODE;

                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                {
                    // Position 5 makes Receive send PRINT_COMMAND_CREATED on the time stamp reply,
                    // so the field must be filled before this request.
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
        /// Callback from the UTC/local-time popup. It sets GENERALMODE, then either parks the
        /// command for the time stamp reply on DTCO 3.0+ or sends it at once.
        /// </summary>
        public void GetUTCLocalTimePopupTimePreference(string timePreference)
        {
            try
            {
                App.RMode = ReplyMode.GENERALMODE;
                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                {
                    commandLocalTime = PrintVehicleViewAbstract.Option + timePreference;
                    IsCommandLocalTime = true;
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp));
                    }
                }
                else if (!string.IsNullOrEmpty(timePreference))
                {
                    // On older units an empty preference sends nothing, although RMode has already
                    // been set to GENERALMODE.
                    string command = PrintVehicleViewAbstract.Option + timePreference;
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
        /// This view model does no polling. It works only from client callbacks and popup answers.
        /// </summary>
        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
