/*
 * Drives a vehicle-entry remote-control screen over a ZensaVio K-line link. Receive takes each
 * reply on the main thread as a hex string, trims its framing and matches it against known codes
 * in a fixed order; the match decides whether to update the screen, show a message, send the next
 * request or pass the reply to OnBaseReceiveHMI. Time changes run in steps: a session reply leads
 * to a timestamp read, the timestamp reply opens a UTC or local time popup, and the popup calls
 * GetUTCLocalTimePopupTimePreference to send the adjustment. A reply is acted on only while
 * App.RMode is GENERALMODE, and branches that finish a conversation set it to NULL and position to
 * -1.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using ZensavioUtilities = TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.PopupPages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3
{
    /// <summary>
    /// View model for the remote-control entry screen on tachographs below version 3. It listens to
    /// ZensaVio events and runs every reply through one chain of hex comparisons. The fields
    /// position, dialogClicked and calledFrom, together with App.RMode, decide which branch acts on
    /// a reply.
    /// </summary>
    public class EntryVehicleViewModelBelow3 : EntryVehicleViewAbstract, ZensaVioListener, IEntryVehicleUTCLocalTimePopup
    {
        /// <summary>
        /// Set from the popup callback and read when the confirming reply (6EFE07 or 6EF90D)
        /// arrives, to choose between the plus and minus message.
        /// </summary>
        private bool IsPositiveAdjustment;
        /// <summary>
        /// Checked and cleared only when a timestamp reply is handled on version 3.0 or later;
        /// while true, strCommandAdjutment replaces the command picked from position.
        /// </summary>
        private bool commandTimeAdjust;
        private string strCommandAdjutment = string.Empty;
        /// <summary>
        /// Cleared by SessionOpened and set again on every reply; in this class it is only written
        /// to the reply log line.
        /// </summary>
        private bool firstCommandReceive;

        public EntryVehicleViewModelBelow3()
        {
            // Base-class setup, run before the instance is used as a listener.
            InitMe();
        }

        /// <summary>
        /// Busy and ConnectionEstablished take no action; in this class only SessionOpened turns
        /// the status icon on.
        /// </summary>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
            // A failed or lost connection, and a closed session, turn the status icon off without
            // changing App.RMode or position.
            UpdateZensavioIcon(false);
        }

        public void ConnectionLost(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void Error(ZensaVioClient client, TachoGraphApp.DTCOZensaVioLib.SLException.ZensaVioError ex)
        {
            System.Console.WriteLine("Error " + ex.Code.ToString());
            // The error code is logged first, then handling passes to the shared base handler.
            OnBaseError(client, ex);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                // The work is posted to the UI thread because it changes bound properties and
                // opens popups. The outer catch covers only the posting call; failures inside the
                // lambda, including a reply too short for the substrings below, go to the inner
                // catch and are logged.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        firstCommandReceive = true;
                        // Clearing App.lastCommand on every reply means a later SessionOpened
                        // sends 22F903 instead of repeating a command that has been answered.
                        App.lastCommand = string.Empty;
                        var replyData = msg.ToHexString();
                        /**
                  * Removing the FFFF+// length from the response
                */
                        replyData = replyData.Substring(10, replyData.Length - 2 - 10);
                        // Drops the first 10 and the last 2 characters. For a 20-character string,
                        // Substring(10, 8) keeps characters 10 to 17; a string shorter than 12
                        // characters throws.
                        ConsoleManager.WriteLine("RMode : " + App.RMode.ToString() + " ReplyData : " + replyData + " firstCommandReceive " + firstCommandReceive.ToString());
                        replyData = CheckRemoteControlErrorResponse(replyData);

                        // In any other mode the reply is logged and then ignored. The chain below
                        // is order-sensitive: some codes must equal the whole reply, others only
                        // need to appear in it, and the first branch that matches wins.
                        if (App.RMode == ReplyMode.GENERALMODE)
                        {
                            if (StringHelper.EqualsIgnoreCase(replyData, "7E"))
                            {
                                // The resend keeps App.RMode unchanged, so the answer to the
                                // repeated request is handled by this same chain.
                                if (App.SlClient != null)
                                    App.SlClient.Send(App.SlClient.KlineRequest(DTCOZensaVioLib.Resends.CommandResend.command), DTCOZensaVioLib.Resends.CommandResend.priority);
                                return;
                            }
                            else if (replyData.Contains("7101F004"))
                            {
                                // On 3.0 or later the status is read at once. Otherwise the user
                                // must confirm first, and ShowDialog sends the same read with
                                // dialogClicked set.
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(
                                                Utility.HexStringToSByteArray("22F936")),
                                            CommandUtil.PRIORITY_REQUEST);
                                }
                                else
                                {
                                    if (await Utility.ShowMessageOKResult(TranslateExtension.ProvideValue("press_ok")))
                                    {
                                        ShowDialog();
                                    }
                                }
                                return;
                            }
                            else if (replyData.Equals("7101F003"))
                            {
                                // No return is needed: this is an else-if chain, so execution
                                // leaves the handler after resetting the state.
                                position = -1;
                                App.RMode = ReplyMode.NULL;
                            }
                            else if(replyData.Equals("6EFE07"))
                            {
                                position = -1;
                                // The direction saved by GetUTCLocalTimePopupTimePreference picks
                                // the message; the same flag serves the 6EF90D branch.
                                if (IsPositiveAdjustment)
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("utc_time_adjusted_by_plus1"));
                                }
                                else
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("utc_time_adjusted_by_minus1"));
                    
                                }
                                App.RMode = ReplyMode.NULL;
                                return;
                            }
                            else if (replyData.Contains("6EF90D"))
                            {
                                position = -1;
                                if (IsPositiveAdjustment)
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("local_time_adjusted_by_plus30"));
                                }
                                else
                                {
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("local_time_adjusted_by_minus30"));
                                }
                                App.RMode = ReplyMode.NULL;
                                return;
                            }
                            else if (replyData.Contains("62F936"))
                            {
                                /* The status is checked by the character at the 6th index */
                                String status = replyData.Substring(6, 2);
                                // On 4.0 or later, App.IsFerryBegin is flipped before the status
                                // is read when the ferry button started the request. The flag then
                                // tells the next press which way to go: true sends FERRY_TRAIN,
                                // false sends FERRY_TRAIN_END.
                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_4_0 && position == POS_FERRYTRAIN_BUTTON)
                                {
                                    if (App.IsFerryBegin)
                                    {
                                        App.IsFerryBegin = false;
                                    }
                                    else
                                    {
                                        App.IsFerryBegin = true;
                                    }
                                }
                                // Status 00 enables both buttons and offers the begin label. On
                                // 4.0 or later, a true IsFerryBegin shows the begin text together
                                // with the ended toast, because the flag names the next action.
                                if (status.Equals("00"))
                                {
                                    EnableDisableFerryTrain = true;
                                    EnableDisableOutBegin = true;
                                    OutBeginEndText = TranslateExtension.ProvideValue("out_b");
                                    OutBeginEndImageSource = ImageResourceExtension.GetImageSource("ic_entry_out_begin");
                                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                    {
                                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_4_0)
                                        {
                                            if (App.IsFerryBegin)
                                            {
                                                FerryTrainText = TranslateExtension.ProvideValue("ferry_begin");
                                                ConsoleManager.WriteLine("Ferry - Begin");
                                                if (position == POS_FERRYTRAIN_BUTTON)
                                                    Utility.ToastShort(TranslateExtension.ProvideValue("hmi_ferry_train_ended"));

                                            }
                                            else
                                            {
                                                FerryTrainText = TranslateExtension.ProvideValue("ferry_end");
                                                ConsoleManager.WriteLine("Ferry - End");
                                                if (position == POS_FERRYTRAIN_BUTTON)
                                                    Utility.ToastShort(TranslateExtension.ProvideValue("hmi_ferry_train_started_3_0"));
                                            }
                                        }
                                        else if (PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_3_0 && position == POS_FERRYTRAIN_BUTTON)
                                        {
                                            Utility.ToastShort(TranslateExtension.ProvideValue("hmi_ferry_train_started_3_0"));
                                        }

                                        // Only a request started with position 0 gets this toast,
                                        // and only on version 3.0 or later.
                                        if (position == 0)
                                            Utility.ToastShort(TranslateExtension.ProvideValue("hmi_out_end_3_0"));
                                    }
                                }
                                else if (status.Equals("01"))
                                {
                                    // Status 01 shows the end label and disables both buttons, so
                                    // the session branch below sends OUT_OF_SCOPE_END. On 4.0 or
                                    // later it also resets the ferry flag to begin.
                                    EnableDisableOutBegin = false;
                                    EnableDisableFerryTrain = false;
                                    OutBeginEndText = TranslateExtension.ProvideValue("out_e");
                                    OutBeginEndImageSource = ImageResourceExtension.GetImageSource("ic_entry_out_end");
                                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                    {
                                        if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_4_0)
                                        {
                                            App.IsFerryBegin = true;
                                            FerryTrainText = TranslateExtension.ProvideValue("ferry_Train");
                                        }

                                        if (position == 0)
                                            Utility.ToastShort(TranslateExtension.ProvideValue("hmi_out_begin_3_0"));
                                    }
                                }
                                else
                                {
                                    // Any other status value only re-enables the ferry button and
                                    // leaves the labels as they are.
                                    EnableDisableFerryTrain = true;
                                }

                                // Set only by ShowDialog. It is reset here so the stored message
                                // appears once per confirmed entry.
                                if (dialogClicked == 1)
                                {
                                    dialogClicked = 0;
                                    Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_stored"));
                                }

                                position = -1;
                                App.RMode = ReplyMode.NULL;
                                return;
                            }
                            else if (replyData.Equals("5002"))
                            {
                                // -0x02 is the signed form of byte 0xFE, so this sends bytes 22 FE
                                // 04. The reply is handled later by this same handler.
                                if (App.SlClient != null)
                                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -0x02, 0x04 }),
                                        CommandUtil.PRIORITY_REQUEST);
                                return;
                            }
                            else if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_1_WORKING_STATE))
                            {
                                // Characters 6 and 7 hold the state. Value 03 sets the buttons
                                // directly, and the ferry label then depends on whether the
                                // version is at most 3.0. Any other value asks for a status read,
                                // whose reply is handled by the 62F936 branch.
                                if (replyData.Substring(6, 2).Equals("03"))
                                {
                                    App.IsFerryBegin = true;
                                    EnableDisableOutBegin = true;
                                    EnableDisableFerryTrain = true;
                                    OutBeginEndText = TranslateExtension.ProvideValue("out_b");
                                    OutBeginEndImageSource = ImageResourceExtension.GetImageSource("ic_entry_out_begin");
                                    if (PreferencesUtil.DTCOVersion <= DTCOConstants.DTCO_3_0)
                                        FerryTrainText = TranslateExtension.ProvideValue("ferry_Train");
                                    else
                                    {
                                        FerryTrainText = TranslateExtension.ProvideValue("ferry_begin");
                                        ConsoleManager.WriteLine("Ferry - Begin");
                                    }
                                }
                                else
                                {
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(
                                                Utility.HexStringToSByteArray("22F936")),
                                            CommandUtil.PRIORITY_REQUEST);
                                }
                            }
                            else if (replyData.Contains("7F31"))
                            {
                                // Only an exactly 6-character reply is handled, with characters 4
                                // and 5 as the code: 7F3122 selects hmi_entry_22. Codes 35 and 37
                                // share one message, and an unknown code shows none but still
                                // resets the state. A reply of any other length leaves App.RMode
                                // and position unchanged.
                                if (replyData.Length == 6)
                                {
                                    var negativeResponseCode = replyData.Substring(4, 2);
                                    switch (negativeResponseCode)
                                    {
                                        case "13":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_13"));
                                            break;
                                        case "22":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_22"));
                                            break;
                                        case "31":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_31"));
                                            break;
                                        case "35":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                                            break;
                                        case "37":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                                            break;
                                        case "78":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_78"));
                                            break;
                                        case "92":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_92"));
                                            break;
                                        case "93":
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_entry_93"));
                                            break;
                                        default:
                                            break;
                                    }

                                    position = -1;
                                    App.RMode = ReplyMode.NULL;
                                    return;
                                }
                            }
                            else if (replyData.Contains("7F2E"))
                            {
                                Utility.ShowMessage(TranslateExtension.ProvideValue("utc_one_week"));
                                position = -1;
                                App.RMode = ReplyMode.NULL;
                                return;
                            }
                            else
                            {
                                // Stays true when nothing below takes over the reply; the reply is
                                // then passed to the base class with the chosen command, or with
                                // an empty one if none was chosen.
                                bool readRecieveMsg = true;
                                string command = string.Empty;
                                // After a session reply, position picks the follow-up.
                                // Out-of-scope sends begin or end depending on whether the begin
                                // button is enabled. Ferry sends FERRY_TRAIN or, on 4.0 or later,
                                // the end command when IsFerryBegin is false.
                                if (replyData.Contains(ZensavioUtilities.CommandSet.OPENHMI_SESSION_RESPONSE)
                                    || replyData.Contains(ZensavioUtilities.CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                                {
                                    switch (position)
                                    {
                                        case POS_OUTOFSCOPE_BUTTON:

                                            command = COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_BEGIN;
                                            if (!EnableDisableOutBegin)
                                                command = COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_END;
                                            break;
                                        case POS_FERRYTRAIN_BUTTON:
                                            EnableDisableFerryTrain = true;
                                            if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_4_0)
                                            {
                                                if (App.IsFerryBegin)
                                                {
                                                    command = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN;
                                                }
                                                else
                                                {
                                                    command = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN_END;
                                                }
                                            }
                                            else
                                            {
                                                command = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN;
                                            }
                                            break;
                                        // Both time buttons send the same read (bytes 22 F9 0B,
                                        // -0x07 being 0xF9). Clearing readRecieveMsg keeps the
                                        // session reply from reaching the base class, and the
                                        // answer comes back as a timestamp reply.
                                        case POS_UTCTIME_BUTTON:
                                            readRecieveMsg = false;
                                            
                                            if (App.SlClient != null)
                                                App.SlClient.Send(App.SlClient.KlineRequest(
                                                            new sbyte[] { 0x22, -0x07, 0x0B }),
                                                    CommandUtil.PRIORITY_REQUEST);
                                            break;
                                        case POS_LOCALTIME_BUTTON:
                                            readRecieveMsg = false;
                                            if (App.SlClient != null)
                                                App.SlClient.Send(App.SlClient.KlineRequest(
                                                            new sbyte[] { 0x22, -0x07, 0x0B }),
                                                    CommandUtil.PRIORITY_REQUEST);
                                            break;
                                    }
                                }
                                else if (replyData.Contains(ZensavioUtilities.CommandSet.RESPONSE_DTCO_TIMESTAMP))
                                {
                                    // Below 3.0, calledFrom picks the popup: 1 opens the local
                                    // popup with the byte at characters 18 and 19, and 2 opens the
                                    // UTC popup with the whole reply. Any other value opens
                                    // nothing, and the reply is still not passed on.
                                    if (PreferencesUtil.DTCOVersion < DTCOConstants.DTCO_3_0)
                                    {
                                        readRecieveMsg = false;
                                        var ConfigByte = replyData.Substring(18, 2);
                                        currentTimeDtco = DTCOHelper.GetDTCODateTimeExcludeSecsActual(replyData);
                                        if (calledFrom == 1)
                                        {
                                            // Because of ConfigureAwait(false), the rest of the
                                            // handler may run off the UI thread; on these paths it
                                            // only sets local flags before returning.
                                            await Application.Current.MainPage.Navigation.PushPopupAsync(new
                                                VehicleEntryLocalTimePopupview(this, ConfigByte, currentTimeDtco)).ConfigureAwait(false);
                                        }
                                        else if (calledFrom == 2)
                                        {
                                            await Application.Current.MainPage.Navigation.PushPopupAsync(new
                                                VehicleEntryUtcTimePopUpview(this, replyData, currentTimeDtco)).ConfigureAwait(false);
                                        }
                                    }
                                    else
                                    {
                                        // From 3.0 on, position decides instead of calledFrom. The
                                        // time buttons reset position before opening their popup,
                                        // while out-of-scope and ferry build a command the same
                                        // way as the session branch.
                                        switch (position)
                                        {
                                            case POS_OUTOFSCOPE_BUTTON:
                                                command = COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_BEGIN;
                                                if (!EnableDisableOutBegin)
                                                    command = COMMAND_SPECIFIC_CONDITION + OUT_OF_SCOPE_END;
                                                break;
                                            case POS_FERRYTRAIN_BUTTON:
                                                EnableDisableFerryTrain = true;
                                                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_4_0)
                                                {
                                                    if (App.IsFerryBegin)
                                                    {
                                                        command = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN;
                                                    }
                                                    else
                                                    {
                                                        command = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN_END;
                                                    }
                                                }
                                                else
                                                {
                                                    command = COMMAND_SPECIFIC_CONDITION + FERRY_TRAIN;
                                                }
                                                break;
                                            case POS_LOCALTIME_BUTTON:
                                                position = -1;
                                                readRecieveMsg = false;
                                                var configByteLocal = replyData.Substring(18, 2);
                                                currentTimeDtco = DTCOHelper.GetDTCODateTimeExcludeSecsActual(replyData);
                                                await Application.Current.MainPage.Navigation.PushPopupAsync(new
                                                    VehicleEntryLocalTimePopupview(this, configByteLocal, currentTimeDtco)).ConfigureAwait(false);
                                                break;
                                            case POS_UTCTIME_BUTTON:
                                                position = -1;
                                                readRecieveMsg = false;
                                                var configByteUTC = replyData.Substring(18, 2);
                                                currentTimeDtco = DTCOHelper.GetDTCODateTimeExcludeSecsActual(replyData);
                                                await Application.Current.MainPage.Navigation.PushPopupAsync(new
                                                    VehicleEntryUtcTimePopUpview(this, replyData, currentTimeDtco)).ConfigureAwait(false);
                                                break;
                                        }

                                        // Runs after the switch, so a pending time adjustment wins
                                        // over the command chosen by position.
                                        if (commandTimeAdjust)
                                        {
                                            command = strCommandAdjutment;
                                        }
                                        commandTimeAdjust = false;
                                    }
                                }

                                if (readRecieveMsg)
                                {
                                    // The mode is set back to general so that the replies to
                                    // whatever the base class sends next pass the gate at the top.
                                    App.RMode = ReplyMode.GENERALMODE;
                                    OnBaseReceiveHMI(replyData, command);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the handler is logged, and App.RMode and position keep
                        // whatever values they had reached.
                        ConsoleManager.WriteLine(String.Format("Exception: {0}", ex));
                    }
                });
            }
            catch (Exception)
            {
                /**
                 * Some unexpected exception was thrown by the iOS Sdk
                */
            }
        }

        private void ShowDialog()
        {
            try
            {
                // The flag is set before the request is sent, so the 62F936 reply that follows
                // always sees it and shows the stored message.
                dialogClicked = 1;
                if (App.SlClient != null)
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("22f936")), CommandUtil.PRIORITY_REQUEST);
            }
            catch (Exception)
            {
                /**
                * Some unexpected exception was thrown by the iOS Sdk
               */
            }
        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            /**
             * Whenever iOS detects that a session is already open the Session Open event is sent
             * so the default status is marked as Null Which means Either the message consumer
             * didnt pick up the response for the requested command or request is not as per unique
             * identification of each control
            */
            HideLoading();
            // The icon is turned on here, even when the session was already open, and App.RMode is
            // then forced to general so the reply to the request below is handled.
            UpdateZensavioIcon(true);
            firstCommandReceive = false;
            ConsoleManager.WriteLine("Session Opened");
            try
            {
                App.RMode = ReplyMode.GENERALMODE;
                // A pending App.lastCommand, one that Receive has not yet cleared by getting a
                // reply, is sent again; otherwise the 22F903 request is sent. A failure while
                // sending is caught and ignored.
                if (App.lastCommand != string.Empty)
                {
                    if (App.SlClient != null)
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(App.lastCommand)), CommandUtil.PRIORITY_REQUEST);
                } 
                else if (App.SlClient != null)
                    App.SlClient.Send(App.SlClient.KlineRequest(
                            Utility.HexStringToSByteArray("22F903")),
                        CommandUtil.PRIORITY_REQUEST);
            }
            catch (Exception)
            {
                /**
                 * Some unexpected exception was thrown by the iOS Sdk
                */
            }
        }

        /// <summary>
        /// Called back by the time popups, which this class creates with itself as the target. It
        /// saves the direction for the confirmation message and reopens the reply gate before
        /// sending the hex command. Any exception is swallowed without logging, so no message
        /// appears in that case.
        /// </summary>
        public void GetUTCLocalTimePopupTimePreference(String strCommand, Boolean IsPosAdjustment)
        {
            try
            {
                IsPositiveAdjustment = IsPosAdjustment;
                App.RMode = ReplyMode.GENERALMODE;
                if (App.SlClient != null)
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(strCommand)), CommandUtil.PRIORITY_REQUEST);

            }
            catch (Exception)
            {

            }
        }

    }
}
