/*
 * Runs the driver-card pairing exchange as a ZensaVio listener. The pairing command checks for an
 * eight-character token. It then either builds the session-id command from a cached tachograph
 * timestamp or asks the device for one, and each decoded reply in Receive picks the next request.
 * Progress lives in firstCommandReceive, count and the shared App.retryCount, which allows three
 * resends before the session is force-closed with App.IsReconnect set. Terminal replies and
 * exceptions inside Receive end in HandlePairDriverCardNavigation, which may start background
 * polling services and then pops the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Services;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.Views.AppSupport;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.AppSupport
{
    /// <summary>
    /// Pairs the driver card with the tachograph over ZensaVio. Each reply in Receive triggers the
    /// next request: pair client, timestamp, session-id command, session status, open session.
    /// </summary>
    public class PairDriverCardViewModel : BaseViewModel, ZensaVioListener
    {
        /// <summary>
        /// Backs the pairing command's CanExecute, so the button is disabled while a pairing
        /// attempt is in progress.
        /// </summary>
        private bool IsOperationRunning = true;
        private Command startPairingCommand;
        private string token = string.Empty;
        public string Token
        {
            get { return token; }
            // PropertyChanged fires only when the value really changes, so re-assigning the same
            // token does not re-notify the binding.
            set
            {
                if (value != token)
                {
                    token = value;
                    OnPropertyChanged("Token");
                }
            }
        }
        /// <summary>
        /// Hex strings from the caller; they are converted to binary for HMIUtility, and a null
        /// transmittedSid74 is what makes SessionOpened send the pair-client request.
        /// </summary>
        private string transmittedSid74, transmittedSid30;
        /// <summary>
        /// Counts pairing-command replies and accepted "00" status replies. Once it passes 2, no
        /// further status or open-session requests are sent.
        /// </summary>
        int count;
        public string DriverName => PreferencesUtil.DriverName;
        HMIUtility utility;
        private ReplyMode lastMode;
        private ModeTapped mTapped;
        /// <summary>
        /// False until the pair-client reply is seen (or the token path is started), and Receive
        /// uses it to choose between the pair-client retry branch and the session-command branch.
        /// </summary>
        private bool firstCommandReceive;

        /// <summary>
        /// lastMode and mTapped are kept aside and written back to App only when the session status
        /// comes back "10" or "01". Meanwhile App.LastMode is cleared for the duration of pairing.
        /// </summary>
        public PairDriverCardViewModel(ReplyMode lastMode, ModeTapped mTapped, string s1, string s2)
        {
            Token = string.Empty;
            this.lastMode = lastMode;
            this.mTapped = mTapped;
            transmittedSid74 = s1;
            transmittedSid30 = s2;
            App.LastMode = ReplyMode.NULL;
            metaData = SessionMetaData.GetInstance();
            count = 0;
        }

        public ICommand StartPairingCommand
        {
            get
            {
                // The command is created lazily once, and its CanExecute reads IsOperationRunning,
                // so SetOperationRunning toggles it.
                return startPairingCommand ?? (startPairingCommand = new Command(async () =>
                {
                    // Disables the button first; every exit path below re-enables it, either at
                    // once after a validation message or after the one-second delay at the end.
                    SetOperationRunning(StartPairingCommand as Command, false);
                    if (string.IsNullOrWhiteSpace(Token))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("token_null"));
                        SetOperationRunning(StartPairingCommand as Command, true);
                        return;
                    }

                    if (Token.Length > 0)
                    {
                        // Only a token of exactly eight characters starts pairing; any other
                        // non-blank length shows the wrong_token message.
                        if (Token.Length == 8)
                        {
                            // Set here because the token path skips the pair-client step, so
                            // replies go straight to the session-command branch of Receive.
                            firstCommandReceive = true;
                            utility = new HMIUtility(Util.HexToBin(transmittedSid74), Util.HexToBin(transmittedSid30));
                            long curUnixTime = DateTimeHelper.CurrentUnixTimeMillis();
                            // If HMIPerformance still holds a timestamp usable at the current
                            // time, it is sent directly. Otherwise a timestamp request goes out
                            // and the reply reaches VerifyRHMISessionId through Receive.
                            if (HMIPerformance.GetInstance().IsTimeStampUsable(curUnixTime))
                            {
                                VerifyRHMISessionId(true, HMIPerformance.GetInstance().GetTimeStamp());
                            }
                            else
                            {
                                if (App.SlClient != null)
                                    App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp));
                            }
                        }
                        else
                        {
                            Utility.ShowMessage(TranslateExtension.ProvideValue("wrong_token"));
                        }
                    }
                    else
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("token_null"));
                    }

                    // Waits one second before re-enabling, which throttles repeated taps while the
                    // first request is in flight.
                    await Task.Delay(1000);
                    SetOperationRunning(StartPairingCommand as Command, true);
                }, () => { return IsOperationRunning; }));
            }
        }

        public void SetOperationRunning(Command command, Boolean is_running)
        {
            IsOperationRunning = is_running;
            // ChangeCanExecute is marshalled to the main thread so the bound button refreshes even
            // when this runs from a background reply.
            Device.BeginInvokeOnMainThread(() => { command.ChangeCanExecute(); });

        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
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
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            // Before the first pair-client reply, an error only re-registers this listener, up to
            // three times. With retryCount 0, 1 and 2 it retries; at 3 it falls to OnBaseError.
            // After the first reply, every error goes to OnBaseError.
            if (!firstCommandReceive && App.retryCount < 3) //First Command pair hmi client-retry logic
            {
                App.retryCount++;
                if (App.SlClient != null)
                    App.SlClient.AddZensaVioListener(this);
            }
            else
            {
                OnBaseError(client, ex);
            }
        }

        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                string data = msg.ToHexString();
                // Strips the frame around the payload: the first 10 hex characters and the last 2
                // are dropped. A 20-character frame leaves the 8 characters at positions 10 to 17.
                data = data.Substring(10, data.Length - 10 - 2);
                ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + data + " firstCommandReceive " + firstCommandReceive);
                data = CheckRemoteControlErrorResponse(data);
                // Six-character negative replies that contain 7F31 end pairing. 7F3135 also
                // deletes the stored session for the card. Any other 7F31xx value navigates back
                // without a message.
                if (data.Contains("7F31") && data.Length == 6)
                {
                    if (data.EqualsIgnoreCase("7F3135"))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (metaData != null)
                            {
                                await HMISessionDB.DeleteRecordAsync(metaData.CardNumber);
                            }
                        });

                        Utility.ShowMessage(TranslateExtension.ProvideValue("paired_Unsuccessfully"));
                    }
                    else if (data.EqualsIgnoreCase("7F3121"))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("clear_token"));
                    }
                    else if (data.EqualsIgnoreCase("7F3122"))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                    }
                    else if (data.EqualsIgnoreCase("7F3137") || data.EqualsIgnoreCase("7F3131"))
                    {
                        Utility.ShowMessage(TranslateExtension.ProvideValue("general_message"));
                    }
                    HandlePairDriverCardNavigation();
                }
                else
                {
                    // The first pair-client reply resets the retry counter. If the response marker
                    // is not at the start, everything before its first occurrence is cut off so
                    // later offsets line up.
                    if (!firstCommandReceive && data.Contains(CommandSet.RESPONSE_PAIRHMICLIENT))
                    {
                        App.retryCount = 0;
                        firstCommandReceive = true;
                        if (!data.Substring(0, 8).Equals(CommandSet.RESPONSE_PAIRHMICLIENT))
                        {
                            int index = data.IndexOf(CommandSet.RESPONSE_PAIRHMICLIENT);
                            data = data.Substring(index);
                        }
                    }

                    // Still no pair-client reply. The request is resent after a one-second wait
                    // with retryCount at 1, 2 and 3; on the fourth miss the counter resets and the
                    // session is force-closed so the app reconnects.
                    if (!firstCommandReceive)
                    {
                        App.retryCount++;
                        if (App.retryCount > 3)
                        {
                            App.retryCount = 0;
                            App.IsReconnect = true;
                            App.SlClient.ForceCloseSession();
                        }
                        else
                        {
                            ConsoleManager.WriteLine("Wait for 1 sec...");
                            await Task.Delay(1000).ContinueWith(t =>
                            {
                                if (App.SlClient != null)
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)));
                            }).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        // A bare "7E" reply resends the last command stored in CommandResend. It
                        // follows the same three-retry cap as above before the session is
                        // force-closed.
                        if (data.Equals("7E"))
                        {
                            App.retryCount++;
                            if (App.retryCount > 3)
                            {
                                App.retryCount = 0;
                                App.IsReconnect = true;
                                App.SlClient.ForceCloseSession();
                            }
                            else
                            {
                                OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                            }
                        }
                        else
                        {
                            // Any other reply counts as progress, so the retry counter starts
                            // over.
                            App.retryCount = 0;
                            if (data.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
                            {
                                VerifyRHMISessionId(false, data);
                            }
                            else if (data.Contains(CommandSet.RESPONSE_PAIRHMI_COMMAND))
                            {
                                // The session is stored for the card once the pairing command is
                                // acknowledged. ConfigureAwait(true) keeps the continuation on the
                                // captured context before the follow-up request is sent.
                                await HMISessionDB.InsertRecordAsync(
                                    new HMISession
                                    {
                                        CardNumber = metaData.CardNumber,
                                        SessionId = metaData.SessionId,
                                        VRN = metaData.VRN
                                    }).ConfigureAwait(true);

                                count++;
                                // Guards against repeated acknowledgements. Only while count is 1
                                // or 2 does an acknowledgement trigger a status request.
                                if (count <= 2)
                                {
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)));
                                }
                            }
                            else if (data.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                            {
                                // The status is the two hex characters at offset 8 of the payload.
                                var hmi_status = data.Substring(8, 2);
                                // Trace of a "00" status: the acknowledgement sets count to 1 and
                                // requests status; "00" sets count to 2 and opens a session; its
                                // response asks for status again; "00" sets count to 3 and opens
                                // again. A third "00" at count 3 falls to the else branch, which
                                // clears modes and navigates.
                                if (hmi_status.Equals("00") && count <= 2)
                                {
                                    IsPeriodicCardCheck = true;
                                    PreferencesUtil.IsHMISessionEnabled = true;
                                    count++;
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.OPENRHMI_SESSION_REQUEST)));
                                }
                                else
                                {
                                    // "10" and "01" are the only statuses that hand the saved mode
                                    // and tap state back to App. They return early so the mode
                                    // reset below is skipped.
                                    if (hmi_status.Equals("10"))
                                    {
                                        IsPeriodicCardCheck = true;
                                        PreferencesUtil.IsHMISessionEnabled = true;
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("hmi_session_open"));
                                        App.LastMode = this.lastMode;
                                        App.MTapped = this.mTapped;
                                        HandlePairDriverCardNavigation();
                                        return;
                                    }
                                    else if (hmi_status.Equals("01"))
                                    {
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("confirm_hmi_message"));
                                        App.LastMode = this.lastMode;
                                        App.MTapped = this.mTapped;
                                        HandlePairDriverCardNavigation();
                                        return;
                                    }
                                    else if (hmi_status.Equals("2F") || hmi_status.Equals("20") || hmi_status.Equals("21"))
                                    {
                                        PreferencesUtil.IsHMISessionEnabled = false;
                                        if (metaData == null)
                                        {
                                            metaData = SessionMetaData.GetInstance();
                                        }
                                        if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                                        {
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                await HMISessionDB.DeleteRecordAsync(metaData.CardNumber)
                                                                    .ConfigureAwait(true);
                                            });
                                        }

                                        Utility.ShowMessage(TranslateExtension.ProvideValue("session_rejected"));
                                    }
                                    else if (hmi_status.Equals("22"))
                                    {
                                        Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                                    }
                                    App.LastMode = ReplyMode.NULL;
                                    App.MTapped = ModeTapped.NULL;
                                    HandlePairDriverCardNavigation();
                                }
                            }
                            else if (data.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
                            {
                                if (App.SlClient != null)
                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while parsing, such as a payload too short for Substring, abandons
                // pairing and leaves the page.
                App.LastMode = ReplyMode.NULL;
                App.MTapped = ModeTapped.NULL;
                HandlePairDriverCardNavigation();
            }
        }

        public void HandlePairDriverCardNavigation()
        {
            HideLoading();
            // Resets App.nextService, then registers periodic services only if none are running.
            // QUARIREX counting is added for online mode, and warning plus card-check polling for
            // DTCO 2.2 or newer. The aggregator is started only if at least one service was added.
            App.nextService = 0;
            if (!App.IsPeriodicServiceRunning)
            {
                bool isStart = false;
                if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
                {
                    isStart = true;
                    BackgroundAggregatorService.Add<PeriodicCallQUARIREXCounter>(() => new PeriodicCallQUARIREXCounter());
                }

                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                {
                    isStart = true;
                    BackgroundAggregatorService.Add<PeriodicCallWarning>(() => new PeriodicCallWarning());
                    BackgroundAggregatorService.Add<PeriodicCallCardCheck>(() => new PeriodicCallCardCheck());
                }

                if (isStart)
                {
                    ConsoleManager.WriteLine("Background Services started ");
                    BackgroundAggregatorService.StartBackgroundService();
                }
            }

            // Navigation runs on the main thread because this method is reached from ZensaVio
            // reply callbacks.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var totalCount = Application.Current.MainPage.Navigation.NavigationStack.Count;
                if (totalCount <= 0)
                {
                    await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                }
                else if (totalCount > 2)
                {
                    // The page just beneath this one is inspected. For a stack of MainPage,
                    // PairingSmarlinkView and this page (count 3), index 1 is PairingSmarlinkView,
                    // so the app pops to root instead of returning to the connect or pairing
                    // screen. Stacks of one or two pages pop a single page.
                    var desiredPageIndex = totalCount - 2;
                    if (Application.Current.MainPage.Navigation.NavigationStack[desiredPageIndex].GetType() == typeof(ConnectZensavioView) ||
                           Application.Current.MainPage.Navigation.NavigationStack[desiredPageIndex].GetType() == typeof(PairingSmarlinkView))
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopAsync(true);
                    }
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PopAsync(true);
                }
            });
        }

        private void VerifyRHMISessionId(bool isTimeStampPresent, string replyData)
        {
            try
            {
                // The session id comes from the token and is stored on the shared metadata, which
                // the database insert in Receive later reads.
                metaData.SessionId = HMIUtility.GetSessionId(Token);
                string dtco_timestamp;
                // With a cached timestamp the value is appended as given. Otherwise DTCOHelper
                // extracts it from the raw timestamp reply.
                if (isTimeStampPresent)
                {
                    dtco_timestamp = "3101F014" + metaData.CardNumber + replyData;
                }
                else
                {
                    dtco_timestamp = "3101F014" + metaData.CardNumber + DTCOHelper.GetDTCOTimeStamp(replyData);
                }

                // The checksum covers the command plus the session id, but only the command and
                // checksum are sent. A seven-character checksum gets one leading zero, so
                // "1A2B3C4" becomes "01A2B3C4".
                var CS1 = Utility.GetChecksum(dtco_timestamp + metaData.SessionId);
                if (CS1.Length == 7)
                {
                    CS1 = "0" + CS1;
                }

                string cmd = dtco_timestamp + CS1;
                if (App.SlClient != null)
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(cmd)));
            }
            catch (Exception)
            {
                // A failure here clears LastMode and shows a message but does not navigate, so the
                // page stays open for another attempt.
                App.LastMode = ReplyMode.NULL;
                Utility.ShowMessage(TranslateExtension.ProvideValue("paired_Unsuccessfully"));
            }
        }
        public void SessionClosed(ZensaVioClient client)
        {
        }

        public void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine("Session Opened");
            // A new session restarts the exchange. Unless SIDs were handed in, it begins by
            // sending the pair-client request for the stored card number.
            firstCommandReceive = false;
            if (transmittedSid74 == null)
            {
                if (App.SlClient != null)
                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.PAIRHMICLIENT + metaData.CardNumber)));
            }
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
