/*
 * Drives the card-eject exchange with the tachograph over the ZensaVio link. Receive runs on the
 * main thread, trims the hex reply and, in general reply mode, does one of four things: resends on
 * 7E, sets IsEject and sends request 22F90B on 7101F001, shows an error text on a 7F31 reply, or
 * forwards the data to OnBaseReceiveHMI. When a timestamp or HMI session reply arrives with
 * IsEject set, the eject is treated as finished: the card flags are cleared, the withdrawal time
 * is stored and a message for the DTCO version is shown. Without IsEject, the same kind of reply
 * builds an eject command for the chosen Position instead. Session open and session close both
 * resend App.lastCommand while it is still set.
 */
using System;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using Xamarin.Forms;
using static TachoGraphApp.Utilities.ZensavioUtilities.CommandSet;
using static Xamarin.Forms.Application;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow3
{
    public class EjectCardViewModelBelow3 : EjectCardViewAbstract, ZensaVioListener
    {
        /// <summary>
        /// Set when 7101F001 arrives and cleared when the following timestamp or session reply is
        /// handled; it tells the eject-finished case apart from the command-building case.
        /// </summary>
        bool IsEject;
        public EjectCardViewModelBelow3()
        {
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

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            Console.WriteLine("Error " + ex.Code.ToString());
            OnBaseError(client, ex);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            // Reply handling touches UI state, so it is queued to the main thread and runs after
            // this callback returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Clearing lastCommand on every reply stops the session callbacks from
                    // resending a command that has already been answered.
                    App.lastCommand = string.Empty;
                    string ejectData = msg.ToHexString();
                    // Keeps everything except the first 10 and the last 2 hex characters; for
                    // example, 18 characters leave characters 10 to 15. A reply under 12
                    // characters throws and ends up in the catch below.
                    ejectData = ejectData.Substring(10, ejectData.Length - 2 - 10);
                    ConsoleManager.WriteLine("RMode : " + App.RMode.ToString() + " ReplyData : " + ejectData + " firstCommandReceive " + true.ToString());
                    ejectData = CheckRemoteControlErrorResponse(ejectData);

                    if (App.RMode == ReplyMode.GENERALMODE)
                    {
                        if (StringHelper.EqualsIgnoreCase(ejectData, "7E"))
                        {
                            // Resends the CommandResend command at its stored priority and leaves
                            // RMode in general mode for the next reply.
                            if (App.SlClient != null)
                                App.SlClient.Send(App.SlClient.KlineRequest(TachoGraphApp.DTCOZensaVioLib.Resends.CommandResend.command), TachoGraphApp.DTCOZensaVioLib.Resends.CommandResend.priority);
                        }
                        else if (ejectData.Contains("7101F001"))
                        {
                            // IsEject is set before 22F90B is sent, so the reply to that request
                            // is read further down as the eject being finished.
                            IsEject = true;
                            if (App.SlClient != null)
                                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("22F90B")), 2);
                        }
                        else if (ejectData.Contains("7F31"))
                        {
                            // Only an exact three-byte reply is decoded, and its third byte picks
                            // the text; codes 92 and 93 use the hmi_specific texts instead of
                            // hmi_eject ones. Position and RMode are reset only on this
                            // exact-length path.
                            if (ejectData.Length == 6)
                            {
                                switch (ejectData.Substring(4, 2))
                                {
                                    case "13":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_eject_13"));
                                        break;
                                    case "21":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_eject_21"));
                                        break;
                                    case "22":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_eject_22"));
                                        break;
                                    case "31":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_eject_31"));
                                        break;
                                    case "78":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_eject_78"));
                                        break;
                                    case "92":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_specific_92"));
                                        break;
                                    case "93":
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_specific_93"));
                                        break;
                                    default:
                                        break;
                                }
                                // With Position at -1, a later timestamp or session reply matches
                                // no case below and builds no eject command until a new position
                                // is set.
                                Position = -1;
                                App.RMode = ReplyMode.NULL;
                            }
                        }
                        else
                        {
                            var ejectCmd = string.Empty;
                            bool isToSendToAutomotive = true;
                            // Any of these three CommandSet reply markers starts the step that
                            // either finishes the eject or builds the eject command.
                            if (ejectData.Contains(RESPONSE_DTCO_TIMESTAMP) || ejectData.Contains(GETRHMISESSIONSTATUS_RESPONSE) || ejectData.Contains(OPENHMI_SESSION_RESPONSE))
                            {
                                if (IsEject)
                                {
                                    Position = -1;
                                    IsEject = false;
                                    // The driver-card and periodic-check flags are cleared on
                                    // BaseViewModel, and isToSendToAutomotive is turned off so
                                    // this reply is not forwarded.
                                    BaseViewModel.IsDriverCardAvailable = false;
                                    BaseViewModel.IsPeriodicCardCheck = false;
                                    isToSendToAutomotive = false;
                                    // DTCO 2.2 shows the press-OK prompt and then stores the time,
                                    // while other versions store the time and then show the
                                    // ejecting text. Both read the timestamp from ejectData as
                                    // DateTime ticks and convert it to local time.
                                    if (TachoGraphApp.Utilities.PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_2_2)
                                    {
                                        TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("press_ok_dtco"));
                                        TachoGraphApp.Utilities.PreferencesUtil.LastCardWithdrawalTime = new DateTime(DTCOHelper.GetDTCODateTimeExcludeSecsActual(ejectData)).ToLocalTime();
                                    }
                                    else
                                    {
                                        TachoGraphApp.Utilities.PreferencesUtil.LastCardWithdrawalTime = new DateTime(DTCOHelper.GetDTCODateTimeExcludeSecsActual(ejectData)).ToLocalTime();
                                        TachoGraphApp.Utilities.Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_ejecting_card_3_0"));
                                    }
                                    App.RMode = ReplyMode.NULL;
                                }
                                else
                                {
                                    // The slot code appended after the command, slot, country and
                                    // region parts is "00" for Position 1, "02" for 2 and "01" for
                                    // 3; for example, Position 3 ends the command in 01. Any other
                                    // Position, such as -1, leaves ejectCmd empty.
                                    switch (Position)
                                    {
                                        case 1:
                                            string position1 = "00";
                                            ejectCmd = ejectCmd + CARD_EJECT_COMMAND + CARD_SLOT + PLACE_COUNTRY + PLACE_REGION + position1;
                                            break;
                                        case 2:
                                            string position2 = "02";
                                            ejectCmd = ejectCmd + CARD_EJECT_COMMAND + CARD_SLOT + PLACE_COUNTRY + PLACE_REGION + position2;
                                            break;
                                        case 3:
                                            string position3 = "01";
                                            ejectCmd = ejectCmd + CARD_EJECT_COMMAND + CARD_SLOT + PLACE_COUNTRY + PLACE_REGION + position3;
                                            break;
                                    }
                                }
                            }
                            // Every reply except the eject-finished one reaches OnBaseReceiveHMI,
                            // with ejectCmd empty unless a Position case above filled it.
                            if (isToSendToAutomotive)
                            {
                                OnBaseReceiveHMI(ejectData, ejectCmd);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // On failure the loader is hidden and RMode drops to NULL, so later replies
                    // are ignored until general mode is set again.
                    HideLoading();
                    App.RMode = ReplyMode.NULL;
                    ConsoleManager.WriteLine(string.Format("Exception: {0}", exception));
                }
            });
        }

        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
            HideLoading();
            // On close, a still-set lastCommand is resent at priority 2 without changing RMode;
            // SessionOpened also switches to general mode before it resends.
            if (App.lastCommand != string.Empty && App.SlClient != null)
            {
                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(App.lastCommand)), 2);
            }
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(true);
            HideLoading();
            if (App.lastCommand != string.Empty)
            {
                App.RMode = ReplyMode.GENERALMODE;
                if (App.SlClient != null)
                {
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(App.lastCommand)), 2);
                }
            }
        }

        /// <summary>
        /// Both fetching overrides have empty bodies, so calls to them do nothing for this view
        /// model.
        /// </summary>
        public override void StartFetching()
        {

        }

        public override void StopFetching()
        {

        }
    }
}
