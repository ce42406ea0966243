/*
 * Collects one report of driver, counter, CAN and time/date values from the tachograph over K-line
 * requests, one reply at a time, and uploads it as JSON. The one-time constructor or StartJob
 * creates a fresh bean, sets App flags and attaches this object as a ZensaVio listener.
 * SessionOpened then calls RestartSession, which sends the first request, and each Receive call
 * parses one reply into the bean and sends the next request. All state between callbacks lives in
 * instance fields and in static App fields (RMode, LastMode, retryCount, nextService,
 * IsBglistner), so a cycle must start with a new bean before any reply arrives.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TachoGraphApp.API;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using static TachoGraphApp.Utilities.ZensavioUtilities.ZensaVioConstatnts;

namespace TachoGraphApp.Services
{
    /// <summary>
    /// Runs one QUARIREX counter cycle as a chain of K-line requests to the tachograph, where each reply
    /// picks the next request. The chain ends when the time/date reply builds the JSON report,
    /// sends it through RabbitMQ, and then either hands over to PeriodicCallWarning or restores the
    /// previous listener.
    /// </summary>
    public class PeriodicCallQUARIREXCounter : BaseViewModel, IPeriodicTask, ZensaVioListener, IRabbitCallback
    {
        /// <summary>
        /// Stays at its default of zero when the one-time constructor is used; the parameterless
        /// constructor sets it to SECONDS.
        /// </summary>
        public TimeSpan Interval { get; set; }
        /// <summary>
        /// Filled in across many Receive calls, so it must be created before the listener is
        /// attached; it is set to null once the report has been sent or the catch block has run.
        /// </summary>
        QUARIREXCounterBean quariRexCounterBean;
        /// <summary>
        /// Used only while handling the sixteen-parameter reply, as a holder for the parsed values
        /// that are then copied field by field into the bean.
        /// </summary>
        QUARIREXCounterParameters objCounterParameters;

        #region Periodic variablee
        /// <summary>
        /// Created on first need by InitializeRabbitMQ and reused for every upload this instance
        /// makes.
        /// </summary>
        private RabbitMQManager rabbitMQ;
        #endregion

        #region Configure Command
        /// <summary>
        /// Serves both as the periodic Interval and as the offset for App.dtVDOnext; for example a
        /// run at 10:00:00 records 10:05:00 as the next run.
        /// </summary>
        private const int SECONDS = 300;
        /// <summary>
        /// Each CAN flag moves from NOT_FOUND to FOUND when the CAN config reply lists it, and to
        /// EXECUTED once its reply has been handled; ExecuteConfiguredCommand requests the first
        /// flag that is FOUND.
        /// </summary>
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_FUEL = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_EEC = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_TTL = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_WEIGHT = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_DISTANCE = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_TRIP_DISTANCE = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_ENGINE_SPEED = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        private ViewModels.VehicleData.COMMAND_CONFIG IS_CAN_PGN_IMS_SPEED = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
        /// <summary>
        /// Counts VEHICLE_CAN_3 replies in the current cycle; InitiateCounter sets it back to zero,
        /// and the fourth reply completes the tell-tale set.
        /// </summary>
        private int countCAN3Commands = 0;
        /// <summary>
        /// Set by InitiateCounter; true selects the short chain of card number, name, working state
        /// and time/date, and switches the toasts to their GPS wording.
        /// </summary>
        private bool IsGPSSending = false;
        #endregion

        /// <summary>
        /// True after a 7F2222 reply arrives once the first reply has been accepted; the
        /// working-state handler then skips the card fields and goes straight to time/date, and a
        /// driver-name reply sets it back to false.
        /// </summary>
        bool IsWithoutCard = false;
        /// <summary>
        /// Static, so the count is shared by every instance; it counts 7F2222 replies received
        /// after the first reply and is cleared by any K-line reply that reaches the header switch.
        /// </summary>
        private static int commandHitCount = 0;
        /// <summary>
        /// Gates Receive: until a driver-card or driver-name reply is accepted, replies only drive
        /// the retry logic; SessionOpened sets it back to false.
        /// </summary>
        private bool firstCommandReceive = false;

        /// <summary>
        /// Holds the raw VEHICLE_CAN_3 replies until four have arrived; the 5 is only the starting
        /// capacity.
        /// </summary>
        List<string> ttlData = new List<string>(5);

        int defCount = 0;
        /// <summary>
        /// Set by SessionOpened so that the first reply with an unknown header requests time/date
        /// instead of ending the cycle; the default case clears it, so a second unknown header
        /// restores the previous listener.
        /// </summary>
        bool defBool = false;

        /// <summary>
        /// Clears App.nextService so this run ends through Changelistner rather than handing over
        /// to PeriodicCallWarning, then starts at once; StartOneTimeJob is async void, so the
        /// constructor returns before its checks finish.
        /// </summary>
        public PeriodicCallQUARIREXCounter(bool isLongRunning)
        {
            InitializeRabbitMQ();
            App.nextService = 0;
            StartOneTimeJob();
        }

        /// <summary>
        /// Only prepares the RabbitMQ sender and the interval; no cycle runs until StartJob is
        /// called.
        /// </summary>
        public PeriodicCallQUARIREXCounter()
        {
            InitializeRabbitMQ();
            this.Interval = TimeSpan.FromSeconds(SECONDS);
        }

        /// <summary>
        /// Builds the sender once with this object as its IRabbitCallback; later calls keep the
        /// existing instance.
        /// </summary>
        private void InitializeRabbitMQ()
        {
            if (rabbitMQ == null) {
                rabbitMQ = new RabbitMQManager(this, "TISWeb_DTCO_Queue", "dtco", false);
            }
        }

        /// <summary>
        /// Runs checks in order: network, driver card flag, then client, busy state and online
        /// mode, then the user's card. The first two failures and a card mismatch hide the loading
        /// indicator and call Changelistner so the previous listener is restored.
        /// </summary>
        public async void StartOneTimeJob()
        {

            //Check network status
            bool isConnected = await ConnectionHelper.IsConnected();
            if (!isConnected)
            {
                Device.BeginInvokeOnMainThread(() => { HideLoading(); });
                Utility.ToastShort($"{TranslateExtension.ProvideValue("vdodatasendingfailed")}");

                Changelistner();

                return;
            }
            // Stamped before the card check, so the time is recorded even when the run stops for a
            // missing card.
            App.dtVDOnow = DateTime.Now;
            if (BaseViewModel.IsDriverCardAvailable == false)
            {
                Utility.ToastLong($"{TranslateExtension.ProvideValue("card_not_present_dtco")}");
                Device.BeginInvokeOnMainThread(() => { HideLoading(); });

                Changelistner();

                return;
            }

            // With no ZensaVio client, when busy, or when offline, the one-time run silently does
            // nothing and leaves the loading indicator as it is.
            if (App.SlClient != null && App.IsBusy == false && PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE)
            {
                // Loads the user info once when it is missing; if it is still null afterwards the
                // method ends without a toast or any other action.
                if (App.UserInfo == null)
                    App.GetUserInfo();
                if (App.UserInfo != null)
                {
                    if (App.UserInfo.ValidateUserCard())
                    {
                        ConsoleManager.WriteLine($"One time QUARIREX Counter");

                        // Both flags are raised before the listener is attached and lowered again
                        // if App.IsBusy has become true in the meantime.
                        App.IsBglistner = true;
                        App.OnStartBglistner = true;

                        quariRexCounterBean = new QUARIREXCounterBean();
                        objCounterParameters = new QUARIREXCounterParameters();

                        // App.IsBusy is checked again after GetUserInfo; when it is now busy no
                        // listener is added and the flags set above are undone.
                        if (!App.IsBusy)
                        {
                            App.SlClient.AddZensaVioListener(this);
                        }
                        else
                        {
                            App.IsBglistner = false;
                            App.OnStartBglistner = false;
                        }

                    }
                    else
                    {
                        // A card that fails ValidateUserCard ends the run with a toast, the
                        // loading indicator hidden and the previous listener restored.
                        Utility.ToastLong($"{TranslateExtension.ProvideValue("cards_not_match")}");

                        Device.BeginInvokeOnMainThread(() => { HideLoading(); });

                        Changelistner();

                    }
                }
            }
        }

        /// <summary>
        /// Periodic entry point. It always returns true, whether a cycle was started, skipped or
        /// failed, so the result carries no outcome; exceptions are only logged.
        /// </summary>
        public async Task<bool> StartJob()
        {
            try
            {
                if (App.SlClient != null && App.IsBusy == false && PreferencesUtil.AppConnectionType == Enum.ConnectionType.ONLINE)
                {
                    // The cycle is skipped while veiwModelNumber is 1 or 10 and while the pinger
                    // runs.
                    if (App.veiwModelNumber == 1 || App.veiwModelNumber == 10)
                        return true;
                    if (App.IsPingerRunning)
                        return true;
                    // ReplyMode.NULL is in this skip list, so a cycle only starts while another
                    // reply mode is active; RMode is switched to NULL further down, which Receive
                    // requires before it handles any reply.
                    if (App.RMode == ReplyMode.NULL || App.RMode == ReplyMode.MANMODE || App.RMode == ReplyMode.DCD || App.RMode == ReplyMode.CALMODE || App.RMode == ReplyMode.WARNING)
                        return true;
                    if (BaseViewModel.IsDriverCardAvailable == false)
                    {

                        Utility.ToastLong($"{TranslateExtension.ProvideValue("card_not_present_dtco")}");

                        return true;
                    }
                    // Uses the synchronous Connectivity check in IsConnect, unlike
                    // StartOneTimeJob, which awaits ConnectionHelper.
                    bool isConnected = IsConnect();
                    if (!isConnected)
                    {
                        Device.BeginInvokeOnMainThread(() => { HideLoading(); });
                        ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("vdodatasendingfailed")}");
                        Utility.ToastShort($"{TranslateExtension.ProvideValue("vdodatasendingfailed")}");
                        return true;
                    }

                    // Lowered first and raised again only after the user card passes validation,
                    // so a failed check leaves the flag false.
                    App.IsBglistner = false;

                    if (App.UserInfo == null)
                        App.GetUserInfo();

                    if (App.UserInfo != null)
                    {
                        if (App.UserInfo.ValidateUserCard())
                        {

                            // The now/next pair is written only for a validated card; the next
                            // time is always SECONDS later.
                            App.dtVDOnow = DateTime.Now;
                            App.dtVDOnext = App.dtVDOnow.AddSeconds(SECONDS);
                            ConsoleManager.WriteLine($"Datetime QUARIREX Now : {App.dtVDOnow}");
                            ConsoleManager.WriteLine($"Datetime QUARIREX Next : {App.dtVDOnext}");

                            ConsoleManager.WriteLine("Periodic QUARIREX Counter");
                            App.IsBglistner = true;
                            App.OnStartBglistner = true;

                            quariRexCounterBean = new QUARIREXCounterBean();
                            objCounterParameters = new QUARIREXCounterParameters();
                            // Duration makes the test symmetric: with App.dtWarnNext at 10:05:02
                            // and now at 10:05:00 the gap is 2 seconds, under 3, so nextService
                            // becomes 1 and this cycle hands over to PeriodicCallWarning when it
                            // ends. If neither time is close, nextService keeps its earlier value.
                            if (((DateTime.Now - App.dtWarnNow).Duration()).TotalSeconds < 3)
                                App.nextService = 1;
                            if (((App.dtWarnNext - DateTime.Now).Duration()).TotalSeconds < 3)
                                App.nextService = 1;
                            if (!App.IsBusy && App.SlClient != null)
                            {
                                // Receive ignores every reply unless RMode is NULL; the 500 ms
                                // pause comes before the listener is attached, and
                                // ConfigureAwait(true) resumes on the captured context.
                                App.RMode = ReplyMode.NULL;
                                await Task.Delay(500).ConfigureAwait(true);

                                App.SlClient.AddZensaVioListener(this);

                            }
                            else
                            {
                                App.IsBglistner = false;
                                App.OnStartBglistner = false;
                            }

                        }
                        else
                        {
                            Utility.ToastLong($"{TranslateExtension.ProvideValue("cards_not_match")}");

                            Device.BeginInvokeOnMainThread(() => { HideLoading(); });

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; the flags already set stay as they are.
                ConsoleManager.WriteLine($"Exception : {e.Message}");
            }
            return true;
        }

        //*** Zensavio Callback Section ***
        #region ZensaVioListener
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            ConsoleManager.WriteLine($"Busy");
        }

        /// <summary>
        /// Logs only; the request chain is started from SessionOpened, not from here.
        /// </summary>
        public void ConnectionEstablished(ZensaVioClient client)
        {
            ConsoleManager.WriteLine($"ConnectionEstablished");
        }

        public void ConnectionFailed(ZensaVioClient client)
        {
        }

        public void ConnectionLost(ZensaVioClient client)
        {
        }

        /// <summary>
        /// Until the first reply is accepted, an error re-attaches the listener up to three times,
        /// counted in the shared App.retryCount: counts 1, 2 and 3 retry, and the fourth error goes
        /// to OnBaseError. After the first reply has been accepted, every error goes straight to
        /// OnBaseError.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            ConsoleManager.WriteLine($"Error {ex.Code}");
            if (firstCommandReceive == false)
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

        /// <summary>
        /// Handles one reply per call. It trims the frame, ignores it unless RMode is NULL, runs
        /// the first-reply gate and retry logic, then dispatches K-line replies on their header to
        /// store values in the bean and send the next request. Any exception is caught, and
        /// whatever the bean holds is still uploaded.
        /// </summary>
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                string replyData = msg.ToHexString();

                // Drops the first 10 and last 2 characters of the hex text; a 40-character string
                // keeps the 28 characters from index 10 to 37, and a string shorter than 12 throws
                // into the catch block.
                replyData = replyData.Substring(10, replyData.Length - 10 - 2);

                // Only replies from the KLINE interface reach the header switch further down;
                // others pass the checks and reset retryCount but store nothing.
                int iface = msg.GetInterface();

                ConsoleManager.WriteLine($"RMode : {App.RMode} ReplyData : {replyData} firstCommandReceive {firstCommandReceive}");

                // Another reply mode owns the client, so the reply is left alone and nothing is
                // sent.
                if (App.RMode != ReplyMode.NULL)
                {
                    return;
                }

                if (firstCommandReceive == false)
                {

                    // Shorter replies cannot hold either marker and skip straight to the 7F2222
                    // test.
                    if (replyData.Length >= 6)
                    {
                        if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_CARD))
                        {
                            BaseViewModel.IsDriverCardAvailable = true;

                            // The reply is cut to begin at the marker, so the header read below
                            // comes from it.
                            int index = replyData.IndexOf("62F916");
                            replyData = replyData.Substring(index);
                            // A trimmed driver-card reply longer than 44 characters is not
                            // accepted, and the retry branch below handles it.
                            if (replyData.Length <= 44)
                            {
                                firstCommandReceive = true;
                                App.retryCount = 0;
                            }
                        }
                        else if (replyData.Contains(DTCOConstants.RESPONSE_DRIVER_1_NAME))
                        {
                            int index = replyData.IndexOf("62F931");
                            replyData = replyData.Substring(index);
                            firstCommandReceive = true;
                            App.retryCount = 0;
                        }
                    }
                    // Before the first reply, 7F2222 only clears the card flags;
                    // firstCommandReceive stays false, so the retry branch runs next.
                    if (replyData.EqualsIgnoreCase("7F2222"))
                    {
                        BaseViewModel.IsDriverCardAvailable = false;
                        BaseViewModel.IsPeriodicCardCheck = false;
                    }
                }
                // Retry path. With retryCount at 1, 2 or 3 the first request is sent again after
                // one second; on the fourth unmatched reply a 7E reply forces a reconnect, and any
                // other reply resets the count and ends the cycle.
                if (firstCommandReceive == false)
                {
                    App.retryCount++;
                    if (App.retryCount <= 3)
                    {
                        ConsoleManager.WriteLine($"Resending Command - firstCommandReceive {firstCommandReceive}");
                        ConsoleManager.WriteLine("Wait for 1 sec...");
                        // RestartSession runs in the continuation on the thread pool, not on the
                        // calling context, because of ContinueWith and ConfigureAwait(false).
                        await Task.Delay(1000).ContinueWith((t) =>
                        {
                            ConsoleManager.WriteLine("Send Session open command");
                            RestartSession();
                        }).ConfigureAwait(false);
                    }
                    else if (replyData.Equals("7E"))
                    {
                        App.IsReconnect = true;
                        App.SlClient?.ForceCloseSession();
                    }
                    else
                    {
                        App.retryCount = 0;
                        if (App.nextService == 1)
                        {
                            // The warning task is only constructed on the thread pool; the
                            // instance is not kept here.
                            await Task.Run(() =>
                            {
                                PeriodicCallWarning periodic = new PeriodicCallWarning(0);
                            }).ConfigureAwait(false);
                        }
                        else
                        {
                            Changelistner();
                        }
                    }
                }
                else
                {
                    // After the first reply, a 7E reply resends the command held in CommandResend
                    // up to three times; the fourth in a row clears the count and forces the
                    // session closed with IsReconnect set.
                    if (replyData.Equals("7E"))
                    {
                        App.retryCount++;
                        if (App.retryCount > 3)
                        {
                            App.retryCount = 0;
                            App.IsReconnect = true;
                            App.SlClient?.ForceCloseSession();
                        }
                        else
                        {
                            OnSendCommand(CommandResend.iface, CommandResend.command, CommandResend.configRequestType, CommandResend.priority);
                        }

                    }
                    else if (replyData.EqualsIgnoreCase("7F2222"))
                    {
                        // The first and second 7F2222 replies mark the driver card as absent and
                        // request the working state; the third sets commandHitCount back to 0 and
                        // jumps straight to time/date, so repeated 7F2222 replies still end in an
                        // upload.
                        App.retryCount = 0;
                        commandHitCount++;
                        if (commandHitCount >= 3)
                        {
                            commandHitCount = 0;
                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
                            return;
                        }

                        // The stored driver card number and name are emptied, so the report and
                        // the preferences no longer show the previous driver.
                        PreferencesUtil.DriverCardNumber = string.Empty;
                        PreferencesUtil.DriverName = string.Empty;
                        IsWithoutCard = true;
                        quariRexCounterBean.isDriverCard = false;
                        BaseViewModel.IsDriverCardAvailable = false;
                        BaseViewModel.IsPeriodicCardCheck = false;
                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);
                    }
                    else
                    {
                        // Any other reply counts as a success and clears the resend counter.
                        App.retryCount = 0;
                        if (iface == KLINE)
                        {
                            commandHitCount = 0;

                            // The header is the four characters from index 2; for a reply starting
                            // 62F931 it is F931.
                            var requestHeader = replyData.Substring(2, 4);
                            switch (requestHeader)
                            {
                                // The working state is parsed in both branches; only a run with a
                                // card also sets the card type and App.DriverStatus and, in the
                                // full chain, goes on to the sixteen parameters.
                                case DTCOConstants.DRIVER_WORKINGSTATE_REQUEST:
                                    {
                                        if (IsWithoutCard == false)
                                        {
                                            quariRexCounterBean.driverStatus = DTCOHelper.ReturnDriverStatus(replyData);
                                            quariRexCounterBean.driverState = DTCOHelper.ReturnDriverState(quariRexCounterBean.driverStatus);
                                            quariRexCounterBean.driverCardType = 0;
                                            App.DriverStatus = quariRexCounterBean.driverStatus;

                                            if (App.SlClient != null)
                                            {
                                                if (!IsGPSSending)
                                                {
                                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_QUARIREX_SIXTEEN_PARAMETERS)), 2);
                                                }
                                                else
                                                {
                                                    App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            quariRexCounterBean.driverStatus = DTCOHelper.ReturnDriverStatus(replyData);
                                            quariRexCounterBean.driverState = DTCOHelper.ReturnDriverState(quariRexCounterBean.driverStatus);
                                            if (App.SlClient != null)
                                            {
                                                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
                                            }
                                        }
                                        // A null or whitespace state becomes an empty string in
                                        // the report.
                                        if (string.IsNullOrWhiteSpace(quariRexCounterBean.driverState))
                                            quariRexCounterBean.driverState = "";
                                    }
                                    break;

                                // A driver-name reply means a card is present, so the no-card mode
                                // ends; the name is written both to the bean and to the
                                // preferences.
                                case DTCOConstants.DRIVER_1_NAME:
                                    {
                                        IsWithoutCard = false;
                                        quariRexCounterBean.isDriverCard = true;
                                        PreferencesUtil.DriverName = quariRexCounterBean.driverName = DTCOHelper.ReturnDriverNameWithEncoding(replyData);
                                        // Full chain asks for the card number next; the short
                                        // chain has already done so and moves on to the working
                                        // state.
                                        if (!IsGPSSending)
                                        {
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), 2);
                                        }
                                        else
                                        {
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);
                                        }
                                    }
                                    break;

                                // In the short chain this is the first reply, and the driver name
                                // is asked for next; in the full chain the working state follows.
                                case DTCOConstants.DRIVER_CARD_NUMBER:
                                    {
                                        quariRexCounterBean.driverCardNumber = PreferencesUtil.DriverCardNumber = DTCOHelper.ReturnCardNumber(replyData);
                                        if (!IsGPSSending)
                                        {
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);
                                        }
                                        else
                                        {
                                            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_NAME)), 2);
                                        }
                                    }
                                    break;

                                // Receiving this reply marks the counter feature as enabled in the
                                // preferences; only the HHMM values and the extended/reduced
                                // counts are copied into the bean.
                                case DTCOConstants.SIXTEEN_PARAMETERS:
                                    {
                                        PreferencesUtil.IsQUARIREXCounterEnabled = true;

                                        //QUARIREX Counter Parameters
                                        objCounterParameters.SixteenParameters = DTCOHelper.GetSixteenParameters(replyData);
                                        objCounterParameters.SixteenParametersHHMM = DTCOHelper.GetSixteenParametersHHMM(replyData);

                                        quariRexCounterBean.durationOfNextDailyRestPeriod = objCounterParameters.SixteenParametersHHMM.DurationOfNextDailyRestPeriod;
                                        quariRexCounterBean.durationOfNextDrivingPeriod = objCounterParameters.SixteenParametersHHMM.DurationOfNextDrivingPeriod;
                                        quariRexCounterBean.durationOfNextRestBreak = objCounterParameters.SixteenParametersHHMM.DurationOfNextRestBreak;
                                        quariRexCounterBean.durationOfNextWeeklyRestPeriod = objCounterParameters.SixteenParametersHHMM.DurationOfNextWeeklyRestPeriod;
                                        quariRexCounterBean.openCompensationInTheLastWeek = objCounterParameters.SixteenParametersHHMM.OpenCompensationInTheLastWeek;
                                        quariRexCounterBean.openCompensationInTheSecondWeekBeforeLast = objCounterParameters.SixteenParametersHHMM.OpenCompensationInTheSecondWeekBeforeLast;
                                        quariRexCounterBean.openCompensationInTheWeekBeforeLast = objCounterParameters.SixteenParametersHHMM.OpenCompensationInTheWeekBeforeLast;
                                        quariRexCounterBean.remainingCurrentDailyDrivingTime = objCounterParameters.SixteenParametersHHMM.RemainingCurrentDailyDrivingTime;
                                        quariRexCounterBean.remainingCurrentDrivingTime = objCounterParameters.SixteenParametersHHMM.RemainingCurrentDrivingTime;
                                        quariRexCounterBean.remainingDrivingTimeOfCurrentWeek = objCounterParameters.SixteenParametersHHMM.RemainingDrivingTimeOfCurrentWeek;
                                        quariRexCounterBean.remainingDurationOfCurrentBreakRest = objCounterParameters.SixteenParametersHHMM.RemainingDurationOfCurrentBreakRest;
                                        quariRexCounterBean.remainingTimeTillNextDailyRestPeriod = objCounterParameters.SixteenParametersHHMM.RemainingTimeTillNextDailyRestPeriod;
                                        quariRexCounterBean.remainingTimeTillNextRestBreak = objCounterParameters.SixteenParametersHHMM.RemainingTimeTillNextRestBreak;
                                        quariRexCounterBean.remainingTimeTillNextWeeklyRestPeriod = objCounterParameters.SixteenParametersHHMM.RemainingTimeTillNextWeeklyRestPeriod;
                                        quariRexCounterBean.timeBeforeStartOfNextDrivingPeriod = objCounterParameters.SixteenParametersHHMM.TimeBeforeStartOfNextDrivingPeriod;
                                        quariRexCounterBean.extendedDrivingDays = objCounterParameters.SixteenParametersHHMM.ExtendedAndReducedParameters.ExtendedDrivingDays;
                                        quariRexCounterBean.reducedRests = objCounterParameters.SixteenParametersHHMM.ExtendedAndReducedParameters.ReducedRests;

                                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK)), 2);
                                    }
                                    break;

                                case DTCOConstants.CUMULATED_DRIVING_TIME_PREVIOUS_AND_CURRENT_WEEK:
                                    // CalcTime turns the parsed value into the HHMM form stored
                                    // next to it.
                                    quariRexCounterBean.cumulatedDrivingTimePreviousAndCurrentWeek = DTCOHelper.GetCumulatedDrivingTimePreviousAndCurrentWeek(replyData);
                                    quariRexCounterBean.cumulatedDrivingTimePreviousAndCurrentWeekHHMM = DTCOHelper.CalcTime(quariRexCounterBean.cumulatedDrivingTimePreviousAndCurrentWeek);

                                    // The reply to this request carries the
                                    // ELAPSED_DURATION_OF_CURRENT_ACTIVITY header handled below.
                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_CURRENT_DURATION_OF_ONGOING_ACTIVITY)), 2);

                                    break;

                                case DTCOConstants.ELAPSED_DURATION_OF_CURRENT_ACTIVITY:
                                    quariRexCounterBean.elapsedDurationOfCurrentActivity = DTCOHelper.GetElapsedDurationOfCurrentActivity(replyData);
                                    quariRexCounterBean.elapsedDurationOfCurrentActivityHHMM = DTCOHelper.GetElapsedDurationOfCurrentActivityHHMM(replyData);

                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TACHOGRAPHVEHICLE_SPEED)), 2);

                                    break;

                                case DTCOConstants.TACHOGRAPHVEHICLE_SPEED:
                                    // Speed is stored, then the voltages are requested.
                                    quariRexCounterBean.tachographVehicleSpeed = DTCOHelper.ReturnSpeed(replyData);

                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TACHOGRAPH_VOLTAGE)), 2);
                                    break;

                                case DTCOConstants.TACHOGRAPH_VOLTAGE:
                                    quariRexCounterBean.a1Voltage = DTCOHelper.ReturnA1Voltage(replyData);
                                    quariRexCounterBean.a2Voltage = DTCOHelper.ReturnA2Voltage(replyData);

                                    // Only tachographs at DTCO_2_2 or later are asked for the two
                                    // extended QUARIREX blocks. Older units go straight to time/date.
                                    if (PreferencesUtil.DTCOVersion >= DTCOConstants.DTCO_2_2)
                                    {
                                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_QUARIREX1_EXTENDED)), 2);
                                    }
                                    else
                                    {
                                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
                                    }
                                    break;

                                // GetMinutes reads the field between offsets 6 and 10 of the hex
                                // reply; the break type is stored as the number's text.
                                case DTCOConstants.QUARIREX1_EXTENDED:
                                    quariRexCounterBean.remainingDrivingTimeTillNextWeeklyRestPeriod = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 6, 10));
                                    quariRexCounterBean.typeOfNextBreakRest = DTCOHelper.GetMinutes(replyData, 10, 12).ToString() ?? "";

                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_QUARIREX2_EXTENDED)), 2);
                                    break;

                                case DTCOConstants.QUARIREX2_EXTENDED:

                                    // Fields are read back to back from offset 6: seven
                                    // four-character values up to offset 34, two two-character
                                    // weekly rest values at 34 and 36, then two more
                                    // four-character values up to 46; a shorter reply throws into
                                    // the catch block, which uploads what has been gathered.
                                    quariRexCounterBean.continuousDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 6, 10));
                                    quariRexCounterBean.dailyDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 10, 14));
                                    quariRexCounterBean._2WeeksDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 14, 18));
                                    quariRexCounterBean.weeklyDrivingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 18, 22));
                                    quariRexCounterBean.cumulativeBreakTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 22, 26));
                                    quariRexCounterBean.durationOfCurrentRest = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 26, 30));

                                    // This is used to calculate the rest break
                                    PreferencesUtil.DurationOfCurrentRest = DTCOHelper.GetMinutes(replyData, 26, 30).ToString() ?? "";

                                    quariRexCounterBean.durationOfCurrentRestPeriod = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 30, 34));
                                    quariRexCounterBean.detectedWeeklyRestsForCurrentWeek = DTCOHelper.WeeklyRestsCalculator(replyData.Substring(34, 2)) ?? "";
                                    quariRexCounterBean.detectedWeeklyRestsForLastWeek = DTCOHelper.WeeklyRestsCalculator(replyData.Substring(36, 2)) ?? "";

                                    quariRexCounterBean.currentDailyWorkingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 38, 42));
                                    quariRexCounterBean.currentWeekWorkingTime = DTCOHelper.CalcTime(DTCOHelper.GetMinutes(replyData, 42, 46));
                                    // Also set again in the time/date step, so both paths end with
                                    // the same value.
                                    quariRexCounterBean.vehicleRegistrationNumber = PreferencesUtil.VRN;

                                    // Full chain reaches the CAN steps only through this reply,
                                    // which needs a DTCO_2_2 or later unit.
                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_CONFIG)), 2);

                                    break;

                                // Config reply first resets and sets the CAN flags, then the first
                                // configured CAN request is sent, or time/date when none is
                                // configured.
                                case DTCOConstants.VEHICLE_CAN_CONFIG_RESPONSE:
                                    ConsoleManager.WriteLine($"Config Command Reply Data: {replyData}");
                                    ValidateCommandConfigured(replyData);
                                    ExecuteConfiguredCommand();
                                    break;

                                case DTCOConstants.VEHICLE_CAN_1:
                                    // Marked EXECUTED before ExecuteConfiguredCommand runs, so the
                                    // next call moves on to the following flag instead of
                                    // requesting fuel again.
                                    IS_CAN_PGN_FUEL = ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED;
                                    quariRexCounterBean.fuelConsumption = Util.Can1Cal(replyData);
                                    ExecuteConfiguredCommand();
                                    break;
                                case DTCOConstants.VEHICLE_CAN_2:
                                    IS_CAN_PGN_EEC = ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED;
                                    // Util.Can2Cal must yield at least two items; they are joined
                                    // as "first,second".
                                    List<string> can2 = new List<string>(Util.Can2Cal(replyData));
                                    quariRexCounterBean.electronicEngineController = can2[0] + "," + can2[1];
                                    ExecuteConfiguredCommand();
                                    break;
                                // Four replies complete the tell-tale set: replies 1 to 3 leave
                                // the flag FOUND, so ExecuteConfiguredCommand requests CAN_3
                                // again; the fourth sets EXECUTED and builds the status. Any extra
                                // reply only keeps the flag at EXECUTED.
                                case DTCOConstants.VEHICLE_CAN_3:
                                    {
                                        countCAN3Commands++;
                                        ttlData.Add(replyData);
                                        if (countCAN3Commands == 4)
                                        {
                                            IS_CAN_PGN_TTL = ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED;
                                            var result = Util.Can3Cal(ttlData);
                                            List<TTLData> items = new List<TTLData>(result);
                                            // Duplicates are removed by keeping each item only at
                                            // the first index IndexOf finds for it, which relies
                                            // on TTLData equality.
                                            IEnumerable<TTLData> uniqueData = items.Where((item, index) => items.IndexOf(item) == index);

                                            List<string> finalList = new List<string>();
                                            foreach (TTLData data in uniqueData)
                                            {
                                                // Only the key is lower-cased; BlockId 2 and
                                                // TtlNumber 5 give "block_2_5" followed by a colon
                                                // and the status as it came.
                                                string key = $"block_{data.BlockId}_{data.TtlNumber}".ToLower();
                                                string value = data.TtlStatus;
                                                finalList.Add($"{key}:{value}");
                                            }

                                            // "NA" remains when no entries were built; otherwise
                                            // the field holds a JSON array of the key:status
                                            // strings.
                                            quariRexCounterBean.fmsTellTaleStatus = "NA";
                                            if (finalList.Count != 0)
                                                quariRexCounterBean.fmsTellTaleStatus = JsonConvert.SerializeObject(finalList);

                                            // Buffer is emptied, but the count is only reset in
                                            // InitiateCounter, so any later CAN_3 reply in the
                                            // same cycle takes the greater-than-four branch.
                                            ttlData.Clear();
                                        }
                                        else if (countCAN3Commands < 4)
                                        {
                                            IS_CAN_PGN_TTL = ViewModels.VehicleData.COMMAND_CONFIG.FOUND;
                                        }
                                        else if (countCAN3Commands > 4)
                                        {
                                            IS_CAN_PGN_TTL = ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED;
                                        }
                                        ExecuteConfiguredCommand();
                                    }
                                    break;
                                // Weight reply is the only way into the distance, engine-speed and
                                // IMS-speed requests; without a configured weight PGN,
                                // ExecuteConfiguredCommand goes from the last CAN step straight to
                                // time/date.
                                case DTCOConstants.VEHICLE_CAN_4:
                                    IS_CAN_PGN_WEIGHT = ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED;
                                    quariRexCounterBean.combinationVehicleWeight = Util.Can4Cal(replyData);
                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_HIGH_RES_VEH_DIS)), 2);
                                    break;
                                case DTCOConstants.HIGH_RES_VEH_DIS:
                                    quariRexCounterBean.highResolutionTotalVehicleDistance = Util.GetHighResDistance(replyData);
                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_HIGH_RES_TRIP_DIS)), 2);
                                    break;
                                case DTCOConstants.HIGH_RES_TRIP_DIS:
                                    quariRexCounterBean.highResolutionTripDistance = Util.GetHighResDistance(replyData);

                                    if (string.IsNullOrWhiteSpace(quariRexCounterBean.highResolutionTripDistance))
                                        quariRexCounterBean.highResolutionTripDistance = "";

                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_ENGINE_SPEED)), 2);
                                    break;
                                case DTCOConstants.ENGINE_SPEED:
                                    quariRexCounterBean.engineSpeed = Util.GetEngineSpeed(replyData);
                                    if (string.IsNullOrWhiteSpace(quariRexCounterBean.engineSpeed))
                                        quariRexCounterBean.engineSpeed = "";

                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_IMS_SPEED)), 2);
                                    break;
                                case DTCOConstants.IMS_SPEED:
                                    // IMS speed is parsed with the same helper as engine speed.
                                    quariRexCounterBean.imsSpeed = Util.GetEngineSpeed(replyData);
                                    if (string.IsNullOrWhiteSpace(quariRexCounterBean.imsSpeed))
                                        quariRexCounterBean.imsSpeed = "";

                                    App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
                                    break;
                                // Final step of every chain: the remaining fields come from stored
                                // preferences, the JSON is uploaded, and the bean is set to null
                                // before control moves on.
                                case DTCOConstants.TIMEDATE_REQUEST:
                                    {
                                        quariRexCounterBean.strQUARIREXCounter = "1";
                                        quariRexCounterBean.timeAppendage_new = $"{DTCOHelper.GetDTCODateTime(replyData)}";
                                        quariRexCounterBean.serialNumber = PreferencesUtil.ZensaVioSerialNumber;
                                        quariRexCounterBean.load = PreferencesUtil.VehicleLoadValue.ToString();
                                        quariRexCounterBean.vin = PreferencesUtil.VIN;
                                        quariRexCounterBean.vehicleRegistrationNumber = PreferencesUtil.VRN;
                                        quariRexCounterBean.userId = PreferencesUtil.LoginUserName;
                                        quariRexCounterBean.dtcoVersion = PreferencesUtil.DTCOVersionFull;
                                        quariRexCounterBean.GPSSource = "2";
                                        quariRexCounterBean.driver2Name = PreferencesUtil.CoDriverName;
                                        quariRexCounterBean.driver2CardNumber = PreferencesUtil.CoDriverCardNumber;
                                        quariRexCounterBean.DTCOSerialNumber = PreferencesUtil.ECUNumber;

                                        // Location fields are filled only when GPS data is enabled
                                        // and a location exists; otherwise they keep their bean
                                        // defaults.
                                        if (PreferencesUtil.IsGPSDataEnabled)
                                        {
                                            if (App.GpsLocation != null)
                                            {
                                                quariRexCounterBean.latitude = (App.GpsLocation.Latitude).ToString() ?? "";
                                                quariRexCounterBean.longitude = (App.GpsLocation.Longitude).ToString() ?? "";
                                                quariRexCounterBean.accuracy = (App.GpsLocation.Accuracy).ToString() ?? "";
                                                quariRexCounterBean.gpsTimeStamp = DateTimeHelper.GetUnixMilliseconds(App.GpsLocation.TimeStamp).ToString() ?? "";
                                            }
                                        }

                                        string quariRexCounterBeanString = JsonConvert.SerializeObject(quariRexCounterBean);
                                        ConsoleManager.WriteLine($"QUARIREXCounter JSON string : {quariRexCounterBeanString}");
                                        // SendQUARIREXCounterBean is async void and is not
                                        // awaited, so the bean is cleared and control moves on
                                        // while the upload may still be running.
                                        SendQUARIREXCounterBean(quariRexCounterBeanString);
                                        quariRexCounterBean = null;
                                        objCounterParameters = null;

                                        if (App.nextService == 1)
                                        {
                                            await Task.Run(() =>
                                            {
                                                PeriodicCallWarning periodic = new PeriodicCallWarning(0);
                                            }).ConfigureAwait(false);
                                        }
                                        else
                                        {
                                            Changelistner();
                                        }
                                    }
                                    break;

                                default:
                                    // Unknown header: with defBool set by SessionOpened, one
                                    // request for time/date is tried, and a second unknown header
                                    // ends the cycle.
                                    ConsoleManager.WriteLine("---Default---");
                                    if (defBool == true)
                                    {
                                        defBool = false;
                                        App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
                                    }
                                    else
                                    {
                                        Changelistner();
                                    }
                                    break;

                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Partial values are still uploaded; a null bean, as after a completed cycle, is
                // skipped.
                if (quariRexCounterBean != null)
                {
                    string quariRexCounterBeanString = JsonConvert.SerializeObject(quariRexCounterBean);
                    ConsoleManager.WriteLine($"Exception - QUARIREXCounter JSON string : {quariRexCounterBeanString}");
                    SendQUARIREXCounterBean(quariRexCounterBeanString);
                }
                quariRexCounterBean = null;
                objCounterParameters = null;

                // Unlike the normal path, nextService is cleared here before the warning task is
                // constructed.
                if (App.nextService == 1)
                {
                    App.nextService = 0;
                    await Task.Run(() =>
                    {
                        PeriodicCallWarning periodic = new PeriodicCallWarning(0);
                    }).ConfigureAwait(false);
                }
                else
                {
                    Changelistner();
                }
            }
        }

        /// <summary>
        /// Ends this service: clears currService, nextService and IsBglistner, hides the loading
        /// indicator only when MTapped is 0, then swaps listeners on the shared static list. When
        /// its first entry is present, the entry at index 1 is removed, RMode is restored from
        /// LastMode, and the first entry is added again.
        /// </summary>
        private void Changelistner()
        {
            App.currService = 0;
            if (App.MTapped == 0)
            {
                Device.BeginInvokeOnMainThread(() => { HideLoading(); });
            }
            App.nextService = 0;
            App.IsBglistner = false;

            // With no client or an empty listener list only the flags above change; a null first
            // entry just hides the loading indicator.
            if (App.SlClient != null && ZensaVioClient.mListener.Count > 0)
            {
                var listner = ZensaVioClient.mListener[0];
                if (listner != null)
                {
                    var listner1 = ZensaVioClient.mListener[1];
                    App.SlClient.RemoveZensaVioListener(listner1);
                    App.RMode = App.LastMode;
                    App.LastMode = ReplyMode.NULL;
                    App.SlClient.AddZensaVioListener(listner);
                    return;
                }
                HideLoading();
            }

        }

        /// <summary>
        /// Uploads one report. Without Internet access it shows a toast worded for the chain in use
        /// and returns; empty JSON and a sender that cannot be created also return silently. The
        /// outcome arrives later through OnSuccess or OnError, since RabbitMQManager was given this
        /// instance as its callback.
        /// </summary>
        private async void SendQUARIREXCounterBean(string json_data)
        {
            bool isConnected = IsConnect();
            if (!isConnected)
            {
                ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("vdodatasendingfailed")}");
                if (!IsGPSSending)
                {
                    Utility.ToastLong($"{TranslateExtension.ProvideValue("vdodatasendingfailed")}");
                }
                else
                {
                    Utility.ToastLong($"{TranslateExtension.ProvideValue("gpsdatasendingfailed")}");
                }

                return;
            }

            if (string.IsNullOrWhiteSpace(json_data))
            {
                return;
            }

            // A second null check follows because creating the sender may still leave it null.
            if (rabbitMQ == null)
            {
                InitializeRabbitMQ();
            }

            if (rabbitMQ == null)
            {
                return;
            }
          
            // The header has an empty TO, the login user as FROM, the user token as ACCOUNT_ID,
            // the QUARIREX type and the fixed priority, followed by the JSON body. App.UserInfo must
            // not be null here.
            var newmessage = $"{$"{TGConstants.TO}"}{string.Empty}{$"{TGConstants.FROM}"}{ PreferencesUtil.LoginUserName}{$"{TGConstants.ACCOUNT_ID}{App.UserInfo.token}"}{$"{TGConstants.TYPE}"}{$"{TGConstants.TYPE_VALUE_QUARIREX}"}{$"{TGConstants.PRIORITY}"}{TGConstants.PRIORITY_VALUE}{$"{TGConstants.BODY}"}{json_data}";
            // The send runs on a thread pool thread; ConfigureAwait(false) keeps the rest of this
            // method off the caller's context.
            await Task.Run(() =>
            {
                rabbitMQ.Send(newmessage);
            }).ConfigureAwait(false);
        }

        public void SessionClosed(ZensaVioClient client)
        {
        }

        /// <summary>
        /// Starts the request chain once the session is open. While another reply mode is active it
        /// waits 5 seconds, saves that mode in LastMode for Changelistner to restore, and switches
        /// RMode to NULL; otherwise it waits 1 second. Both paths set defBool and reset the
        /// first-reply gate before sending the first request.
        /// </summary>
        public async void SessionOpened(ZensaVioClient client, int id)
        {
            ConsoleManager.WriteLine($"SessionOpened for DTCO : {PreferencesUtil.DTCOVersion}");
            if (App.RMode != ReplyMode.NULL)
            {
                await Task.Delay(5000).ContinueWith((t) =>
                {
                    defBool = true;
                    App.LastMode = App.RMode;
                    App.RMode = ReplyMode.NULL;
                    firstCommandReceive = false;
                    RestartSession();
                }).ConfigureAwait(false);
            }
            else
            {
                defBool = true;
                await Task.Delay(1000);
                firstCommandReceive = false;
                RestartSession();
            }
        }

        /// <summary>
        /// Marks this as the current service with currService 2, which Changelistner sets back to
        /// 0, then sends the first request of the chain.
        /// </summary>
        private void RestartSession()
        {
            App.currService = 2;
            InitiateCounter();
        }
        #endregion

        //*** End ***

        //*** RabbitMQManager Section ***
        #region IRabbitCallback
        public override void StartFetching()
        {
        }

        /// <summary>
        /// No action is needed here; uploads are started from the time/date step.
        /// </summary>
        public override void StopFetching()
        {

        }

        /// <summary>
        /// The toast shown depends on whether GPS is enabled and has a fix, and on whether this was
        /// the full QUARIREX chain or the GPS-only chain. The QUARIREX upload date is recorded only for the
        /// full chain.
        /// </summary>
        public void OnSuccess(object message, bool isReceived)
        {
            if (PreferencesUtil.IsGPSDataEnabled)
            {
                if (App.GpsLocation != null)
                {
                    // GPS upload date is recorded for both chains whenever a location was
                    // available at this point.
                    PreferencesUtil.GPSUploadDate = DateTime.Now;
                    if (!IsGPSSending)
                    {
                        ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("vdocounterdatasenttotisweb")}");
                        Utility.ToastShort($"{TranslateExtension.ProvideValue("vdocounterdatasenttotisweb")}");
                    }
                    else
                    {
                        ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("gpsdatasenttotisweb")}");
                        Utility.ToastShort($"{TranslateExtension.ProvideValue("gpsdatasenttotisweb")}");
                    }
                }
                else
                {
                    if (!IsGPSSending)
                    {
                        ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("quarirex_counter_data_no_gps_fix")}");
                        Utility.ToastShort($"{TranslateExtension.ProvideValue("quarirex_counter_data_no_gps_fix")}");
                    }
                    else
                    {
                        ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("data_no_gps_fix")}");
                        Utility.ToastShort($"{TranslateExtension.ProvideValue("data_no_gps_fix")}");
                    }
                }
            }
            else
            {
                if (!IsGPSSending)
                {
                    ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("quarirex_counter_gps_unchecked")}");
                    Utility.ToastShort($"{TranslateExtension.ProvideValue("quarirex_counter_gps_unchecked")}");
                }
                else
                {
                    ConsoleManager.WriteLine($"{TranslateExtension.ProvideValue("remote_control_gps_unchecked")}");
                    Utility.ToastShort($"{TranslateExtension.ProvideValue("remote_control_gps_unchecked")}");
                }
            }

            if (!IsGPSSending)
                PreferencesUtil.QUARIREXCounterUploadDate = DateTime.Now;
        }

        public void OnUpdate(object message, bool isReceived)
        {
        }

        /// <summary>
        /// Failure is only logged: no toast, no retry, and neither upload date changes.
        /// </summary>
        public void OnError(object error, bool isSendingError = false)
        {
            ConsoleManager.WriteLine($"Error sending QUARIREX Counter");
        }
        #endregion
        //*** END ***

        //*** Common methods ***
        private void InitiateCounter()
        {
            // Clears the CAN_3 counter so a new cycle needs four fresh replies;
            // DoesDTCOVersionQualify picks the chain, which decides whether the first request asks
            // for the driver name or the card number.
            countCAN3Commands = 0;
            if (DTCOHelper.DoesDTCOVersionQualify())
            {
                IsGPSSending = false;
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_NAME)), 2);
            }
            else
            {
                IsGPSSending = true;
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_CARD_NUMBER)), 2);
            }
        }

        /// <summary>
        /// Sets all eight flags back to NOT_FOUND, then marks each of the four CAN requests FOUND
        /// when its PGN constant or its response constant occurs anywhere in the reply, ignoring
        /// case. The distance flag is always set to FOUND.
        /// </summary>
        private void ValidateCommandConfigured(string replyData)
        {
            IS_CAN_PGN_FUEL = IS_CAN_PGN_EEC = IS_CAN_PGN_TTL = IS_CAN_PGN_WEIGHT = IS_CAN_PGN_DISTANCE = IS_CAN_PGN_TRIP_DISTANCE = IS_CAN_PGN_ENGINE_SPEED = IS_CAN_PGN_IMS_SPEED = ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND;
            if ((replyData.IndexOf(DTCOConstants.CAN_PGN_FUEL_CONSUMPTION, StringComparison.InvariantCultureIgnoreCase) != -1) || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_1, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_FUEL = ViewModels.VehicleData.COMMAND_CONFIG.FOUND;
            }
            if ((replyData.IndexOf(DTCOConstants.CAN_PGN_EEC, StringComparison.InvariantCultureIgnoreCase) != -1) || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_2, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_EEC = ViewModels.VehicleData.COMMAND_CONFIG.FOUND;
            }
            if ((replyData.IndexOf(DTCOConstants.CAN_PGN_TTL, StringComparison.InvariantCultureIgnoreCase) != -1) || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_3, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_TTL = ViewModels.VehicleData.COMMAND_CONFIG.FOUND;
            }
            if ((replyData.IndexOf(DTCOConstants.CAN_PGN_VEHICLE_WEIGHT, StringComparison.InvariantCultureIgnoreCase) != -1) || replyData.IndexOf(DTCOConstants.RESPONSE_VEHICLE_CAN_4, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                IS_CAN_PGN_WEIGHT = ViewModels.VehicleData.COMMAND_CONFIG.FOUND;
            }
            IS_CAN_PGN_DISTANCE = ViewModels.VehicleData.COMMAND_CONFIG.FOUND;
        }

        /// <summary>
        /// Sends exactly one request per call in a fixed order (fuel, EEC, tell-tales, weight) and
        /// falls back to time/date; each CAN reply handler marks its flag EXECUTED before calling
        /// back in. Example: with only EEC and weight found, the first call sends CAN_2, the CAN_2
        /// reply leads to CAN_4, and the CAN_4 reply continues with the distance requests.
        /// </summary>
        private void ExecuteConfiguredCommand()
        {
            // No client means no request is sent and the chain stops here.
            if (App.SlClient == null)
                return;

            if (IS_CAN_PGN_FUEL != ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_FUEL != ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED)
            {
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_1)), 2);
            }
            else if (IS_CAN_PGN_EEC != ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_EEC != ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED)
            {
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_2)), 2);
            }
            else if (IS_CAN_PGN_TTL != ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_TTL != ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED)
            {
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_3)), 2);
            }
            else if (IS_CAN_PGN_WEIGHT != ViewModels.VehicleData.COMMAND_CONFIG.NOT_FOUND && IS_CAN_PGN_WEIGHT != ViewModels.VehicleData.COMMAND_CONFIG.EXECUTED)
            {
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_VEHICLE_CAN_4)), 2);
            }
            else
            {
                App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_TIMEDATE)), 2);
            }
        }

        /// <summary>
        /// Only NetworkAccess.Internet counts as connected; constrained, local-only or unknown
        /// access all return false.
        /// </summary>
        private static bool IsConnect()
        {
            ConsoleManager.WriteLine($"NETWORK ACCESS : {Connectivity.NetworkAccess}");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            return false;
        }
        //*** End ***
    }
}
