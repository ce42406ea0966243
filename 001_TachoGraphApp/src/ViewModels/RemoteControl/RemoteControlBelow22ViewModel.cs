/*
 * Mirrors the device's two-row display and buttons over a ZensaVio client. Once a session opens it
 * builds a parser, registers with the shared KLineCommandHandler and starts an LCDContentUpdater,
 * whose frames arrive in OnLcdDataReady. Button presses go through RemoteControlButtonCommand to
 * the handler, and each successful command is followed by a "22FD02" request. Replies come back
 * through Receive and OnRemoteCommandCallback, which update the activity icon and pass replies on
 * to the handler. On the manual entry screen a cursor moves over six positions; which positions
 * can be edited is worked out again for each entry, and the selected field is blanked on alternate
 * frames. Printouts stop LCD polling and hand control to a DriverPrintoutSequence or PrintOutView,
 * and connection loss or errors stop polling and can navigate back to the connect view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22;
using TachoGraphApp.Views.AppSupport;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    /// <summary>
    /// One instance takes callbacks from the ZensaVio client, the shared handler (connection
    /// status, command status and commands) and printout sequences, so every one of these paths
    /// changes the same fields below.
    /// </summary>
    public class RemoteControlBelow22ViewModel : BaseViewModel, ISequenceListener, ISequenceExecutor, ISequenceSettingsListener, ZensaVioListener, RemoteControlBelow22.IDTCOConnectionStatus, RemoteControlBelow22.IDTCOCommandSatus, RemoteControlBelow22.ICommandListener
    {

        /// <summary>
        /// Static, so the handler set through SetProgressHandler is shared by every instance of
        /// this view model.
        /// </summary>
        public static ICircularProgressHandler progressHandler = null;

        /// <summary>
        /// Sequence created by StartSequence; it is replaced only for the three printout IDs.
        /// </summary>
        private ISequenceExecutor m_sequence;

        /// <summary>
        /// Menu model loaded in Init and handed to each sequence, so Init must run before a
        /// printout starts or the sequence receives null.
        /// </summary>
        private AbstractMenuStateModel m_graph;

        /// <summary>
        /// Kept by the print command so OnSequenceSettingsAccepted can restart the same sequence.
        /// </summary>
        private SequenceID m_sequenceType;

        private PrintProgressModel printProgress;

        public PrintProgressModel PrintProgress
        {
            get { return printProgress; }
            set
            {
                if (value != printProgress)
                {
                    printProgress = value;
                    OnPropertyChanged(nameof(PrintProgress));
                }
            }
        }

        /// <summary>
        /// Set by PrintSequence when the print page is pushed; nothing in this class clears it.
        /// </summary>
        public bool IsNextPagePrintSequence = false;

        /// <summary>
        /// Must be called before use: it creates the progress model, registers for connection
        /// status with the shared handler, and builds and loads the menu graph used by printout
        /// sequences.
        /// </summary>
        public void Init()
        {
            PrintProgress = new PrintProgressModel();
            KLineCommandHandler.Instance.RegisterDTCOConnListener(this);
            m_graph = new MenuStateGraph();
            m_graph.LoadModel();
        }

        public void SetProgressHandler(ICircularProgressHandler _handler)
        {
            progressHandler = _handler;
        }

        /// <summary>
        /// Command parameter that sends a press to PrintSequence instead of to the device.
        /// </summary>
        public const string PRINT_SEQUENCE = "PRINT_SEQUENCE";
        /// <summary>
        /// Button codes sent through the handler. OnCommandSuccess compares against them without
        /// their first two characters, so "BB0107" is matched as "0107".
        /// </summary>
        public const string DTCO_CMD_BTN_ACTIVITY_LEFT = "BB0101";
        public const string DTCO_CMD_BTN_EJECT_LEFT = "BB0102";
        public const string DTCO_CMD_BTN_EJECT_RIGHT = "BB0103";
        public const string DTCO_CMD_BTN_ACTIVITY_RIGHT = "BB0104";
        public const string DTCO_CMD_BTN_DOWN = "BB0105";
        public const string DTCO_CMD_BTN_UP = "BB0106";
        public const string DTCO_CMD_BTN_BACK = "BB0107";
        public const string DTCO_CMD_BTN_OK = "BB0108";
        private const string QUESTION_MARK = "?";
        private const string SPACE = " ";
        /// <summary>
        /// Four-character screen identifiers compared against menuState, which OnLcdDataReady reads
        /// from offset 386 of each frame.
        /// </summary>
        private const string ADDITIONAL_ENTRY_SCREEN = "300C";
        private const string LOCATION_SCREEN = "400C";
        private const string MAIN_MANUAL_SCREEN = "100E";
        private const string CONFIRM_ENTRY_SCREEN = "700E";
        private const string TIMEOUT_ENTRY_ADDITION_SCREEN = "740C";
        private const string TIMEOUT_OTHER_SCREENS = "710E";
        private const string END_COUNTRY = "120E";
        private const string BEGIN_COUNTRY = "130E";
        private const string END_COUNTRY_SCREEN = "200E";
        private const string BEGIN_COUNTRY_SCREEN = "400E";
        /// <summary>
        /// Index 0 to 5 into possible_cursor_positions; Translate turns it into a character column
        /// for blinking.
        /// </summary>
        private int currentCursorPosition = 0;
        /// <summary>
        /// Number of position snapshots stored in orignal_possible_cursor_positions; set to
        /// record_count when the confirm screen appears.
        /// </summary>
        private int orignal_manual_entry_no = 0;
        /// <summary>
        /// Raised each time a new entry is first shown on the main manual screen; read and cleared
        /// on the confirm screen.
        /// </summary>
        private int record_count = 0;
        /// <summary>
        /// Index of the next stored snapshot to replay while onceRejected is set; reset to 0 on the
        /// confirm screen.
        /// </summary>
        private int rejected_manual_entry_no = 0;
        private int no_of_rejections = 0;
        /// <summary>
        /// Hour and minute fields taken from the entry row only while no rejection is active; later
        /// compared to decide whether the minute position stays editable.
        /// </summary>
        private string hour;
        private string min;
        private KLineCommandHandler mDTCOCmdHandler;
        /// <summary>
        /// False until the first reply arrives. Error uses it to tell a startup failure, which
        /// rebuilds everything, from a later one.
        /// </summary>
        private bool firstCommandReceive;
        private DTCOLCDContentData m_lcdDataParser;
        private LCDContentUpdater m_LCDUpdater;
        /// <summary>
        /// Per-instance resend counter for error codes -1 and -2, separate from App.retryCount.
        /// </summary>
        private int retryCount;
        public static bool isAppWentToBg = false;
        public static bool isWindowFocused = false;
        public static bool isMenuOpened = false;
        public static bool isBackPressed = false;
        private static string code = string.Empty;
        private static string con = string.Empty;

        #region Bindable Properties

        /// <summary>
        /// Bound display rows and icon; each setter raises a change only when the value really
        /// differs.
        /// </summary>
        private string _displayFirstRow = string.Empty;

        public string DisplayFirstRow
        {
            get
            {
                return _displayFirstRow;
            }
            set
            {
                if (value != _displayFirstRow)
                {
                    _displayFirstRow = value;
                    OnPropertyChanged(nameof(DisplayFirstRow));
                }
            }
        }

        private string _displaySecondRow = string.Empty;

        public string DisplaySecondRow
        {
            get
            {
                return _displaySecondRow;
            }
            set
            {
                if (value != _displaySecondRow)
                {
                    _displaySecondRow = value;
                    OnPropertyChanged(nameof(DisplaySecondRow));
                }
            }
        }

        private string _currentActivityIcon = string.Empty;

        public string CurrentActivityIcon
        {
            get
            {
                return _currentActivityIcon;
            }
            set
            {
                if (value != _currentActivityIcon)
                {
                    _currentActivityIcon = value;
                    OnPropertyChanged(nameof(CurrentActivityIcon));
                }
            }
        }
        #endregion

        #region Bindable Commands

        /// <summary>
        /// Bound to the remote buttons; their can-execute state follows IsCommandEnabled.
        /// </summary>
        public ICommand RemoteControlButtonCommand { get; set; }
        public ICommand PrintSequenceButtonCommand { get; set; }
        /// <summary>
        /// Read by the can-execute predicates. Change them only through EnableCommand and
        /// EnablePrintSeqCommand so the bound controls are asked again.
        /// </summary>
        private bool IsCommandEnabled = true;
        private bool IsPrintSeqEnabled = true;
        private bool IsConnectionFailed;
        /// <summary>
        /// True while a printout runs. It stops PostSessionOpened, Error and
        /// OnConnectionStatusChanged from restarting the updater, and lets "7E" or "FE" replies
        /// reach the handler.
        /// </summary>
        bool mIsPrintoutStarted = false;
        #endregion

        /// <summary>
        /// Last screen identifier seen; it stays unchanged when a frame is too short to read one.
        /// </summary>
        private string menuState = string.Empty;
        /// <summary>
        /// Six flags, one per cursor position; SetPossibleCursorPositions rewrites them for each
        /// entry.
        /// </summary>
        private List<bool> possible_cursor_positions;
        /// <summary>
        /// Flipped by UP or OK on the confirm screen. While it is true, SetPossibleCursorPositions
        /// replays stored snapshots instead of recording new ones.
        /// </summary>
        private bool onceRejected = false;
        /// <summary>
        /// Set after the first frame of an entry or location screen so later frames can alternate
        /// the second row; cleared on any other screen.
        /// </summary>
        bool firstTime = false;
        /// <summary>
        /// Make sure OK is sent only once per visit to each timeout screen; showing other screens
        /// clears them.
        /// </summary>
        bool sentOkEntryScreen = false;
        bool sentOkConfirmScreen = false;
        /// <summary>
        /// When false, the next main manual frame first shows the full row before blinking starts.
        /// </summary>
        bool isBlinking = false;
        private string entryDate = string.Empty;
        private string lastWithdrawalDate = string.Empty;
        /// <summary>
        /// Entry row text at the time positions were worked out; compared with entryDate when the
        /// cursor wraps.
        /// </summary>
        string firstEntryDate = string.Empty;
        /// <summary>
        /// False makes the next main manual frame work out the editable positions again and count a
        /// new record.
        /// </summary>
        bool setPositionsOnce = false;
        private string mSpeed = string.Empty;
        /// <summary>
        /// Text form of the position flags, one per recorded entry, such as "[true, false, false,
        /// true, true, true]". There are 60 slots, so orignal_manual_entry_no must stay below 60.
        /// </summary>
        private string[] orignal_possible_cursor_positions = new string[60];
        /// <summary>
        /// Set by UP or OK presses; cleared on BACK and when OK wraps the cursor back to 0.
        /// </summary>
        private bool isValueChangedAtLastCursorPosition = false;

        public RemoteControlBelow22ViewModel()
        {
            // Only position 0 can be selected until the first main manual frame works out the real
            // set.
            possible_cursor_positions = new List<bool>();
            possible_cursor_positions.Add(true);
            possible_cursor_positions.Add(false);
            possible_cursor_positions.Add(false);
            possible_cursor_positions.Add(false);
            possible_cursor_positions.Add(false);
            possible_cursor_positions.Add(false);

            // Each press disables the command, sends its code and enables it again; nothing is
            // sent when App.SlClient is null.
            RemoteControlButtonCommand = new Command<string>(
            (string command) =>
            {
                if (App.SlClient == null)
                {
                    return;
                }
                // Disabling first makes the bound controls refuse repeated presses while this one
                // is handled.
                EnableCommand(false);

                if (command == PRINT_SEQUENCE)
                {
                    PrintSequence();
                }
                else
                {
                    switch (command)
                    {
                        // Codes pass through unchanged. A code that matches no case also leaves
                        // the switch and is still sent if it is not blank.
                        case DTCO_CMD_BTN_ACTIVITY_LEFT:
                            command = DTCO_CMD_BTN_ACTIVITY_LEFT;
                            break;

                        case DTCO_CMD_BTN_EJECT_LEFT:
                            command = DTCO_CMD_BTN_EJECT_LEFT;
                            break;

                        case DTCO_CMD_BTN_EJECT_RIGHT:
                            command = DTCO_CMD_BTN_EJECT_RIGHT;
                            break;

                        case DTCO_CMD_BTN_ACTIVITY_RIGHT:
                            command = DTCO_CMD_BTN_ACTIVITY_RIGHT;
                            break;

                        case DTCO_CMD_BTN_DOWN:
                            command = DTCO_CMD_BTN_DOWN;
                            break;

                        case DTCO_CMD_BTN_UP:
                            // On the confirm screen each UP or OK flips onceRejected and counts a
                            // rejection, so two presses set it back to false.
                            if (menuState.Equals(CONFIRM_ENTRY_SCREEN))
                            {
                                onceRejected = !onceRejected;
                                no_of_rejections++;
                            }
                            isValueChangedAtLastCursorPosition = true;
                            command = DTCO_CMD_BTN_UP;
                            break;

                        case DTCO_CMD_BTN_BACK:
                            command = DTCO_CMD_BTN_BACK;
                            break;

                        case DTCO_CMD_BTN_OK:
                            if (menuState.Equals(CONFIRM_ENTRY_SCREEN))
                            {
                                onceRejected = !onceRejected;
                                no_of_rejections++;
                            }
                            isValueChangedAtLastCursorPosition = true;
                            command = DTCO_CMD_BTN_OK;
                            break;
                    }

                    // ExecuteCommand runs on mDTCOCmdHandler, which is only assigned once a
                    // session opens or Error rebuilds.
                    if (!string.IsNullOrWhiteSpace(command))
                    {
                        mDTCOCmdHandler.ExecuteCommand(this, command);
                    }
                }
                EnableCommand(true);
            },
                    (command) => IsCommandEnabled);

            // Stops LCD polling and starts one of the three printout sequences with the shared
            // handler. Other SequenceID values are stored but start nothing.
            PrintSequenceButtonCommand = new Command<SequenceID>(
            (sequenceID) =>
            {
                if (App.SlClient == null)
                {
                    return;
                }
                EnablePrintSeqCommand(false);
                if (m_LCDUpdater != null)
                {
                    m_LCDUpdater.StopExecution();
                }
                // Stored before the switch so OnSequenceSettingsAccepted can restart it later.
                m_sequenceType = sequenceID;
                switch (sequenceID)
                {
                    case SequenceID.eSequenceID_Driver24HPrintout:
                    case SequenceID.eSequenceID_DriverActivitiesPrintout:
                    case SequenceID.eSequenceID_VehicleDiagramPrintout:
                        StartSequence(sequenceID, KLineCommandHandler.Instance);
                        break;
                }
                EnablePrintSeqCommand(true);
            },
            (command) => IsPrintSeqEnabled);
        }

        /// <summary>
        /// Stops polling and unregisters from the handler before pushing the print page, which
        /// receives this view model.
        /// </summary>
        private async void PrintSequence()
        {
            DisableLCDExecution();
            // While this is set, other paths do not restart the updater until EnableLCDExecution
            // clears it.
            mIsPrintoutStarted = true;
            IsNextPagePrintSequence = true;
            PrintOutView printOutView = new PrintOutView(this);
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(printOutView, true);
        }

        /// <summary>
        /// This instance is passed as both listener and settings listener, so the sequence's
        /// callbacks land in the methods below.
        /// </summary>
        private void StartSequence(SequenceID sequence, KLineCommandHandler kline)
        {
            switch (sequence)
            {
                case SequenceID.eSequenceID_Driver24HPrintout:
                case SequenceID.eSequenceID_DriverActivitiesPrintout:
                case SequenceID.eSequenceID_VehicleDiagramPrintout:
                    // For any other ID, m_sequence keeps its earlier value.
                    m_sequence = new DriverPrintoutSequence(this, kline, this);
                    break;

            }
            // Runs on the graph loaded by Init.
            m_sequence.ExecuteSequence(m_graph, sequence);

        }
        #region Sequence Listener Interface Implementation
        /// <summary>
        /// Only the connection status listener is removed; the command listener stays registered.
        /// </summary>
        public void OnSequenceFinished()
        {
            KLineCommandHandler.Instance.UnRegisterDTCOConnListener();
        }

        public void OnSequenceCancelled()
        {

        }

        public void OnEventInfoAccepted()
        {

        }

        /// <summary>
        /// This view model runs no sequence itself and always returns false.
        /// </summary>
        public bool ExecuteSequence(AbstractMenuStateModel model, SequenceID sequence)
        {
            return false;
        }
        #endregion

        #region Sequence Settings Listener Interface Implementation
        /// <summary>
        /// Restarts the last requested printout sequence with the shared handler.
        /// </summary>
        public void OnSequenceSettingsAccepted()
        {
            StartSequence(m_sequenceType, KLineCommandHandler.Instance);
        }

        public void OnSequenceSettingsCancelled()
        {

        }
        #endregion
        /// <summary>
        /// The flag is set at once on the calling thread; ChangeCanExecute is posted to the main
        /// thread so the bound controls update there.
        /// </summary>
        private void EnablePrintSeqCommand(bool _IsPrintSeqEnabled)
        {
            IsPrintSeqEnabled = _IsPrintSeqEnabled;
            Device.BeginInvokeOnMainThread(() => { (PrintSequenceButtonCommand as Command).ChangeCanExecute(); });
        }

        private void EnableCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() => { (RemoteControlButtonCommand as Command).ChangeCanExecute(); });
        }

        public override void StartFetching()
        {

        }

        public override void StopFetching()
        {

        }

        /// <summary>
        /// The null checks let this run before a session opens. Afterwards, handler callbacks stop
        /// reaching this instance until PostSessionOpened or Error registers it again.
        /// </summary>
        public void DisableLCDExecution()
        {
            if (m_LCDUpdater != null)
            {
                m_LCDUpdater.StopExecution();
            }

            if (mDTCOCmdHandler != null)
            {
                mDTCOCmdHandler.UnRegisterCommandListener();
                mDTCOCmdHandler.UnRegisterDTCOConnListener();
            }
        }

        /// <summary>
        /// The printout flag is cleared first, so the updater restarts whenever one exists.
        /// </summary>
        public void EnableLCDExecution()
        {
            mIsPrintoutStarted = false;
            if (m_LCDUpdater != null && !mIsPrintoutStarted)
            {
                m_LCDUpdater.StartExecution();
            }
        }

        /// <summary>
        /// Tears down like ConnectionLost but always navigates. It sets IsConnectionFailed, so a
        /// later ConnectionLost will not push a second connect page.
        /// </summary>
        public void ConnectionFailed(ZensaVioClient client)
        {
            DisableLCDExecution();
            IsConnectionFailed = true;
            // App-wide value set to 1 here and in ConnectionLost.
            App.veiwModelNumber = 1;
            UpdateZensavioIcon(false);
            if (App.SlClient != null)
            {
                App.SlClient.RemoveZensaVioListener(this);
            }
            MessagingCenter.Send(new StopZensaVioTaskMessage(), "StopZensaVioTaskMessage");
            // Navigation runs on the main thread, and the loading indicator is hidden first.
            Device.BeginInvokeOnMainThread(async () =>
            {
                HideLoading();
                await Application.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(slList: true, isConnectionFailed: true), true);

            });

        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            UpdateZensavioIcon(true);

        }

        /// <summary>
        /// Hides loading, then starts the per-session setup.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            HideLoading();
            PostSessionOpened();
        }

        /// <summary>
        /// Builds a new parser and updater for each session and registers this instance for command
        /// and connection callbacks before polling starts. The working-state request goes out
        /// before polling, and polling is skipped while a printout runs.
        /// </summary>
        private void PostSessionOpened()
        {
            UpdateZensavioIcon(true);
            firstCommandReceive = false;
            m_lcdDataParser = new DTCOLCDContentData();
            mDTCOCmdHandler = KLineCommandHandler.Instance;
            mDTCOCmdHandler.RegisterCommandListener(this);
            mDTCOCmdHandler.RegisterDTCOConnListener(this);
            m_LCDUpdater = new LCDContentUpdater(this, mDTCOCmdHandler);
            OnSendCommand(0, DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE);   // Initial command to check DSRC icon
            if (m_LCDUpdater != null && !mIsPrintoutStarted)
            {
                m_LCDUpdater.StartExecution();
            }
        }

        /// <summary>
        /// Turns a client message into hex text, strips the framing and passes it on. Any exception
        /// here, including one from OnRemoteCommandCallback, is caught.
        /// </summary>
        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                // Set on any message, so a later Error is treated as a failure after startup and
                // not during it.
                firstCommandReceive = true;
                string zensaVioResponse = msg.ToHexString();
                // Drops the first ten and last two hex characters: a 30-character string keeps
                // characters 10 to 27, 18 in all. A string shorter than 12 characters throws and
                // is caught below.
                zensaVioResponse = zensaVioResponse.Substring(10, zensaVioResponse.Length - 10 - 2);
                ConsoleManager.WriteLine("Reply Data: " + zensaVioResponse);
                int iFace = msg.Interface;
                OnBaseReceiveWarning(zensaVioResponse);
                OnRemoteCommandCallback(iFace, error, zensaVioResponse);
            }
            catch (System.Exception e)
            {
                
            }
        }

        string error;
        /// <summary>
        /// Updates the activity icon from two kinds of reply, then decides whether the handler sees
        /// the reply. "7E" replies, and those with an error containing "FE", reach GotMessageReply
        /// only during a printout; every other non-blank reply always does.
        /// </summary>
        public void OnRemoteCommandCallback(int iface, string error, string replyData)
        {
            int driverStatus = 0;
            if (string.IsNullOrWhiteSpace(replyData))
            {
                return;
            }

            // Characters 2 to 5 name the reply. For "F903" the helper returns a status, and 1 to 4
            // map to the driving, rest, working and available icons; other values leave the icon
            // unchanged.
            if (replyData.Length >= 6 && replyData.Substring(2, 4).Equals("F903"))
            {
                driverStatus = DTCOHelper.ReturnDriverStatus(replyData);
                switch (driverStatus)
                {
                    case 1:
                        CurrentActivityIcon = "ic_dial_driving";
                        break;
                    case 2:
                        CurrentActivityIcon = "ic_dial_rest";
                        break;
                    case 3:
                        CurrentActivityIcon = "ic_dial_working";
                        break;
                    case 4:
                        CurrentActivityIcon = "ic_dial_available";
                        break;
                }
            }

            if (replyData.Contains("62FD02"))
            {
                // Takes characters 310 to 313 (offset 246 plus 64), so a reply shorter than 374
                // characters throws here.
                var driverStatusDSRC = replyData.Substring(246, 128).Substring(64, 4);
                switch (driverStatusDSRC)
                {
                    case "0180":
                        CurrentActivityIcon = "ic_dial_rest";
                        break;
                    case "0181":
                        CurrentActivityIcon = "ic_dial_available";
                        break;
                    case "0182":
                        CurrentActivityIcon = "ic_dial_working";
                        break;
                    case "0183":
                        CurrentActivityIcon = "ic_dial_driving";
                        break;
                    // For codes not listed, it falls back to the status read above in this same
                    // call. That status is 0, so nothing changes, when the reply held no "F903".
                    default:
                        switch (driverStatus)
                        {
                            case 1:
                                CurrentActivityIcon = "ic_dial_driving";
                                break;
                            case 2:
                                CurrentActivityIcon = "ic_dial_rest";
                                break;
                            case 3:
                                CurrentActivityIcon = "ic_dial_working";
                                break;
                            case 4:
                                CurrentActivityIcon = "ic_dial_available";
                                break;
                        }
                        break;
                }
            }

            // Always true here, because blank replies returned at the top.
            if (!string.IsNullOrWhiteSpace(replyData))
            {
                bool isresponse = false;
                if (replyData.Equals("7E"))
                {
                    isresponse = true;
                }
                if (!string.IsNullOrWhiteSpace(error) && error.Contains("FE"))
                {
                    isresponse = true;
                }

                if (isresponse)
                {
                    if (mIsPrintoutStarted)
                    {
                        mDTCOCmdHandler.GotMessageReply(iface, error, replyData);
                    }
                }
                else
                {
                    mDTCOCmdHandler.GotMessageReply(iface, error, replyData);
                }
            }
        }

        /// <summary>
        /// A busy report still means the link is up, so the icon stays on.
        /// </summary>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            UpdateZensavioIcon(true);

        }

        /// <summary>
        /// Hides loading on the main thread but stops polling and updates the icon on the calling
        /// thread.
        /// </summary>
        public void SessionClosed(ZensaVioClient client)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                HideLoading();
            });
            DisableLCDExecution();
            UpdateZensavioIcon(false);
        }

        /// <summary>
        /// Two paths. During startup, with no reply yet and fewer than three App-wide retries, it
        /// rebuilds the parser, handler registration and updater as PostSessionOpened does.
        /// Otherwise it clears the handler's queue and, for codes -1 and -2, resends
        /// CommandResend.command up to twice before giving up.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError mSLError)
        {
            if (!firstCommandReceive && App.retryCount < 3)
            {
                App.retryCount += 1;
                m_lcdDataParser = new DTCOLCDContentData();
                mDTCOCmdHandler = KLineCommandHandler.Instance;
                mDTCOCmdHandler.RegisterCommandListener(this);
                mDTCOCmdHandler.RegisterDTCOConnListener(this);
                m_LCDUpdater = new LCDContentUpdater(this, mDTCOCmdHandler);
                OnSendCommand(0, DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE);   // Initial command to check DSRC icon
                if (m_LCDUpdater != null && !mIsPrintoutStarted)
                {
                    m_LCDUpdater.StartExecution();
                }
            }
            else
            {
                if (mDTCOCmdHandler != null)
                {
                    mDTCOCmdHandler.ClearMessageQueue();
                }
                if (mSLError.Code == -1 || mSLError.Code == -2)
                {
                    // The counter is raised before the check, so resends happen at counts 1 and 2;
                    // the third such error resets it and moves on to teardown.
                    retryCount++;
                    if (client != null && retryCount < 3)
                    {
                        client.Send(client.KlineRequest(CommandResend.command), CommandResend.priority);
                        return;
                    }
                    retryCount = 0;
                    // Flags the failure, then stops polling, disables the handler's connection and
                    // stops the task, all on the main thread.
                    is_error_found = true;
                    Device.BeginInvokeOnMainThread(() =>
                     {
                         try
                         {
                             if (m_LCDUpdater != null)
                             {
                                 m_LCDUpdater.StopExecution();
                             }
                             if (mDTCOCmdHandler != null)
                             {
                                 mDTCOCmdHandler.DisableConnection();
                             }
                             MessagingCenter.Send(new StopZensaVioTaskMessage(), "StopZensaVioTaskMessage");
                           
                         }
                         catch (System.Exception ex)
                         {
                             ConsoleManager.WriteLine(ex?.ToString() ?? "");
                         }
                     });
                }
            }
        }

        /// <summary>
        /// Same teardown as ConnectionFailed, but IsConnectionFailed guards navigation, so repeated
        /// loss reports push only one connect page.
        /// </summary>
        public void ConnectionLost(ZensaVioClient client)
        {

            DisableLCDExecution();
            App.veiwModelNumber = 1;
            UpdateZensavioIcon(false);
            if (App.SlClient != null)
            {
                App.SlClient.RemoveZensaVioListener(this);
            }
            if (!IsConnectionFailed)
            {
                IsConnectionFailed = true;
                MessagingCenter.Send(new StopZensaVioTaskMessage(), "StopZensaVioTaskMessage");
                Device.BeginInvokeOnMainThread(async () =>
                {
                    HideLoading();
                    await Application.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(slList: true, isConnectionFailed: true), true);
                });
            }
        }

        /// <summary>
        /// Sends a hex command straight through App.SlClient at priority 2, without going through
        /// the handler. Blank commands, a missing client, and "22F903" in any letter case are
        /// dropped.
        /// </summary>
        public void OnSendCommand(int iface_command_type, string command_str)
        {
            if (string.IsNullOrWhiteSpace(command_str) || App.SlClient == null)
            {
                return;
            }

            if (!command_str.ToUpper().Equals("22F903") && App.SlClient != null)
            {
                App.SlClient.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(command_str)), 2);
            }
        }

        /// <summary>
        /// Runs after the handler reports a command succeeded. It moves the cursor on the main
        /// manual screen, records speed replies and requests the working state after activity-left.
        /// It then always queues "22FD02" after a 30 ms pause, and catches any exception.
        /// </summary>
        public async void OnCommandSuccess(string command, string data)
        {
            try
            {
                // BACK moves to the previous selectable position unless the cursor is already at
                // 0.
                if (menuState.Equals(MAIN_MANUAL_SCREEN) && (currentCursorPosition != 0) && command.Equals(DTCO_CMD_BTN_BACK.Substring(2)))
                {
                    isValueChangedAtLastCursorPosition = false;
                    currentCursorPosition = GetPreviousCursorPosition(currentCursorPosition);
                }

                // OK moves to the next selectable position. At position 5 it wraps to 0 and clears
                // setPositionsOnce, so the next entry frame works out the positions again.
                if (menuState.Equals(MAIN_MANUAL_SCREEN) && (currentCursorPosition != 5) && command.Equals(DTCO_CMD_BTN_OK.Substring(2)))
                {
                    currentCursorPosition = GetNextCursorPosition(currentCursorPosition);
                }
                else if (menuState.Equals(MAIN_MANUAL_SCREEN) && (currentCursorPosition == 5) && command.Equals(DTCO_CMD_BTN_OK.Substring(2)))
                {
                    currentCursorPosition = 0;
                    setPositionsOnce = false;
                    if (isValueChangedAtLastCursorPosition)
                    {
                        currentCursorPosition = 0;
                        isValueChangedAtLastCursorPosition = false;
                        if (!firstEntryDate.Equals(entryDate))
                        {
                            setPositionsOnce = false;
                        }
                    }
                }
                if (command.Equals(DTCOConstants.RESPONSE_TACHOGRAPHVEHICLE_SPEED))
                {
                    // Characters 2 to 5 of the data must repeat the speed response code; otherwise
                    // the stored speed is cleared.
                    if (data.Substring(2, 4).Equals(DTCOConstants.RESPONSE_TACHOGRAPHVEHICLE_SPEED))
                    {
                        mSpeed = DTCOHelper.ReturnSpeed(data);
                    }
                    else
                    {
                        mSpeed = string.Empty;
                    }
                }
                if (command.Equals(DTCO_CMD_BTN_ACTIVITY_LEFT.Substring(2)))
                {
                    command = DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE;
                    if (command != null)
                    {
                        OnSendCommand(0, command);
                    }
                }
                // A short pause, then "22FD02" is queued through the handler on every call that
                // gets this far.
                await Task.Delay(30);
                mDTCOCmdHandler.ExecuteCommand(this, "22FD02");
            }
            catch (System.Exception e)
            {
                
            }

        }

        /// <summary>
        /// Counts failed "22FD02" requests through the updater. On the third, polling stops and the
        /// counter resets, so StartExecution is needed to resume.
        /// </summary>
        public void OnCommandError(string command, string error)
        {
            if (command.Equals("22FD02") && m_LCDUpdater.IncreaseErrorCmdCounter() >= 3)
            {
                m_LCDUpdater.StopExecution();

                m_LCDUpdater.ResetErrrorCmdCounter();
            }
        }

        string m_lcdContent;

        /// <summary>
        /// Handles an updater frame on the main thread: it requests the working state, takes out
        /// the text and screen id, and draws the two rows according to the screen. The count of
        /// failed "22FD02" requests is reset after each handled frame.
        /// </summary>
        public void OnLcdDataReady(string data)

        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        OnSendCommand(0, DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE); //DSRC
                        string firstRow = string.Empty;
                        string secondRow = string.Empty;


                        // Frames that arrive before a session opens are ignored; this return also
                        // skips the counter reset at the end.
                        if (m_lcdDataParser == null)
                        {
                            return;
                        }

                        m_lcdContent = m_lcdDataParser.GetLCDContent(data);

                        try
                        {
                            // Screen id at characters 386 to 389; a shorter frame keeps the
                            // previous menuState.
                            menuState = data.Substring(386, 4);
                        }
                        catch (System.Exception e)
                        {
                            ConsoleManager.WriteLine(e?.ToString() ?? "");
                        }

                        if (m_lcdContent != null && (!string.IsNullOrWhiteSpace(menuState)))
                        {
                            // The rows are the two halves of the text. 32 characters give rows 0
                            // to 15 and 16 to 31; with an odd length the extra character goes to
                            // the second row.
                            int lcd_half_length = m_lcdContent.Length / 2;
                            firstRow = m_lcdContent.Substring(0, lcd_half_length);
                            secondRow = m_lcdContent.Substring(lcd_half_length, m_lcdContent.Length - lcd_half_length);
                            // Timeout screens are answered with OK once per visit; the flag is
                            // cleared when another screen is shown.
                            if (menuState.Equals(TIMEOUT_ENTRY_ADDITION_SCREEN))
                            {
                                if (!sentOkEntryScreen)
                                {
                                    OnSendCommand(0, DTCO_CMD_BTN_OK);
                                    sentOkEntryScreen = true;
                                }

                            }
                            else if (menuState.Equals(TIMEOUT_OTHER_SCREENS))
                            {
                                isBlinking = false;
                                if (!sentOkConfirmScreen)
                                {
                                    OnSendCommand(0, DTCO_CMD_BTN_OK);
                                    sentOkConfirmScreen = true;
                                }
                            }
                            else if (menuState.Equals(ADDITIONAL_ENTRY_SCREEN) || menuState.Equals(CONFIRM_ENTRY_SCREEN))
                            {
                                // Question screens blink everything after the question mark on
                                // alternate frames, with the cursor held at 0.
                                if (menuState.Equals(ADDITIONAL_ENTRY_SCREEN))
                                {
                                    sentOkEntryScreen = false;
                                }
                                currentCursorPosition = 0;
                                // Reaching confirm closes a pass. A non-zero record_count becomes
                                // the snapshot count, onceRejected is cleared and replay restarts
                                // at snapshot 0.
                                if (menuState.Equals(CONFIRM_ENTRY_SCREEN))
                                {
                                    if (record_count != 0)
                                    {
                                        onceRejected = false;
                                        orignal_manual_entry_no = record_count;
                                    }
                                    record_count = 0;
                                    sentOkConfirmScreen = false;
                                    setPositionsOnce = false;
                                    rejected_manual_entry_no = 0;
                                }

                                DisplayFirstRow = firstRow;
                                // The loop adds secondRow.Length - 1 - index spaces, so
                                // secondRowNew keeps the row length. With 16 characters and '?' at
                                // 10 it is the first 11 characters plus 5 spaces.
                                var index = secondRow.IndexOf(QUESTION_MARK);
                                var addedString = string.Empty;
                                string secondRowNew;
                                for (int i = index; i < secondRow.Length - 1; ++i)
                                {
                                    addedString += SPACE;
                                }
                                secondRowNew = secondRow.Substring(0, index + 1) + addedString;
                                // First frame shows the full row. After that, if the shown tail is
                                // already blank the full row returns, otherwise the tail is
                                // blanked, so alternate frames make it blink.
                                if (!firstTime)
                                {
                                    DisplaySecondRow = secondRow;
                                    firstTime = true;
                                }
                                else if ((DisplaySecondRow.Substring(index + 1).Equals(addedString)))
                                {
                                    DisplaySecondRow = secondRow;
                                }
                                else
                                {
                                    DisplaySecondRow = secondRowNew;
                                }
                            }
                            else if (menuState.Equals(MAIN_MANUAL_SCREEN))
                            {
                                // The rows are kept for comparisons. Positions are worked out once
                                // per entry, and each such entry is counted in record_count.
                                lastWithdrawalDate = firstRow;
                                entryDate = secondRow;
                                sentOkConfirmScreen = false;
                                sentOkEntryScreen = false;
                                DisplayFirstRow = firstRow;
                                if (!setPositionsOnce)
                                {
                                    record_count++;
                                    firstEntryDate = secondRow;
                                    // GetMinimumDate returns the first row as it is, so the
                                    // editable positions come from comparing the first row with
                                    // the entry row.
                                    string minimumDate = GetMinimumDate(firstRow);
                                    SetPossibleCursorPositions(minimumDate, secondRow);
                                    setPositionsOnce = true;
                                }
                                // First frame after another screen shows the full row; later
                                // frames go through Blink, which switches the field under the
                                // cursor.
                                if (!isBlinking)
                                {
                                    isBlinking = true;
                                    DisplaySecondRow = secondRow;
                                }
                                DisplaySecondRow = Blink(currentCursorPosition, secondRow, DisplaySecondRow);
                            }
                            else if (menuState.Equals(LOCATION_SCREEN) || menuState.Equals(END_COUNTRY) ||
                                     menuState.Equals(BEGIN_COUNTRY) || menuState.Equals(END_COUNTRY_SCREEN) ||
                                     menuState.Equals(BEGIN_COUNTRY_SCREEN))
                            {
                                // Location and country screens blink the whole second row:
                                // GetSubstituteForSecondRow gives all spaces, shown only while the
                                // current row is not blank. Showing the location screen also makes
                                // the next entry work out positions again.
                                if (menuState.Equals(LOCATION_SCREEN))
                                {
                                    setPositionsOnce = false;
                                }

                                isBlinking = false;
                                sentOkConfirmScreen = false;
                                sentOkEntryScreen = false;
                                DisplayFirstRow = firstRow;
                                if (firstTime)
                                {
                                    string subsString = GetSubstituteForSecondRow(secondRow, 0);
                                    if (string.IsNullOrWhiteSpace(DisplaySecondRow.Trim()))
                                    {
                                        DisplaySecondRow = secondRow;
                                    }
                                    else
                                    {
                                        DisplaySecondRow = subsString;
                                    }
                                }
                                else
                                {
                                    DisplaySecondRow = secondRow;
                                    firstTime = true;
                                }

                            }
                            else
                            {

                                // Any other screen shows the full content and switches the first
                                // colon between frames.
                                sentOkConfirmScreen = false;
                                sentOkEntryScreen = false;
                                firstTime = false;
                                // Requires more than five characters in the shown first row, so
                                // indices 0 to 4 exist for the checks below.
                                if (DisplayFirstRow.Length > 5)
                                {
                                    try
                                    {
                                        // If the shown first row had ':' in its first five
                                        // characters and the new content has one, the first ':'
                                        // becomes a space. If the shown row looked like "12 34"
                                        // and the new content starts the same way, the first space
                                        // becomes ':'. Frames in a row therefore alternate the
                                        // separator.
                                        var subtractedString = DisplayFirstRow.Substring(0, 5);
                                        if (m_lcdContent.Contains(":") && subtractedString.Contains(":"))
                                        {
                                            m_lcdContent = Utility.ReplaceFirst(m_lcdContent, "[:]", " ");
                                        }
                                        else if (Char.IsDigit(subtractedString[0]) && Char.IsDigit(subtractedString[1]) && Char.IsDigit(subtractedString[3]) && Char.IsDigit(subtractedString[4]) && subtractedString[2] == ' ')
                                        {
                                            subtractedString = m_lcdContent.Substring(0, 5);
                                            if (Char.IsDigit(subtractedString[0]) && Char.IsDigit(subtractedString[1]) && Char.IsDigit(subtractedString[3]) && Char.IsDigit(subtractedString[4]) && subtractedString[2] == ' ')
                                            {
                                                m_lcdContent = Utility.ReplaceFirst(m_lcdContent, "[ ]", ":");
                                            }
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        ConsoleManager.WriteLine(e?.ToString() ?? "");
                                    }
                                }
                                // Splits the possibly changed content into rows again.
                                lcd_half_length = m_lcdContent.Length / 2;
                                DisplayFirstRow = m_lcdContent.Substring(0, lcd_half_length);
                                DisplaySecondRow = m_lcdContent.Substring(lcd_half_length, m_lcdContent.Length - lcd_half_length);
                            }
                        }
                        // A frame that is handled counts as a success for OnCommandError's
                        // counter.
                        m_LCDUpdater.ResetErrrorCmdCounter();
                    });
            }
            catch (System.Exception e)
            {
                
            }

        }

        /// <summary>
        /// CONNECTED turns the icon on and resumes polling unless printing. DISCONNECTED and
        /// WRONG_PIN stop polling, and only DISCONNECTED turns the icon off; the other states do
        /// nothing.
        /// </summary>
        public void OnConnectionStatusChanged(RemoteControlBelow22.ConnectionStatus status)
        {
            switch (status)
            {
                case RemoteControlBelow22.ConnectionStatus.CONNECTED:
                    UpdateZensavioIcon(true);
                    if (m_LCDUpdater != null && !mIsPrintoutStarted)
                    {
                        m_LCDUpdater.StartExecution();
                    }
                    break;
                case RemoteControlBelow22.ConnectionStatus.DISCONNECTED:
                    if (m_LCDUpdater != null)
                    {
                        m_LCDUpdater.StopExecution();
                    }
                    UpdateZensavioIcon(false);
                    break;
                case RemoteControlBelow22.ConnectionStatus.WRONG_PIN:

                    if (m_LCDUpdater != null)
                    {
                        m_LCDUpdater.StopExecution();
                    }
                    break;
                case RemoteControlBelow22.ConnectionStatus.NONE:
                case RemoteControlBelow22.ConnectionStatus.CONNECTING:
                case RemoteControlBelow22.ConnectionStatus.OLD_SESSION:
                    break;
            }
        }

        public void OnConnectionFailure(string error)
        {

        }

        /// <summary>
        /// Scans forward for the next true flag and returns the input unchanged if there is none.
        /// With flags [T,T,F,F,T,T], it returns 4 from 1 and 5 from 5.
        /// </summary>
        private int GetNextCursorPosition(int currentCursorPosition)
        {
            bool isFound = false;
            for (int iterator = currentCursorPosition + 1; iterator < possible_cursor_positions.Count && !isFound; ++iterator)
            {
                if (possible_cursor_positions[iterator])
                {
                    currentCursorPosition = iterator;
                    isFound = true;
                }
            }
            return currentCursorPosition;
        }

        /// <summary>
        /// Scans backward in the same way: from 4 with those flags it returns 1, and 0 stays 0.
        /// </summary>
        private int GetPreviousCursorPosition(int currentCursorPosition)
        {
            bool isFound = false;
            for (int iterator = currentCursorPosition - 1; iterator >= 0 && !isFound; --iterator)
            {
                if (possible_cursor_positions[iterator])
                {
                    currentCursorPosition = iterator;
                    isFound = true;
                }
            }
            return currentCursorPosition;
        }

        /// <summary>
        /// Returns its input as it is, so the minimum is the first row text as shown.
        /// </summary>
        private string GetMinimumDate(string firstRow)
        {
            string minimumDate = firstRow;
            int minutes = int.Parse(firstRow.Substring(14));
            return minimumDate;
        }

        /// <summary>
        /// Each step replaces every copy of the current character with a space and keeps the
        /// character at that index, which is therefore always a space. "AB1" becomes three spaces.
        /// </summary>
        private string GetSubstituteForSecondRow(string secondRow, int index)
        {
            string substituteString = string.Empty;
            for (int iterator = index; iterator < secondRow.Length; ++iterator)
            {
                string sTemp = secondRow.Replace(secondRow[iterator], ' ');
                substituteString += sTemp[iterator];
            }
            return substituteString;
        }

        /// <summary>
        /// Translate turns the cursor into a column; setText must be longer than that column, which
        /// is 15 at position 5. If setText already has a space there, the full row returns;
        /// otherwise two characters are blanked. With cursor 2 (column 6), columns 5 and 6 become
        /// spaces. Column 0 blanks only the first character, and the last column blanks the final
        /// two.
        /// </summary>
        private string Blink(int currentCursorPosition, string secondRow, string setText)
        {
            string blinkText = string.Empty;
            currentCursorPosition = Translate(currentCursorPosition);
            if (setText[currentCursorPosition] == ' ')
            {
                blinkText = secondRow;
            }
            else if (currentCursorPosition == 0)
            {
                blinkText = " " + secondRow.Substring(1);
            }
            else if (currentCursorPosition != secondRow.Length - 1)
            {
                blinkText = secondRow.Substring(0, currentCursorPosition - 1) + "  " + secondRow.Substring(currentCursorPosition + 1);
            }
            else
            {
                return secondRow.Substring(0, currentCursorPosition - 1) + "  ";
            }

            return blinkText;

        }

        /// <summary>
        /// Positions step three columns apart: 1 to 3, 2 to 6, 3 to 9, 4 to 12 and 5 to 15;
        /// anything else, 0 included, maps to 0.
        /// </summary>
        private int Translate(int currentCursorPosition)
        {
            if (currentCursorPosition == 1)
            {
                return 3;
            }
            if (currentCursorPosition == 2)
            {
                return 6;
            }
            if (currentCursorPosition == 3)
            {
                return 9;
            }
            if (currentCursorPosition == 4)
            {
                return 12;
            }
            if (currentCursorPosition == 5)
            {
                return 15;
            }
            return 0;
        }

        /// <summary>
        /// Decides which cursor positions may be edited by comparing the first row with the entry
        /// row field by field: the two characters at offset 8, then offsets 5 and 2, then 11, then
        /// the tail from 14. Each matching field disables its position and lets the next one be
        /// compared; the first difference turns that position and the later ones on. The result is
        /// stored as a new snapshot, or, after a rejection, merged with the stored snapshot for the
        /// same entry.
        /// </summary>
        private void SetPossibleCursorPositions(string firstRow, string secondRow)
        {
            bool canMinutesBeSame = false;
            bool canMinutesBeChanged = true;
            int td = 1;
            // hour and min keep the values seen before the first rejection.
            if (!onceRejected)
            {
                min = secondRow.Substring(14);
                hour = secondRow.Substring(11, 2);
            }
            if (firstRow.Substring(8, 2).Equals(secondRow.Substring(8, 2)))
            {
                possible_cursor_positions[3] = false;
                if (firstRow.Substring(5, 2).Equals(secondRow.Substring(5, 2)))
                {
                    possible_cursor_positions[2] = false;
                    if (firstRow.Substring(2, 2).Equals(secondRow.Substring(2, 2)))
                    {
                        possible_cursor_positions[1] = false;
                        if (firstRow.Substring(11, 2).Equals(secondRow.Substring(11, 2)))
                        {
                            if (secondRow.Substring(11, 2).Equals(hour))
                            {
                                canMinutesBeSame = true;
                            }
                            else
                            {
                                canMinutesBeSame = false;
                            }
                            possible_cursor_positions[4] = false;
                            // Example: tails "10" and "15" differ by 5, so td becomes 5 and
                            // position 5 is disabled. With "14" and "15", position 5 is enabled
                            // only if the entry tail differs from the stored min.
                            if (int.Parse(secondRow.Substring(14)) - int.Parse(firstRow.Substring(14)) > 1)
                            {

                                td = int.Parse(secondRow.Substring(14)) - int.Parse(firstRow.Substring(14));
                                possible_cursor_positions[5] = false;
                            }
                            else
                            {
                                possible_cursor_positions[5] = false;
                                if (min != null && (!secondRow.Substring(14).Equals(min)))
                                {
                                    possible_cursor_positions[5] = true;
                                }
                            }
                        }
                        else
                        {
                            canMinutesBeSame = false;
                            possible_cursor_positions[4] = true;
                            possible_cursor_positions[5] = true;
                            // A tail of "59" in the first row also disables position 4.
                            if (firstRow.Substring(14).Equals("59"))
                            {
                                possible_cursor_positions[4] = false;
                            }
                        }
                    }
                    else
                    {
                        possible_cursor_positions[5] = true;
                        possible_cursor_positions[4] = true;
                        possible_cursor_positions[1] = true;
                    }
                }
                else
                {
                    possible_cursor_positions[5] = true;
                    possible_cursor_positions[4] = true;
                    possible_cursor_positions[1] = true;
                    possible_cursor_positions[2] = true;
                }
            }
            else
            {
                possible_cursor_positions[5] = true;
                possible_cursor_positions[4] = true;
                possible_cursor_positions[1] = true;
                possible_cursor_positions[2] = true;
                possible_cursor_positions[3] = true;
            }

            // With no rejection, stores the current flags as text at index
            // orignal_manual_entry_no.
            if (!onceRejected)
            {
                var temp = "[" + string.Join(", ", possible_cursor_positions.Select(p => p ? "true" : "false")) + "]";
                orignal_possible_cursor_positions[orignal_manual_entry_no] = temp;
                orignal_manual_entry_no++;
            }
            else
            {
                // Replay reads the stored snapshot at rejected_manual_entry_no by skipping past
                // each ", ". The first letter after each gives the next flag, and only flag 5 is
                // left in canMinutesBeChanged to set position 5. Example: "[true, false, false,
                // true, true, false]" yields 'f', 'f', 't', 't', 'f', so position 5 starts as
                // false.
                if (rejected_manual_entry_no < orignal_manual_entry_no)
                {
                    try
                    {
                        int ind = orignal_possible_cursor_positions[rejected_manual_entry_no].IndexOf(',');
                        string temp = orignal_possible_cursor_positions[rejected_manual_entry_no].Substring(ind + 2);
                        var first = temp[0];
                        if (first == 't')
                        {
                            canMinutesBeChanged = true;
                        }
                        else
                        {
                            canMinutesBeChanged = false;
                        }
                        // Position 0 always stays selectable during replay.
                        possible_cursor_positions[0] = true;
                        ind = temp.IndexOf(',');
                        string temp2 = temp.Substring(ind + 2);
                        var first2 = temp2[0];
                        if (first2 == 't')
                        {
                            canMinutesBeChanged = true;
                        }
                        else
                        {
                            canMinutesBeChanged = false;
                        }
                        ind = temp2.IndexOf(',');
                        string temp3 = temp2.Substring(ind + 2);
                        var first3 = temp3[0];
                        if (first3 == 't')
                        {
                            canMinutesBeChanged = true;
                        }
                        else
                        {
                            canMinutesBeChanged = false;
                        }
                        ind = temp3.IndexOf(',');
                        string temp4 = temp3.Substring(ind + 2);
                        var first4 = temp4[0];
                        if (first4 == 't')
                        {
                            canMinutesBeChanged = true;
                        }
                        else
                        {
                            canMinutesBeChanged = false;
                        }
                        // Position 4 is turned on unless the hour matched the stored hour, and
                        // turned off when it did or when the first row's tail is "59".
                        if (!possible_cursor_positions[4] && !canMinutesBeSame)
                        {
                            possible_cursor_positions[4] = true;
                        }
                        if (canMinutesBeSame || firstRow.Substring(14).Equals("59"))
                        {
                            possible_cursor_positions[4] = false;
                        }
                        ind = temp4.IndexOf(',');
                        string temp5 = temp4.Substring(ind + 2);
                        var first5 = temp5[0];
                        if (first5 == 't')
                        {
                            canMinutesBeChanged = true;
                        }
                        else
                        {
                            canMinutesBeChanged = false;
                        }
                        possible_cursor_positions[5] = canMinutesBeChanged;
                        // Position 5 is forced on when the tail gap was more than one or the
                        // entry's tail differs from the stored min.
                        if (td > 1)
                        {
                            possible_cursor_positions[5] = true;
                        }
                        if (!possible_cursor_positions[5] && !secondRow.Substring(14).Equals(min))
                        {
                            possible_cursor_positions[5] = true;
                        }
                        // Moves to the next stored snapshot. A snapshot that cannot be read
                        // throws, is logged and leaves this counter unchanged.
                        rejected_manual_entry_no++;
                    }
                    catch (System.Exception e)
                    {
                        ConsoleManager.WriteLine(string.Format("{0}", e));
                    }
                }
                else
                {
                    // Once every stored snapshot has been replayed, further entries are recorded
                    // as new snapshots.
                    var temp = "[" + string.Join(", ", possible_cursor_positions.Select(p => p ? "true" : "false")) + "]";
                    orignal_possible_cursor_positions[orignal_manual_entry_no] = temp;
                    orignal_manual_entry_no++;
                }
            }
        }

        /// <summary>
        /// Drops references to the updater, parser and handler; it does not stop the updater or
        /// unregister listeners.
        /// </summary>
        ~RemoteControlBelow22ViewModel()
        {
            if (m_LCDUpdater != null)
            {
                m_LCDUpdater = null;
            }
            if (m_lcdDataParser != null)
            {
                m_lcdDataParser = null;
            }
            if (mDTCOCmdHandler != null)
            {
                mDTCOCmdHandler = null;
            }
        }
    }
}
