/*
 * Runs a background warning check against the tachograph link: every 900 seconds, or once when
 * built with a next-service value, it checks shared App state and, if the link is free, attaches
 * itself as listener on App.SlClient. SessionOpened and RestartSession send a version-specific
 * first request, and Receive confirms the reply, retrying up to three times on the shared
 * App.retryCount. A confirmed warning reply is turned into a list of localised warnings that is
 * shown on a WarningsPage, while other replies go through the remote HMI session handling in
 * WarningReceiveRHMI. Whatever the outcome, ChangeListner ends the job by restoring the main
 * listener at index 0 of ZensaVioClient.mListener or by starting the QUARIREX counter job. The
 * static App fields RMode, LastMode, currService, nextService, retryCount and IsBglistner are
 * shared with those other jobs and decide who owns the link.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Views.Warnings;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.ViewModels;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.SLException;

namespace TachoGraphApp.Services
{
    public class PeriodicCallWarning : BaseViewModel, IPeriodicTask, ZensaVioListener
    {
        #region Private Members

        /// <summary>
        /// Seconds between periodic runs, used both for Interval and for App.dtWarnNext, so each
        /// run records a next run 900 seconds (15 minutes) later.
        /// </summary>
        private const int SECONDS = 900;
        /// <summary>
        /// Becomes true once a reply shows that the first request after session open succeeded, and
        /// is reset to false on every SessionOpened. While it is false, Error and Receive spend the
        /// retry budget instead of processing replies.
        /// </summary>
        private bool firstCommandReceive;

        /// <summary>
        /// Cached fault text keys from ArraysReader, reloaded only when null or empty;
        /// ShowWarningScreen indexes it by fault code minus one.
        /// </summary>
        private List<string> faultDataList;
        /// <summary>
        /// Reused across runs: ShowWarningScreen clears it rather than replacing it, and the same
        /// instance is passed to every new WarningsPage.
        /// </summary>
        private ObservableCollection<WarningsModel> warningList;

        #endregion Private Members

        #region Accessor Methods

        /// <summary>
        /// The setter raises PropertyChanged only when a different collection is assigned.
        /// ShowWarningScreen writes the backing field directly, so filling it there raises only the
        /// collection's own change events.
        /// </summary>
        public ObservableCollection<WarningsModel> WarningList
        {
            get
            {
                return warningList;
            }
            set
            {
                if (value != warningList)
                {
                    warningList = value;
                    OnPropertyChanged(nameof(WarningList));
                }
            }
        }

        #endregion Accessor Methods

        /// <summary>
        /// Constructor For Call Once
        /// </summary>
        public PeriodicCallWarning()
        {
            // Only periodic instances get this interval; the one-shot constructor leaves Interval
            // at its default.
            Interval = TimeSpan.FromSeconds(SECONDS);
        }

        /// <summary>
        /// Constructor For Next Service Call
        /// </summary>
        public PeriodicCallWarning(int v)
        {
            // Stored before StartOneTimeJob reads it. A value of 2 makes the job hand over to the
            // QUARIREX counter job instead of restoring the main listener.
            App.nextService = v;
            // StartOneTimeJob is async void, so the constructor returns before it finishes and its
            // exceptions are not observed here.
            StartOneTimeJob();
        }

        #region Interface IPeriodicTask Implementation

        public TimeSpan Interval { get; set; }

        /// <summary>
        /// Returns true on every path, including each skip and after an exception, so the caller
        /// cannot tell a skipped run from a started one. A run only attaches this listener; the
        /// requests are sent later from SessionOpened and Receive.
        /// </summary>
        public async Task<bool> StartJob()
        {
            try
            {
                TimeSpan ts = TimeSpan.MinValue;
                // Both timestamps are written before any skip check, so they advance even when
                // this run does nothing.
                App.dtWarnNow = DateTime.Now;
                App.dtWarnNext = App.dtWarnNow.AddSeconds(SECONDS);

                ConsoleManager.WriteLine("Datetime Warning Now : " + App.dtWarnNow.ToString());

                ConsoleManager.WriteLine("Datetime Warning Next : " + App.dtWarnNext.ToString());

                // The checks below are tried in order, and the first match ends the run without
                // touching the link.
                if (App.veiwModelNumber == 1 || App.veiwModelNumber == 10)
                {
                    return true;
                }

                //Warning Not send in Periodic time in Online mode if HMI Check is False, but dtco version is 3.0 and above
                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0 && !PreferencesUtil.IsHMISessionEnabled)
                {
                    return true;
                }

                // This job sets currService to 1 while it owns the link and to NONE when it hands
                // over, so a value of 2 marks the link as held by another service.
                if (App.currService == 2)
                {
                    return true;
                }

                if (App.IsPingerRunning)
                {
                    return true;
                }

                //Warning Not send in Period time in Online mode for QUARIREX counter(3 Seconds);
                if (PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE)
                {
                    // In online mode the run is skipped within 3 seconds of the QUARIREX counter's
                    // last or next run, so the two jobs do not talk to the tachograph at once.
                    ts = (DateTime.Now - App.dtVDOnow).Duration();
                    // Duration makes the gap absolute, so a QUARIREX timestamp 2 seconds in the
                    // past or the future both give 2 and skip the run; at 3 seconds or more the
                    // run goes on.
                    if (ts.TotalSeconds < 3)
                    {
                        return true;
                    }

                    ts = (App.dtVDOnext - DateTime.Now).Duration();
                    if (ts.TotalSeconds < 3)
                    {
                        return true;
                    }
                }

                // Any of these reply modes means another exchange is under way. Otherwise the run
                // goes on and forces RMode to NULL below, so that Receive will not discard the
                // replies.
                if (App.RMode == ReplyMode.CCOREAD || App.RMode == ReplyMode.MANMODE || App.RMode == ReplyMode.DCD || App.RMode == ReplyMode.CALMODE ||
                    App.RMode == ReplyMode.WARNING)
                {
                    return true;
                }

                if (App.SlClient != null)
                {
                    if (!App.IsBusy)
                    {
                        if (!App.IsPingerRunning || App.currService != 2) // to handle locked KL error in Calibration
                        {
                            ConsoleManager.WriteLine("Periodic Warning");

                            // The flags are raised before the listener is attached and lowered
                            // again if IsBusy has become true in the meantime.
                            App.IsBglistner = true;
                            App.OnStartBglistner = true;

                            if (!App.IsBusy)
                            {
                                App.RMode = ReplyMode.NULL;
                                await Task.Delay(500).ConfigureAwait(true);
                                // Attaching is the last step of the run. The warning request
                                // itself is sent by RestartSession, which SessionOpened and
                                // Receive call.
                                App.SlClient.AddZensaVioListener(this);
                            }
                            else
                            {
                                App.IsBglistner = false;
                                App.OnStartBglistner = false;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the method still returns true below.
                ConsoleManager.WriteLine("Exception : " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// One-shot run. Below DTCO 3.0, or with the HMI session enabled, this job's listener is
        /// attached. Otherwise, in online mode with nextService 2, the QUARIREX job starts. In all
        /// other cases the main listener is put back.
        /// </summary>
        public async void StartOneTimeJob()
        {
            //For DTCO 3.0 or Above
            if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_3_0)
            {
                //if HMI Check is Enabled Then Only Call the Warning even in Online as well as Offline Mode.
                if (PreferencesUtil.IsHMISessionEnabled)
                {
                    ConsoleManager.WriteLine("One Time Warning");

                    App.IsBglistner = true;
                    App.OnStartBglistner = true;

                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(this);
                    }
                }
                else
                {
                    //Online Mode, QUARIREX files or Next service is in progress

                    if (PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE)
                    {
                        if (App.nextService == 2)
                        {
                            // The QUARIREX counter job is constructed on a thread-pool thread, and
                            // the instance is not kept, so its constructor is the only call made
                            // on it.
                            await Task.Run(() =>
                            {
                                new PeriodicCallQUARIREXCounter(false);
                            }).ConfigureAwait(false);
                        }
                        else
                        {
                            App.IsBglistner = false;

                            // Index 0 of the static listener list is treated as the main listener.
                            // It is re-attached only when the list is non-empty and that entry is
                            // not null.
                            if (ZensaVioClient.mListener.Count > 0)
                            {
                                if (ZensaVioClient.mListener[0] != null)
                                {
                                    App.SlClient.AddZensaVioListener(ZensaVioClient.mListener[0]);
                                }
                            }
                        }
                    }
                    else
                    {
                        //Offline Mode
                        App.IsBglistner = false;

                        if (ZensaVioClient.mListener.Count > 0)
                        {
                            if (ZensaVioClient.mListener[0] != null)
                            {
                                App.SlClient.AddZensaVioListener(ZensaVioClient.mListener[0]);
                            }
                        }
                    }
                }
            }
            else
            {
                //For Lower Version of DTCO

                ConsoleManager.WriteLine("One Time Warning");

                // Below DTCO 3.0 the listener is attached whatever the HMI setting is.
                App.IsBglistner = true;
                App.OnStartBglistner = true;

                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(this);
                }
            }
        }

        #endregion Interface IPeriodicTask Implementation

        #region ZensaVioListener Members

        /// <summary>
        /// Busy, connection and session-closed events are ignored by this job.
        /// </summary>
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

        /// <summary>
        /// Before the first request is confirmed, errors 1 to 3 on App.retryCount re-attach this
        /// listener for another try, and the fourth goes to OnBaseError. After confirmation every
        /// error goes straight to OnBaseError. The counter is shared with Receive, so retries
        /// counted there use up the same budget.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            ConsoleManager.WriteLine("Error " + ex.Code.ToString());

            if (!firstCommandReceive)
            {
                App.retryCount++;
                if (App.retryCount <= 3)
                {
                    App.IsBglistner = true;
                    App.OnStartBglistner = true;
                    App.SlClient.AddZensaVioListener(this);
                }
                else
                {
                    OnBaseError(client, ex);
                }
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
                string replyData = msg.ToHexString();

                // Drops the first 10 hex characters (five bytes) and the last 2 (one byte). For
                // example, a 30-character string keeps the 18 characters from index 10. A string
                // shorter than 12 characters throws, and the catch below hands the link back.
                replyData = replyData.Substring(10, replyData.Length - 10 - 2);

                ConsoleManager.WriteLine("RMode : " + App.RMode.ToString() + " ReplyData : " + replyData + " firstCommandReceive " + firstCommandReceive.ToString());

                // Replies that arrive while another reply mode is active belong to another
                // exchange and are ignored.
                if (App.RMode != ReplyMode.NULL)
                {
                    return;
                }

                //Check Remote Control Error Response
                replyData = CheckRemoteControlErrorResponse(replyData);

                //Validate First Command Execution
                if (!firstCommandReceive && PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                {
                    //Check for DTCO 3.0 and Above 
                    if (DTCOHelper.IsDTCO3AndAbove())
                    {
                        // For 3.0 and above, the part of the reply from "62FE04" onward is kept.
                        // Its characters 2 to 5 must equal the slot-1 card identification
                        // response; for text starting "62FE04" they are "FE04".
                        if (replyData.Contains(DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1) && replyData.Length >= 6)
                        {
                            var index = replyData.IndexOf("62FE04");
                            replyData = replyData.Substring(index);

                            if (replyData.Substring(2, 4).Equals(DTCOConstants.RESPONSE_FULL_CARD_IDENTIFICATION_SLOT_1))
                            {
                                App.retryCount = 0;
                                firstCommandReceive = true;
                            }
                        }
                    }
                    //Check for 2.2, 2.3 and DTCO 2.4
                    else if (replyData.Contains("7103F002"))
                    {
                        App.retryCount = 0;
                        firstCommandReceive = true;
                    }
                }

                //Retry command if Error Response received and validate error
                if (!firstCommandReceive)
                {
                    // With retryCount 1 to 3, the job waits one second and resends through
                    // RestartSession. The fourth failure resets the count and then either sets
                    // IsReconnect and forces the session closed (on reply "7E") or hands the link
                    // back through ChangeListner.
                    App.retryCount++;

                    if (App.retryCount <= 3)
                    {
                        ConsoleManager.WriteLine("Resending Command - firstCommandReceive " + firstCommandReceive.ToString());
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
                        if (replyData.Equals("7E"))
                        {
                            App.IsReconnect = true;

                            App.SlClient.ForceCloseSession();
                        }
                        else
                        {
                            ChangeListner();
                        }
                    }
                    return;
                }

                // After confirmation, a "7E" reply resends the request saved in CommandResend up
                // to three times, and the fourth forces the session closed for a reconnect.
                if (replyData.Equals("7E"))
                {
                    //Retry Session again open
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
                    return;
                }
                else if (replyData.Contains("7103F002"))
                {
                    App.retryCount = 0;
                    // The reply is cut to start at "7103F002". The hex pairs after its first eight
                    // characters are the codes that ShowWarningScreen reads, so "7103F0020512"
                    // carries the codes 0x05 and 0x12.
                    var index = replyData.IndexOf("7103F002");
                    replyData = replyData.Substring(index);

                    if (replyData.Length >= 10)
                    {
                        if (replyData.Substring(8, 2).Length >= 2)
                        {
                            //Show Warning Screen
                            ShowWarningScreen(replyData);
                            return;
                        }
                    }
                    else
                    {
                        // A cut reply shorter than 10 characters carries no code, so the job ends
                        // without a page.
                        ChangeListner();
                    }
                }
                else
                {
                    // Every other reply goes to the RHMI handler. For a session-status, timestamp
                    // or open-session response, "3103F002", the request RestartSession sends below
                    // 3.0, is passed as the command to form next.
                    string command = string.Empty;
                    if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE) ||
                        replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP) ||
                        replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
                    {
                        command = "3103F002";
                    }
                    WarningReceiveRHMI(replyData, command);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a substring error on a short reply, hands the link back
                // through ChangeListner.
                ConsoleManager.WriteLine($"{ex}");
                ChangeListner();
            }
        }

        public void SessionClosed(ZensaVioClient client)
        {

        }

        /// <summary>
        /// If another reply mode is active, the method waits five seconds, saves that mode in
        /// LastMode for ChangeListner to restore, and clears RMode before resending. Otherwise it
        /// waits one second. Both paths reset firstCommandReceive, so the next reply is validated
        /// again.
        /// </summary>
        public async void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine("SessionOpened for DTCO : " + PreferencesUtil.DTCOVersion.ToString());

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
                await Task.Delay(1000);
                firstCommandReceive = false;
                RestartSession();
            }
        }
        #endregion ZensaVioListener Members

        #region Public Methods

        /// <summary>
        /// Marks this job as the current service (1) and sends the version-specific first request.
        /// Below DTCO 2.2 nothing is sent, but currService still becomes 1.
        /// </summary>
        public void RestartSession()
        {
            App.currService = 1;

            if (App.SlClient != null)
            {
                if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                {
                    //check Dtco version and send command to read warning requst
                    if (DTCOHelper.IsDTCO3AndAbove())
                    {
                        // Receive checks the reply to this request against the slot-1 card
                        // identification response.
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_FULL_CARD_IDENTIFICATION_SLOT_1)), 2);
                    }
                    else
                    {
                        // Receive checks the reply to this request for "7103F002".
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray("3103F002")), 2);
                    }
                }
            }
        }
       
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Turns the code bytes of a warning reply into localised warning texts, then shows them on
        /// the main thread, or hands the link back when none map.
        /// </summary>
        private void ShowWarningScreen(string replyData)
        {
            try
            {
                if (faultDataList == null || faultDataList.Count <= 0)
                {
                    faultDataList = ArraysReader.GetFaultDataList();
                }

                if (faultDataList != null && faultDataList.Count > 0)
                {
                    if (warningList == null)
                    {
                        warningList = new ObservableCollection<WarningsModel>();
                    }
                    else
                    {
                        warningList.Clear();
                    }

                    // From index 8, each pair of hex characters is parsed as one code, so
                    // "7103F0020512" gives [5, 18]. Distinct then drops repeated codes. An odd
                    // trailing character makes Substring throw, and the outer catch calls
                    // ChangeListner.
                    int j = 8;
                    var faultClearList = new List<int>();
                    for (; j < replyData.Length; j += 2)
                    {
                        faultClearList.Add(Convert.ToInt32(replyData.Substring(j, 2), 16));
                    }

                    faultClearList = faultClearList.Distinct().ToList();

                    foreach (var faultClearValue in faultClearList)
                    {
                        // Code n maps to entry n minus 1, and code 0 also maps to entry 0. With 40
                        // entries, code 40 reads index 39 and code 41 is skipped.
                        if (faultClearValue - 1 < faultDataList.Count)
                        {
                            var fault = string.Empty;
                            if (faultClearValue == 0)
                            {
                                fault = faultDataList[0];
                            }
                            else
                            {
                                fault = faultDataList[faultClearValue - 1];
                            }

                            // Entries carry an "@string/" prefix, which is removed to get the key
                            // passed to ProvideValue.
                            fault = fault.Replace("@string/", string.Empty);
                            if (!string.IsNullOrWhiteSpace(fault))
                            {
                                var strWarning = fault.ProvideValue();
                                if (!string.IsNullOrWhiteSpace(strWarning))
                                {
                                    // Texts are compared case-insensitively, so codes that resolve
                                    // to the same text, such as 0 and 1, add one warning.
                                    if (!warningList.Any(w => w.Warning.ToLower() == strWarning.ToLower()))
                                    {
                                        warningList.Add(new WarningsModel(strWarning, "ic_warning", true));
                                    }
                                }
                            }
                        }
                    }

                    // The page work runs on the main thread with the collection already filled, so
                    // each WarningsPage receives the same instance.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            if (warningList.Count > 0)
                            {
                                // The main listener is removed before ChangeListner, which removes
                                // index 1 and adds index 0 again.
                                App.SlClient.RemoveZensaVioListener(ZensaVioClient.mListener[0]);
                                ChangeListner();

                                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
                                {
                                    var page = Application.Current.MainPage.Navigation.NavigationStack.Last();

                                    // When a WarningsPage is already on top, the new one is
                                    // inserted beneath it and the old one is popped, so the stack
                                    // holds one warnings page with the fresh list instead of two.
                                    if (page.GetType() == typeof(WarningsPage))
                                    {
                                        Application.Current.MainPage.Navigation.InsertPageBefore(new WarningsPage(warningList), page);
                                        await Application.Current.MainPage.Navigation.PopAsync(true);
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(new WarningsPage(warningList), true);
                                    }
                                }
                                else
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(new WarningsPage(warningList), true);
                                }
                            }
                            else
                            {
                                // If no code mapped to a text, the link is handed back without a
                                // page.
                                ChangeListner();
                            }
                        }
                        catch (Exception)
                        {
                            ChangeListner();
                        }
                    });
                }
            }
            catch (Exception)
            {
                ChangeListner();
            }
        }

        /// <summary>
        /// Dispatches on the first response constant the reply contains, in the order below. A
        /// branch that sends a further request or forms a command keeps this listener attached;
        /// every other branch ends in ChangeListner.
        /// </summary>
        private async void WarningReceiveRHMI(string replyData, string command)
        {
            if (metaData == null)
            {
                metaData = SessionMetaData.GetInstance();
            }

            //Offline Mode
            if (replyData.Contains(CommandSet.NO_CARD_INSERTED))
            {
                BaseViewModel.IsDriverCardAvailable = false;
                BaseViewModel.IsPeriodicCardCheck = false;
                ChangeListner();
            }
            //Offline Mode
            else if (replyData.Contains(CommandSet.RESPONSE_CARD_NO))
            {
                // The card number is read as 36 hex characters starting at index 6.
                metaData.CardNumber = replyData.Substring(6, 36);
                BaseViewModel.IsDriverCardAvailable = true;

                if (PreferencesUtil.IsHMISessionEnabled)
                {
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(CommandSet.GETRHMISESSIONSTATUS_REQUEST)), 2);
                    }
                }
                else
                {
                    ChangeListner();
                }
            }
            //Online and Offline Mode
            else if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
            {
                // The status is the hex pair at index 8. "01" shows the confirmation message.
                // "20", "21", "22" and "2F" end the job, and "20" also turns the HMI setting off,
                // deletes the stored session for the card and shows a rejection. Any other status
                // goes to HandleRHMIstatusResponse, with "00" forcing the command "3103F002".
                var status = replyData.Substring(8, 2);
                if (status.Equals("01"))
                {
                    Utility.ShowMessage("confirm_hmi_message".ProvideValue());
                    ChangeListner();
                }
                else if (status.Equals("20") || status.Equals("22") || status.Equals("2F") || status.Equals("21"))
                {
                    if (status.Equals("20"))
                    {
                        PreferencesUtil.IsHMISessionEnabled = false;

                        //delete record from database
                        if (metaData == null)
                        {
                            metaData = SessionMetaData.GetInstance();
                        }

                        if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                        {
                            // The database delete is queued to the main thread and not awaited
                            // here, so ChangeListner can run before it completes.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await HMISessionDB.DeleteRecordAsync(metaData.CardNumber).ConfigureAwait(true);
                            });
                        }

                        Utility.ShowMessage("session_rejected".ProvideValue());
                    }

                    ChangeListner();
                }
                else
                {
                    if (status.Equals("00"))
                    {
                        command = "3103F002";
                    }
                    HandleRHMIstatusResponse(replyData, command);
                }
            }
            else if (replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
            {
                // A cached HMI timestamp is used while it is still usable at the current Unix
                // milliseconds. Otherwise the tachograph timestamp is requested, and its reply is
                // handled by the next branch.
                if (HMIPerformance.GetInstance().IsTimeStampUsable(DateTimeHelper.CurrentUnixTimeMillis()))
                {
                    FormCommand(command, true, HMIPerformance.GetInstance().GetTimeStamp());
                }
                else
                {
                    if (App.SlClient != null)
                    {
                        App.SlClient.Send(App.SlClient.KlineRequest(DTCOCommandConstants.DTCOTimeStamp), 2);
                    }
                }
            }
            else if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP))
            {
                // The raw reply is passed as the timestamp source with false, where the branch
                // above passes the cached stamp with true.
                FormCommand(command, false, replyData);
            }
            else
            {
                // "7F2222" is matched ignoring case and clears both card flags before the link is
                // handed back.
                if (replyData.EqualsIgnoreCase("7F2222"))
                {
                    BaseViewModel.IsDriverCardAvailable = false;
                    BaseViewModel.IsPeriodicCardCheck = false;
                }

                ChangeListner();
            }
        }

        /// <summary>
        /// Ends this job's use of the link. When nextService is 2 in online mode, the QUARIREX
        /// counter job is started next. Otherwise the listener at index 1 is removed, the saved
        /// reply mode is restored and cleared, and the main listener at index 0 is re-attached.
        /// </summary>
        private async void ChangeListner()
        {
            // Reset first, so that the currService check in StartJob no longer blocks later runs.
            App.currService = (int)ServiceCall.NONE;

            ConsoleManager.WriteLine("Change Listner - App Next service " + App.nextService.ToString());


            if (App.SlClient != null)
            {
                //Free Services
                if (App.nextService == 2)
                {
                    // nextService goes back to 0 in both branches, so one request to hand over to
                    // QUARIREX is acted on at most once.
                    App.nextService = 0;

                    if (PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE)
                    {
                        await Task.Run(() =>
                        {
                            new PeriodicCallQUARIREXCounter(false);
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        // In offline mode, a nextService of 2 gets the same handover as the branch
                        // below: the loading indicator is hidden, listener 1 is removed, the saved
                        // reply mode is restored and listener 0 is added again.
                        HideLoading();
                        App.IsBglistner = false;

                        if (ZensaVioClient.mListener.Count > 0)
                        {
                            if (ZensaVioClient.mListener[0] != null)
                            {
                                if (App.SlClient != null)
                                {
                                    App.SlClient.RemoveZensaVioListener(ZensaVioClient.mListener[1]);

                                    // LastMode holds the mode that SessionOpened saved. Restoring
                                    // it and then clearing it returns RMode to what was active
                                    // before this job took over, and to NULL after an earlier
                                    // handover if no mode has been saved since.
                                    App.RMode = App.LastMode;
                                    App.LastMode = ReplyMode.NULL;
                                    App.SlClient.AddZensaVioListener(ZensaVioClient.mListener[0]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    HideLoading();

                    App.nextService = 0;
                    App.IsBglistner = false;

                    if (ZensaVioClient.mListener.Count > 0)
                    {
                        if (ZensaVioClient.mListener[0] != null)
                        {
                            App.SlClient.RemoveZensaVioListener(ZensaVioClient.mListener[1]);

                            App.RMode = App.LastMode;
                            App.LastMode = ReplyMode.NULL;
                            App.SlClient.AddZensaVioListener(ZensaVioClient.mListener[0]);
                        }
                    }
                }
            }
        }

        #endregion Private Methods

        #region IBaseViewModel implementation

        /// <summary>
        /// Required by the base view model; this job does no fetching, so both methods are empty.
        /// </summary>
        public override void StartFetching()
        {

        }

        public override void StopFetching()
        {

        }

        #endregion IBaseViewModel implementation
    }
}
