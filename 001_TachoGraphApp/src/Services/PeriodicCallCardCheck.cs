/*
 * Runs a driver-card check over the ZensaVio client, either every 30 seconds through StartJob or
 * once through the int constructor. Both paths set App's background-listener flags and register
 * this object as a listener. SessionOpened then sends the driver card number request, and Receive
 * treats each reply as one step of a state machine. Until a first card reply arrives it is in a
 * handshake phase. After that it branches on reply content into manual-entry prompts, pings, RHMI
 * session handling and timestamp requests. Most state is shared through static App fields. Every
 * path that ends a cycle goes through ChangeListner, which clears those flags and restores the
 * previous listener and reply mode.
 */
using System;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Forms;

namespace TachoGraphApp.Services
{
    public class PeriodicCallCardCheck : BaseViewModel, IPeriodicTask, ZensaVioListener, IConfirmManualEntry
    {
        /// <summary>
        /// Shared by all instances because it is static. It holds 0 to 3 and is set just before a
        /// command is sent, so that when a timestamp or session reply arrives, Receive can map 1, 2
        /// or 3 back to the matching "3103F00001/02/03 00" command. Receive then resets it to 0.
        /// </summary>
        private static int commandStatus = 0;
        /// <summary>
        /// Set while the manual-entry yes/no dialog is open, so a second matching reply does not
        /// queue a second dialog.
        /// </summary>
        private bool IsManualEntryResponded;
        /// <summary>
        /// False until a reply containing RESPONSE_DRIVER_CARD with at least 6 characters arrives.
        /// It switches Receive between the handshake phase and the main dispatch. SessionOpened
        /// resets it for each new session.
        /// </summary>
        private bool firstCommandReceive = false;
        private const int SECONDS = 30;
        /// <summary>
        /// Holds the reply that triggered the manual-entry prompt, which is later handed to
        /// ManualEntryView. ReloadRemoteControlUI clears it.
        /// </summary>
        private string manualEntryRep = string.Empty;

        /// <summary>
        /// Defines the <see cref="Interval" />
        /// </summary>
        public TimeSpan Interval { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodicCallCardCheck"/> class.
        /// </summary>
        /// <param name="v">The v<see cref="int"/></param>
        public PeriodicCallCardCheck(int v)
        {
            // The one-time form registers as a listener at once and never sets Interval.
            // ChangeListner later sets App.nextService back to 0.
            App.nextService = v;
            StartOneTimeJob();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodicCallCardCheck"/> class.
        /// </summary>
        public PeriodicCallCardCheck()
        {
            // The periodic form only sets the 30-second Interval; registration happens later in
            // StartJob.
            Interval = TimeSpan.FromSeconds(SECONDS);
        }

        /// <summary>
        /// The Busy
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        /// <param name="msg">The msg<see cref="ZensaVioMessage"/></param>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine("Busy");
        }

        /// <summary>
        /// The ConnectionEstablished
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        public void ConnectionEstablished(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionEstablished");
        }

        /// <summary>
        /// The ConnectionFailed
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        public void ConnectionFailed(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionFailed");
        }

        /// <summary>
        /// The ConnectionLost
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        public void ConnectionLost(ZensaVioClient client)
        {
            ConsoleManager.WriteLine("ConnectionLost");
        }

        /// <summary>
        /// The Error
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        /// <param name="ex">The ex<see cref="ZensaVioError"/></param>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            ConsoleManager.WriteLine("Error " + ex.Code);
            // App.retryCount is a static counter shared with Receive, so errors and bad replies
            // count against the same limit. From 0, the first three errors retry and the fourth
            // calls OnBaseError.
            if (!firstCommandReceive)
            {
                App.retryCount++;
                if (App.retryCount <= 3)
                {
                    // Before any card reply, a retry raises the background-listener flags again
                    // and re-registers this listener.
                    App.IsBglistner = true;
                    App.OnStartBglistner = true;
                    if (App.SlClient != null)
                        App.SlClient.AddZensaVioListener(this);
                }
                else
                    OnBaseError(client, ex);
            }
            else
            {
                // After the handshake, an error is only retried while the pinger is running, by
                // sending the ping again. Otherwise it goes straight to OnBaseError.
                if (App.IsPingerRunning)
                {
                    App.retryCount++;
                    if (App.retryCount <= 3)
                        SendManualPingCommand();
                    else
                        OnBaseError(client, ex);
                }
                else
                {
                    OnBaseError(client, ex);
                }
            }
        }

