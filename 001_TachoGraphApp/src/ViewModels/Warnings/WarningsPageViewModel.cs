/*
 * Drives the acknowledge-all-warnings flow for the warnings page over the ZensaVio tachograph
 * link. The command asks for confirmation, sets IsWarningAck and registers this view model as
 * listener. SessionOpened then remembers the shared reply mode, switches it to WARNING and sends
 * an initial card identification or 3101F002 request. Receive strips each reply and retries that
 * first request until it is answered. After that it resends on 7E replies and otherwise hands
 * replies to WarningReceiveRHMI, which walks card, remote HMI session and timestamp responses. The
 * exits restore the saved reply mode, and most also pop the page on the main thread.
 */
using System;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib.Listener;

using System.Windows.Input;
using Xamarin.Forms;
using TachoGraphApp.Localisation;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.Utilities;
using static TachoGraphApp.Utilities.CommandCreator;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using System.Linq;
using static TachoGraphApp.Utilities.DateTimeHelper;

namespace TachoGraphApp.ViewModels.Warnings
{
    public class WarningsPageViewModel : BaseViewModel, ZensaVioListener, DeliverCommand
    {
        String replyData;
        /// <summary>
        /// Set once the user confirms; SessionOpened starts the request sequence only while it is
        /// true, and it is cleared again whenever the flow gives up or finishes.
        /// </summary>
        bool IsWarningAck;
        private bool IsCommandEnabled = true;
        /// <summary>
        /// Whether the reply to the initial request from SessionOpened has arrived; until then
        /// Receive treats every reply as a failed first attempt and resends that request.
        /// </summary>
        bool firstCommandReceive = false;
        public WarningsPageViewModel()
        {
            App.veiwModelNumber = 11;
            metaData = SessionMetaData.GetInstance();
        }
        public ICommand AcknowledgeWarningsCommand
        {
            get
            {
                return new Command(async (command) =>
                {
                    try
                    {
                        StopFetching();
                        var result = await Utility.UserAction(TranslateExtension.ProvideValue("acknowledgeall_title"), TranslateExtension.ProvideValue("ack_confirm"), TranslateExtension.ProvideValue("ok"), TranslateExtension.ProvideValue("cancel")).ConfigureAwait(true);

                        // On cancel nothing is registered, but the command is still re-enabled
                        // after the same two-second pause.
                        if (result)
                        {
                            ShowLoading();
                            IsWarningAck = true;
                            // Registers this object so the client's session and reply callbacks
                            // reach it.
                            App.SlClient.AddZensaVioListener(this);
                        }
                        await Task.Delay(2000).ConfigureAwait(true);
                        EnableCommand(true);
                    }
                    catch (Exception)
                    {
                        // Failures in the dialog or the registration, such as a null App.SlClient,
                        // still re-enable the command after two seconds.
                        await Task.Delay(2000).ConfigureAwait(true);
                        EnableCommand(true);
                    }
                });
            }
        }
        /// <summary>
        /// Stores the flag and raises CanExecuteChanged on the UI thread, where bound buttons are
        /// refreshed.
        /// </summary>
        void EnableCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                (AcknowledgeWarningsCommand as Command).ChangeCanExecute();
            });
        }



        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
        }
        /// <summary>
        /// Called through DeliverCommand with a finished hex command, which is converted to bytes
        /// and sent as a K-line request; without a client it is dropped.
        /// </summary>
        public void CommandCreated(string finalCommand)
        {
            if(App.SlClient != null)
            {
                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(finalCommand)));
            }
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
        }

        public void ConnectionLost(ZensaVioClient client)
        {
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            HideLoading();
            ConsoleManager.WriteLine(String.Format("Error - {0}", ex.Code));
            OnBaseError(client, ex);
        }

        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                // Trims the framing from the hex reply by dropping the first 10 and last 2
                // characters, so a 20-character reply keeps characters 10 to 17; a reply shorter
                // than 12 characters throws and lands in the catch below.
                replyData = msg.ToHexString();
                replyData = replyData.Substring(10, replyData.Length - 2 - 10);
                ConsoleManager.WriteLine("ReplyData : " + replyData+ "firstCommandReceive " + firstCommandReceive);
                // Replies that arrive while another screen owns the shared reply mode are ignored
                // here.
                if (App.RMode != ReplyMode.WARNING)
                {
                    return;
                }
                replyData = CheckRemoteControlErrorResponse(replyData);
                // To count as the first reply, DTCO 3 and above need the card identification
                // response at positions 2 to 5, while older units need 7101F002 anywhere; either
                // one resets the retry count.
                if (!firstCommandReceive && PreferencesUtil.DTCOVersion >= Utilities.DTCOUtilities.DTCOConstants.DTCO_2_2)
                {
                    if (Utilities.DTCOUtilities.DTCOHelper.IsDTCO3AndAbove())
                    {
                        if (replyData.Contains(Utilities.DTCOUtilities.DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1) && replyData.Length >= 6 && replyData.Substring(2, 4).Equals(Utilities.DTCOUtilities.DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1))
                        {
                            App.retryCount = 0;
                            firstCommandReceive = true;
                        }   
                    }
                    else if (replyData.Contains("7101F002"))
                    {
                        App.retryCount = 0;
                        firstCommandReceive = true;
                    }
                }

                if (!firstCommandReceive)
                {
                    // With the count starting at 0, the first request is resent after a one-second
                    // wait at counts 0 to 3, four resends in all; the next unanswered reply ends
                    // the flow.
                    if (App.retryCount <= 3)
                    {
                        App.retryCount++;
                        ConsoleManager.WriteLine("Resending Command - firstCommandReceive "+ firstCommandReceive);

                        ConsoleManager.WriteLine("Wait for 1 sec");
                        // The resend runs in a continuation after the delay and repeats the same
                        // version check as SessionOpened, so nothing is sent if the client has
                        // gone.
                        await Task.Delay(1000).ContinueWith(t =>
                        {
                            ConsoleManager.WriteLine("Send Session open command");
                            if (App.SlClient != null && PreferencesUtil.DTCOVersion >= Utilities.DTCOUtilities.DTCOConstants.DTCO_2_2)
                            {
                                if (Utilities.DTCOUtilities.DTCOHelper.IsDTCO3AndAbove())
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(Utilities.DTCOUtilities.DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)));
                                }
                                else
                                {
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3101F002")));
                                }
                            }
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        // Giving up clears the flow, restores the previous reply mode, marks a
                        // reconnect and force-closes the session without popping the page.
                        HideLoading();
                        IsWarningAck = false;
                        App.RMode = App.LastMode;
                        App.LastMode = ReplyMode.NULL;
                        App.retryCount = 0;
                        App.IsReconnect = true;
                        App.SlClient.ForceCloseSession();
                        return;
                    }
                }
                else
                {
                    // On a 7E reply the command stored in CommandResend is sent again; from a
                    // count of 0 that allows three resends before the fourth 7E ends the flow as
                    // above.
                    if (replyData.Equals("7E"))
                    {
                        App.retryCount++;
                        if (App.retryCount > 3)
                        {
                            HideLoading();
                            App.retryCount = 0;
                            App.IsReconnect = true;
                            IsWarningAck = false;
                            App.RMode = App.LastMode;
                            App.LastMode = ReplyMode.NULL;
                            App.SlClient.ForceCloseSession();
                            return;
                        }
                        OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                        return;
                    }
                    else
                    {
                        App.retryCount = 0;
                        // 7101F002 is treated as the final reply: loading stops and, during an
                        // acknowledge, the reply mode is restored and the page is popped.
                        if (replyData.Contains("7101F002"))
                        {
                            HideLoading();
                            if (IsWarningAck)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    IsWarningAck = false;
                                    App.RMode = App.LastMode;
                                    App.LastMode = ReplyMode.NULL;
                                    await Application.Current.MainPage.Navigation.PopAsync(true).ConfigureAwait(false);
                                });
                            }
                        }
                        else
                        {
                            // The follow-up command stays empty unless the reply is a DTCO
                            // timestamp or an open HMI session response; in those cases 3101F002
                            // is passed on to be formed with a timestamp.
                            var command = string.Empty;
                            if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP) || replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
                            {
                                command = "3101F002";
                            }
                            WarningReceiveRHMI(replyData, command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in handling the reply hides loading and, only during an acknowledge,
                // restores the reply mode and leaves the page; the retry count is left as it is.
                ConsoleManager.WriteLine("Exception msg - " + ex.Message);
                HideLoading();
                if (IsWarningAck)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsWarningAck = false;
                        App.RMode = App.LastMode;
                        App.LastMode = ReplyMode.NULL;
                        await Application.Current.MainPage.Navigation.PopAsync(true).ConfigureAwait(false);
                    });
                }
            }
        }

        public void SessionClosed(ZensaVioClient client)
        {   
            UpdateZensavioIcon(false);
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            // The icon is updated on every session open, but requests are sent only when an
            // acknowledge is pending.
            UpdateZensavioIcon(true);
            ConsoleManager.WriteLine("IsWarningAck - " + IsWarningAck);
            if (IsWarningAck)
            {
                // Resets the first-reply flag so the retry logic in Receive applies to this
                // session, and saves the current reply mode before taking it over.
                firstCommandReceive = false;
                App.LastMode = App.RMode;
                App.RMode = ReplyMode.WARNING;
                if (App.SlClient != null && PreferencesUtil.DTCOVersion >= Utilities.DTCOUtilities.DTCOConstants.DTCO_2_2)
                {
                    if (Utilities.DTCOUtilities.DTCOHelper.IsDTCO3AndAbove())
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(Utilities.DTCOUtilities.DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)));
                    }
                    else
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3101F002")));
                    }
                }
            }
        }
        void WarningReceiveRHMI(string replyData, String command)
        {
            if (metaData == null) metaData = SessionMetaData.GetInstance();

            // Dispatches on the reply content in this order, so a reply containing several markers
            // is handled by the first match.
            if (replyData.Contains(CommandSet.NO_CARD_INSERTED))
            {
                BaseViewModel.IsDriverCardAvailable = false;
                BaseViewModel.IsPeriodicCardCheck = false;
                ChangeListner();
            }
            else if (replyData.Contains(CommandSet.RESPONSE_CARD_NO))
            {
                // Stores the 36 characters after the first 6 as the card number; this needs a
                // reply of at least 42 characters, otherwise the catch in Receive ends the flow.
                metaData.CardNumber = replyData.Substring(6, 36);
                IsDriverCardAvailable = true;
                if (PreferencesUtil.IsHMISessionEnabled)
                {
                    if (App.SlClient != null)
                    {
                        // With HMI sessions enabled the flow continues by asking for the remote
                        // HMI session status, whose reply comes back through Receive into
                        // HandleRHMIstatusResponse.
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)));
                    }
                }
                else
                {
                    ChangeListner();
                }
            }
            else if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
            {
                HandleRHMIstatusResponse(replyData, command);
            }
            else if (replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
            {
                // A usable cached HMI timestamp lets the command be formed at once; otherwise the
                // DTCO timestamp is requested and its reply takes the next branch.
                if (HMIPerformance.GetInstance().IsTimeStampUsable(CurrentUnixTimeMillis()))
                {
                    FormCommand(command,
                        true, HMIPerformance.GetInstance().GetTimeStamp());
                }
                else
                {
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp));
                    }
                }
            }
            else if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
            {
                // Here the reply text is passed in place of the cached timestamp, with the flag
                // set to false.
                FormCommand(command,
                    false, replyData);
            }
            else
            {
                // 7F2222, compared case-insensitively, is taken to mean no driver card, so both
                // card flags are cleared before the flow ends.
                if (StringHelper.EqualsIgnoreCase(replyData, "7F2222"))
                {
                    BaseViewModel.IsDriverCardAvailable = false;
                    BaseViewModel.IsPeriodicCardCheck = false;
                }
                ChangeListner();
            }
        }

        /// <summary>
        /// Stops the acknowledge flow, restores the previous reply mode and leaves the page on the
        /// main thread.
        /// </summary>
        private void ChangeListner()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsWarningAck = false;
                App.RMode = App.LastMode;
                App.LastMode = ReplyMode.NULL;
                await Application.Current.MainPage.Navigation.PopAsync(true).ConfigureAwait(false);
            });
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