        /// <summary>
        /// The Receive
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        /// <param name="msg">The msg<see cref="ZensaVioMessage"/></param>
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                var replyData = msg.ToHexString();
                // Drops the first 10 and the last 2 hex characters of the message. For example, a
                // 30-character hex string keeps the 18 characters from index 10 through 27.
                replyData = replyData.Substring(10, replyData.Length - 10 - 2);
                ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + replyData + " firstCommandReceive " + firstCommandReceive);

                // Any reply mode other than NULL means another handler owns the replies, so this
                // listener ignores them. SessionOpened clears the mode before restarting.
                if (App.RMode != ReplyMode.NULL)
                    return;

                replyData = CheckRemoteControlErrorResponse(replyData);

                if (!firstCommandReceive)
                {
                    if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD))
                    {
                        if (replyData.Length >= 6)
                        {
                            if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD))
                            {
                                // Cuts everything before "62F916" so that later substring offsets
                                // are counted from that marker.
                                var index = replyData.IndexOf("62F916");
                                replyData = replyData.Substring(index);
                            }

                            App.retryCount = 0;
                            firstCommandReceive = true;
                        }
                    }
                    else if (replyData.Equals("7F2222"))
                    {
                        IsDriverCardAvailable = false;
                        IsPeriodicCardCheck = false;
                        ChangeListner();
                        return;
                    }
                }

                // Still in the handshake: up to three tries re-send the card number request after
                // 1 second. ContinueWith runs RestartSession on a pool thread, not the UI thread.
                if (!firstCommandReceive)
                {
                    App.retryCount++;
                    if (App.retryCount <= 3)
                    {
                        ConsoleManager.WriteLine("Wait for 1 sec...");
                        await Task.Delay(1000).ContinueWith(t =>
                        {
                            ConsoleManager.WriteLine("Send Session open command");
                            RestartSession();
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        App.retryCount = 0;
                        // After three failed tries, "7E" forces the session closed with
                        // IsReconnect set. Any other reply just ends the cycle.
                        if (replyData.Equals("7E"))
                        {
                            App.IsReconnect = true;
                            if (App.SlClient != null)
                                App.SlClient.ForceCloseSession();
                        }
                        else
                        {
                            ChangeListner();
                        }
                    }
                }
                else
                {
                    // After the handshake, "7E" replays the command stored in CommandResend up to
                    // three times. The fourth "7E" resets the counter and forces the session
                    // closed.
                    if (replyData.Equals("7E"))
                    {
                        App.retryCount++;
                        if (App.retryCount > 3)
                        {
                            App.retryCount = 0;
                            App.IsReconnect = true;
                            if (App.SlClient != null)
                                App.SlClient.ForceCloseSession();
                        }
                        else
                        {
                            OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                        }
                    }
                    else
                    {
                        // Any reply other than "7E" counts as progress and clears the shared retry
                        // count.
                        App.retryCount = 0;
                        if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD))
                        {
                            IsDriverCardAvailable = true;
                            // The card number is stored even on a periodic check. Only a
                            // non-periodic check goes on to request identification, and which
                            // request is sent depends on the DTCO version.
                            PreferencesUtil.DriverCardNumber = DTCOHelper.ReturnCardNumber(replyData);
                            if (!IsPeriodicCardCheck)
                            {
                                if (PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_2_2)
                                {
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F0000300")), ZensaVioSubtype.Control);
                                }
                                else if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                                {
                                    // Presets status 2, so a later timestamp or session reply in
                                    // the else branch below maps to "3103F0000200".
                                    commandStatus = 2;
                                    if (App.SlClient != null)
                                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)), ZensaVioSubtype.Control);
                                }
                            }
                            else
                            {
                                ChangeListner();
                                return;
                            }
                        }
                        else if (replyData.Contains("7F3124"))
                        {
                            if (App.SlClient != null)
                                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F0000200")), ZensaVioSubtype.Control);
                        }
                        else if (replyData.Contains("7103F00002"))
                        {
                            // In online mode, a card that does not match the logged-in user shows
                            // a toast comparing both names and cards, then ends the cycle.
                            if (PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE && !App.UserInfo.ValidateUserCard())
                            {
                                Utility.ToastLong(string.Format(TranslateExtension.ProvideValue("manual_entry_validation_toast"), PreferencesUtil.DriverName, PreferencesUtil.DriverCardNumber, App.UserInfo.DriverName, App.UserInfo.GetFirstCard()));
                                ChangeListner();
                                return;
                            }

                            if (App.RMode == ReplyMode.MANMODE)
                            {
                                ChangeListner();
                                return;
                            }

                            if (PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_2_2)
                            {
                                App.IsPingerRunning = true;
                                App.lastCommand = string.Empty;
                                App.MTapped = ModeTapped.NULL;
                                manualEntryRep = replyData;

                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    if (!IsManualEntryResponded)
                                    {
                                        IsManualEntryResponded = true;
                                        // AskMeLater is true only while this dialog awaits an
                                        // answer. The DTCO 3.0 branch below does not touch it.
                                        App.AskMeLater = true;
                                        if (await Utility.UserAction(string.Empty, TranslateExtension.ProvideValue("auto_manual_entry_mode"), TranslateExtension.ProvideValue("yes"), TranslateExtension.ProvideValue("no")))
                                        {
                                            App.AskMeLater = false;
                                            ConsoleManager.WriteLine("Waiting for .5 sec..");
                                            await Task.Delay(500).ConfigureAwait(true);
                                            // "Yes" clears the flags and sends one more ping with
                                            // the pinger off. If its reply contains "7103F00001",
                                            // that reply reaches the navigation branch below
                                            // instead of pinging again.
                                            IsManualEntryResponded = false;
                                            App.IsPingerRunning = false;
                                            SendManualPingCommand();
                                        }
                                        else
                                        {
                                            App.AskMeLater = false;
                                            IsManualEntryResponded = false;
                                            App.IsPingerRunning = false;
                                            // "No" marks the check as periodic and ends the cycle.
                                            IsPeriodicCardCheck = true;
                                            ChangeListner();
                                        }
                                    }
                                });
                                if (App.IsPingerRunning)
                                    SendManualPingCommand();
                            }
                            else if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0 && replyData.Substring(10, 2) == "10")
                            {
                                App.IsPingerRunning = true;
                                App.lastCommand = string.Empty;
                                App.MTapped = ModeTapped.NULL;
                                manualEntryRep = replyData;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    if (!IsManualEntryResponded)
                                    {
                                        IsManualEntryResponded = true;
                                        if (await Utility.UserAction(string.Empty, TranslateExtension.ProvideValue("auto_manual_entry_mode"), TranslateExtension.ProvideValue("yes"), TranslateExtension.ProvideValue("no")))
                                        {
                                            ConsoleManager.WriteLine("Waiting for 1 sec..");
                                            await Task.Delay(500).ConfigureAwait(true);
                                            IsManualEntryResponded = false;
                                            App.IsPingerRunning = false;
                                            SendManualPingCommand();
                                        }
                                        else
                                        {
                                            IsManualEntryResponded = false;
                                            App.IsPingerRunning = false;
                                            IsPeriodicCardCheck = true;
                                            ChangeListner();
                                        }
                                    }
                                });
                                // Same ping-while-prompting pattern as the DTCO 2.2 branch above.
                                if (App.IsPingerRunning)
                                    SendManualPingCommand();
                            }
                        }
                        else if (replyData.Contains("7103F00001"))
                        {
                            if (App.RMode == ReplyMode.MANMODE)
                            {
                                ChangeListner();
                                return;
                            }

                            // While the pinger runs, this reply only keeps the ping loop going.
                            // Once it stops, the manual entry screen opens.
                            if (App.IsPingerRunning)
                            {
                                SendManualPingCommand();
                            }
                            else
                            {
                                // Clears the background flags without calling ChangeListner, so
                                // the listener stays registered while the manual entry screen is
                                // shown. It sets veiwModelNumber to 3 and IsPeriodicCardCheck to
                                // true.
                                App.IsBglistner = false;
                                App.IsCardCheckRunning = false;
                                App.veiwModelNumber = 3;
                                IsPeriodicCardCheck = true;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    // Default split records are deleted before the view is pushed.
                                    // The view receives this object, as IConfirmManualEntry,
                                    // together with the stored reply.
                                    await ManualEntryDB.DeleteDefaultSplitRecordsAsync();
                                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ManualEntryView(this, manualEntryRep), true);
                                });
                            }
                        }
                        else
                        {
                            var responseStatus = string.Empty;
                            // After the handshake, this "7E" only ends the cycle. The earlier "7E"
                            // test in this branch already handled exact matches, so this check is
                            // reached only for other content.
                            if (replyData.Equals("7E"))
                            {
                                ChangeListner();
                                return;
                            }
                            else if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP) || replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE) || replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                            {
                                // Maps the pending status to its command string. A status of 0, or
                                // any value outside 1 to 3, leaves responseStatus empty.
                                App.retryCount = 0;
                                switch (commandStatus)
                                {
                                    case 1:
                                        responseStatus = "3103F0000100";
                                        break;
                                    case 2:
                                        responseStatus = "3103F0000200";
                                        break;
                                    case 3:
                                        responseStatus = "3103F0000300";
                                        break;
                                }

                                commandStatus = 0;
                            }

                            // Every reply not matched above ends up here, with responseStatus
                            // empty unless it was one of the three response kinds listed.
                            CardReceiveRHMI(replyData, responseStatus);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the handling above, for example a substring past the end of a
                // short reply, ends the cycle through ChangeListner. Because the method is async
                // void, nothing is returned to the caller.
                ConsoleManager.WriteLine("Exception : " + e.Message);
                ChangeListner();
            }
        }

        /// <summary>
        /// The SessionClosed
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        public void SessionClosed(ZensaVioClient client)
        {
        }

        /// <summary>
        /// The SessionOpened
        /// </summary>
        /// <param name="client">The client<see cref="ZensaVioClient"/></param>
        /// <param name="id">The id<see cref="int"/></param>
        public async void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine("SessionOpened for DTCO : " + PreferencesUtil.DTCOVersion);

            // When another reply mode is active, it waits 5 seconds, saves that mode in LastMode
            // and clears it. ChangeListner later restores it from LastMode.
            if (App.RMode != ReplyMode.NULL)
            {
                await Task.Delay(5000).ContinueWith(t =>
                {
                    App.LastMode = App.RMode;
                    App.RMode = ReplyMode.NULL;
                    firstCommandReceive = false;

                    RestartSession();
                }).ConfigureAwait(false);
            }
            else
            {
                // Both branches reset firstCommandReceive, so each new session starts with the
                // handshake again.
                await Task.Delay(1000);
                firstCommandReceive = false;
                RestartSession();
            }
        }

        private void RestartSession()
        {
            if (App.SlClient == null)
                return;

            // Marks service 3 as current. ChangeListner sets it back to 0.
            App.currService = 3;

            // Its reply drives the handshake phase of Receive.
            App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), ZensaVioSubtype.Control);
        }

        /// <summary>
        /// StartFetching
        /// </summary>
        public override void StartFetching()
        {
        }

        /// <summary>
        /// The StartJob
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/></returns>
        public async Task<bool> StartJob()
        {
            try
            {
                // Every exit returns true, so the result never reports whether a check ran. The
                // early returns below are skip conditions.
                if (App.SlClient == null)
                    return true;

                TimeSpan dur = TimeSpan.MinValue;
                ConsoleManager.WriteLine("Datetime CardCheck Now : " + DateTime.Now.ToString());
                ConsoleManager.WriteLine("Datetime CardCheck Next : " + DateTime.Now.AddSeconds(SECONDS).ToString());

                if (App.IsBglistner)
                    return true;

                // Skips while view model 1 or 10 is set, while a reply mode is active, or while
                // view model 2 has a tapped mode.
                if (App.veiwModelNumber == 1 || App.veiwModelNumber == 10)
                    return true;

                if (App.RMode != ReplyMode.NULL)
                    return true;

                if (App.veiwModelNumber == 2 && App.MTapped != ModeTapped.NULL)
                    return true;

                // With a card present, the check is skipped within 3 seconds of any QUARIREX or
                // warning timestamp, in either direction. Duration() makes past and future gaps
                // count alike.
                if (IsDriverCardAvailable)
                {
                    dur = (DateTime.Now - App.dtVDOnow).Duration();
                    if (dur.TotalSeconds < 3)
                        return true;

                    dur = (App.dtVDOnext - DateTime.Now).Duration();
                    if (dur.TotalSeconds < 3)
                        return true;

                    dur = (DateTime.Now - App.dtWarnNow).Duration();
                    if (dur.TotalSeconds < 3)
                        return true;

                    // For example, if dtWarnNext is 1.5 seconds away, Duration gives 1.5 and the
                    // run is skipped. At 4 seconds away it goes on.
                    dur = (App.dtWarnNext - DateTime.Now).Duration();
                    if (dur.TotalSeconds < 3)
                        return true;
                }

                if (App.SlClient != null)
                {
                    // Starts only when the client is idle, no pinger runs and no background
                    // listener is active. The flags are raised before the 500 ms wait so another
                    // caller sees this check as running.
                    if (!App.IsBusy && !App.IsPingerRunning && !App.IsBglistner)
                    {
                        ConsoleManager.WriteLine("Periodic Card Check");
                        App.IsBglistner = true;
                        App.OnStartBglistner = true;
                        App.IsCardCheckRunning = true;

                        // If the client became busy after the flags were raised, the flags are
                        // rolled back and no listener is added.
                        if (!App.IsBusy && App.SlClient != null)
                        {
                            App.RMode = ReplyMode.NULL;
                            await Task.Delay(500).ConfigureAwait(true);
                            App.SlClient.AddZensaVioListener(this);
                        }
                        else
                        {
                            App.IsBglistner = false;
                            App.OnStartBglistner = false;
                            App.IsCardCheckRunning = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine("Exception : " + e.Message);
            }

            return true;
        }

        /// <summary>
        /// The StartOneTimeJob
        /// </summary>
        public void StartOneTimeJob()
        {
            ConsoleManager.WriteLine("One time card check");
            // Unlike StartJob, this path checks no busy, pinger or timing conditions before
            // registering.
            App.IsBglistner = true;
            App.OnStartBglistner = true;
            App.IsCardCheckRunning = true;

            if (App.SlClient != null)
                App.SlClient.AddZensaVioListener(this);
        }

        /// <summary>
        /// StopFetching
        /// </summary>
        public override void StopFetching()
        {
        }

        /// <summary>
        /// As async void it returns to the caller at once; the command is sent about 1 second later
        /// on a pool thread.
        /// </summary>
        private async void SendManualPingCommand()
        {
            await Task.Delay(1000).ContinueWith(t =>
            {
                if (App.SlClient != null)
                {
                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
                    {
                        // On DTCO 3.0 and later the ping is a timestamp request with status 1, so
                        // its reply maps to "3103F0000100" in Receive. On DTCO 2.2 that command is
                        // sent directly. Any other version sends nothing.
                        commandStatus = 1;
                        if (App.SlClient != null)
                            App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), ZensaVioSubtype.Control);
                    }
                    else if (PreferencesUtil.DTCOVersion == DTCOConstants.DTCO_2_2)
                    {
                        var command = "3103F0000100";
                        if (App.SlClient != null)
                            App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(command)), ZensaVioSubtype.Control);
                    }
                }
            }).ConfigureAwait(false);
        }

        private void CardReceiveRHMI(string replyData, string command)
        {
            // metaData is fetched lazily from the SessionMetaData singleton.
            if (metaData == null)
                metaData = SessionMetaData.GetInstance();

            if (replyData.Contains(CommandSet.NO_CARD_INSERTED))
            {
                IsDriverCardAvailable = false;
                IsPeriodicCardCheck = false;
                ChangeListner();
            }
            else if (replyData.Contains(CommandSet.RESPONSE_CARD_NO))
            {
                // Takes 36 characters from index 6, so the reply must have at least 42 characters.
                // A shorter reply throws, and Receive's catch ends the cycle.
                metaData.CardNumber = replyData.Substring(6, 36);

                if (!IsPeriodicCardCheck)
                {
                    IsDriverCardAvailable = true;
                    // A non-periodic check with RHMI sessions enabled asks for the session status.
                    // Otherwise the cycle ends here.
                    if (PreferencesUtil.IsHMISessionEnabled)
                    {
                        if (App.SlClient != null)
                            App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)), ZensaVioSubtype.Control);
                    }
                    else
                    {
                        ChangeListner();
                    }
                }
                else
                {
                    ChangeListner();
                }
            }
            else 
            {
                if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                {
                    // The session state is the two characters at index 8.
                    var state = replyData.Substring(8, 2);
                    if (state.Equals("01"))
                    {
                        // State "01" shows the HMI confirmation message and ends the cycle.
                        Utility.ShowMessage(TranslateExtension.ProvideValue("confirm_hmi_message"));
                        ChangeListner();
                    }
                    else if (state.Equals("20")
                            || state.Equals("22")
                            || state.Equals("2F")
                            || state.Equals("21"))
                    {
                        if(state.Equals("20"))
                        {
                            // State "20" turns HMI sessions off and, when a card number is known,
                            // deletes that card's stored session record on the main thread.
                            PreferencesUtil.IsHMISessionEnabled = false;
                            if (metaData == null)
                                metaData = SessionMetaData.GetInstance();

                            if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await HMISessionDB.DeleteRecordAsync(metaData.CardNumber).ConfigureAwait(true);
                                });
                            }
                        }

                        ChangeListner();
                    }
                    else
                    {
                        if (state.Equals("00"))
                        {
                            // State "00" presets status 2 before HandleRHMIstatusResponse runs.
                            // Every other state not listed above goes to that handler with the
                            // status unchanged.
                            commandStatus = 2;
                        }

                        HandleRHMIstatusResponse(replyData, command);
                    }
                }
                else if (replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
                {
                    // A cached HMI timestamp that is still usable is used directly. Otherwise a
                    // fresh DTCO timestamp is requested.
                    if (HMIPerformance.GetInstance().IsTimeStampUsable(DateTimeHelper.CurrentUnixTimeMillis()))
                    {
                        FormCommand(command, true, HMIPerformance.GetInstance().GetTimeStamp());
                    }
                    else
                    {
                        // Encodes the command as a status so the timestamp reply can recover it.
                        // For example, "3103F0000300" gives status 3, and the timestamp reply then
                        // maps back to "3103F0000300" in Receive and reaches FormCommand below.
                        commandStatus = command == "3103F0000100" ? 1 : command == "3103F0000200" ? 2 : command == "3103F0000300" ? 3 : 0;
                        if (App.SlClient != null)
                            App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), ZensaVioSubtype.Control);
                    }
                }
                else if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
                {
                    FormCommand(command, false, replyData);
                }
                else
                {
                    // "7F3122" additionally marks the check as periodic before the cycle ends.
                    if (replyData.EqualsIgnoreCase("7F3122"))
                        IsPeriodicCardCheck = true;

                    ChangeListner();
                }
            }
        }

        /// <summary>
        /// This is the single exit point of a check cycle. It clears the service numbers, the
        /// pinger and card-check flags and, when a client exists, the background listener flag.
        /// </summary>
        private void ChangeListner()
        {
            App.currService = 0;
            ConsoleManager.WriteLine("Change Listner - App Next service " + App.nextService);

            App.IsPingerRunning = false;
            App.IsCardCheckRunning = false;

            App.nextService = 0;
            if (App.SlClient != null)
            {
                App.IsBglistner = false;

                if (ZensaVioClient.mListener.Count > 1 && ZensaVioClient.mListener[0] != null)
                {
                    // Removes the listener at index 1 and re-adds the one at index 0. This runs
                    // only when the list holds at least two entries.
                    App.SlClient.RemoveZensaVioListener(ZensaVioClient.mListener[1]);
                    // Restores the reply mode that SessionOpened saved in LastMode. This runs only
                    // together with the listener swap above.
                    App.RMode = App.LastMode;
                    App.LastMode = ReplyMode.NULL;
                    App.SlClient.AddZensaVioListener(ZensaVioClient.mListener[0]);
                }
            }
        }

        public void ReloadRemoteControlUI()
        {
            // Clears the stored reply that is passed to ManualEntryView.
            manualEntryRep = string.Empty;
        }
    }
}
