/*
 * Runs a chain of tachograph queries over a K-line command handler to check printout
 * preconditions, then finds routes through a graph of menu states. ProcessSequenceState works as a
 * state machine: each reply moves m_sequenceState on and sends the next query through
 * ExecuteCommand, with this object as the listener for the reply. The replies fill shared fields
 * (driving flag, card slot types, vehicle menu flags), and the menu flags rewire m_stateGraph
 * before any path search runs. ShowProgressDialog has to run first, because progress and error
 * output are silently dropped while viewModel is null. GetShortestPath and GetShortestPathBack
 * both reset and reuse the visited, parent and distance attributes on the graph nodes, so two
 * searches must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22;
using TachoGraphApp.Views.RemoteControl;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    /// <summary>
    /// Base class for printout sequence executors. It is its own command-status listener, so every
    /// query it sends reports back to this same instance, where subclasses pass the reply on to the
    /// state machine.
    /// </summary>
    public abstract class AbstractSequenceExecutor : ISequenceExecutor, IDTCOCommandSatus, ISequenceListener
    {
        /// <summary>
        /// Wait in milliseconds that ExecuteCommand applies before each command it hands to the
        /// K-line handler.
        /// </summary>
        protected static int KLINE_CMD_DELAY = 20;

        //DTCO Card Sessions Commands 
        //--------------------------
        public static int DTCO_DRIVE_RECOGNISE_AND_CARD_SLOT_STATUS_DATA_LENGTH = 4;
        /// <summary>
        /// Character offset in the reply data where the four characters of the current menu state
        /// start; ParseDTCOMenuState reads from here.
        /// </summary>
        public static int DTCO_CUURENT_MENU_STATE_DATA_MARKER = 386;
        public static String DTCO_DRIVE_RECOGNISE_KLINE_CMD = "22F905";
        public static String DTCO_TACHOGRAPH_CARD_SLOT_ONE_CMD = "22F930";
        public static String DTCO_TACHOGRAPH_CARD_SLOT_TWO_CMD = "22F933";
        public static String DTCO_PRINTER_DRAWER_STATUS_CMD = "22FE00";
        public static String DTCO_READ_LCD_INFORMATION_CMD = "22FD02";


        //DTCO Button Commands
        //---------------------
        public static String DTCO_CMD_BTN_BACK = "BB0107";
        public static String DTCO_CMD_BTN_OK = "BB0108";
        public static String DTCO_CMD_BTN_DOWN = "BB0105";
        public static String DTCO_CMD_BTN_UP = "BB0106";


        //DTCO Vehicle Session Commands
        //----------------------------
        public static String DTCO_VEHICLE_NPROFILES_MENU_ACTIVE_CMD = "22FD14";
        public static String DTCO_VEHICLE_VPROFILES_MENU_ACTIVE_CMD = "22FD15";
        public static String DTCO_VEHICLE_D1D2CFG_MENU_ACTIVE_CMD = "22FD16";
        public static string DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID = "1470";
        public static string DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID = "1460";
        public static string DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID = "1450";
        public static string DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID = "1440";
        public static string DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID = "1400";

        //DTCO IDs of Menu States in DTCO Driver State Tree
        //-------------------------------------------------
        protected static string DTCO_STANDARD_MENU_STATE_ID = "0000";
        protected static string DTCO_SELECT_LANGUAGE_TYPE_STATE_ID = "0100";
        protected static string DTCO_LEAVE_MAIN_MENU_STATE_ID = "F000";
        /// <summary>
        /// These two are parsed as hexadecimal: 0x0C00 is 3072 and 0x0E70 is 3696. The
        /// CurrentMenuState step uses them as inclusive bounds, and any menu state inside that
        /// range stops the sequence.
        /// </summary>
        protected static int DTCO_WELCOME_CARD_INSERTION_STATE_ID = Convert.ToInt32("0C00", 16);
        protected static int DTCO_CONFIRM_MANUAL_ENTRY_STATE_ID = Convert.ToInt32("0E70", 16);

        //DTCO GUI State check commands
        public static string DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD = "190280";
        public static string DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD = "5902FD";

        /// <summary>
        /// Replies are checked against twice this value in characters, so a vehicle menu reply must
        /// be 10 characters long, and a drive or slot status reply 8.
        /// </summary>
        public static int DTCO_VEHICLE_MENU_SUPPPORTED_DATA_LENGTH = 5;
        public static int DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_MIN_LENGTH = 3;

        //DTCO Event Handling
        public static int DTCO_SINGLE_EVENT_DATA_LENGTH = 3;
        public static String DTCO_NO_PAPER_EVENT_ID = "000660";
        public static String DTCO_PRINTER_DRAWER_OPENED_EVENT_ID = "0005B3";

        /// <summary>
        /// Selects sequence-specific behaviour; in the Slot2Status step it lets the vehicle diagram
        /// printout go on without a driver card.
        /// </summary>
        protected SequenceID m_sequenceType;
        protected AbstractMenuStateModel m_stateGraph;
        protected KLineCommandHandler m_kLineCmdHandler;
        protected String m_lastDisplayedEvent = "";
        protected ISequenceListener m_sequenceListener;
        /// <summary>
        /// Current step of the state machine. Each step must be set before the matching query is
        /// sent, so that the reply lands in the right case.
        /// </summary>
        protected PrintoutSequenceState m_sequenceState;
        protected List<MenuStateNode> m_sequenceMenuList;
        protected List<String> m_sequenceCmdList;
        protected int m_seqStepindex;
        protected Boolean m_isVehicleDriving;
        protected TachographCardSType m_cardSlot1Status;
        protected TachographCardSType m_cardSlot2Status;
        /// <summary>
        /// Each of these three holds the last two characters of its reply as a number.
        /// UpdateVehilePrintoutMenus acts only on the values 0 and 1.
        /// </summary>
        protected sbyte m_isNProfileMenuActive;
        protected sbyte m_isVProfileMenuActive;
        protected sbyte m_isD1D2CfgMenuActive;
        /// <summary>
        /// Set only by ShowProgressDialog; while it is null, ShowErrorMessage and
        /// IncrementProgressBar do nothing.
        /// </summary>
        private RemoteControlBelow22ViewModel viewModel;

        protected AbstractSequenceExecutor()
        {
        }

        public abstract bool ExecuteSequence(AbstractMenuStateModel model, SequenceID sequence);

        /// <summary>
        /// Puts the message into the progress model shown to the user. It has no effect before
        /// ShowProgressDialog has run or while PrintProgress is null.
        /// </summary>
        public void ShowErrorMessage(String message)
        {

            if (viewModel == null)
                return;

            if (viewModel.PrintProgress != null)
            {
                viewModel.PrintProgress.Message = message;
            }

        }

        /// <summary>
        /// Because this method is async void, the caller goes on at once and the command is sent
        /// only after the delay. The caller cannot await the send or catch exceptions thrown by the
        /// handler.
        /// </summary>
        public async void ExecuteCommand(IDTCOCommandSatus listener, String command,
            String expectedCmd)
        {
            await Task.Delay(KLINE_CMD_DELAY);
            this.m_kLineCmdHandler.ExecuteCommand(listener, command, expectedCmd);

        }

        /// <summary>
        /// Reply callbacks from the command handler; subclasses choose how replies reach
        /// ProcessSequenceState.
        /// </summary>
        public abstract void OnCommandSuccess(String command, String data);

        public abstract void OnCommandError(String command, String error);

        /// <summary>
        /// Steps run in this order: DriveRecognise, Slot1Status, Slot2Status, PrinterDrawerClosed,
        /// VehicleMenuConfiguration (three replies), CurrentMenuState, then SequenceStart. A reply
        /// whose command does not match the current step's check, or whose data has the wrong
        /// length, is ignored and the state stays unchanged. Any failed check sets
        /// SequenceFinished, shows a translated error and calls this method again with nulls. This
        /// base switch has no case for SequenceFinished or SequenceStart, so those reach the
        /// default branch here and only an override acts on them.
        /// </summary>
        public virtual void ProcessSequenceState(String command, String data)
        {
            switch (m_sequenceState)
            {
                case PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_DriveRecognise: //Driving Status Check
                    {
                        // The test passes when the reply command appears inside the constant, and
                        // the data must be 4 × 2 = 8 characters. For example, data "00000000" ends
                        // in "00", which parses to 0, so the vehicle counts as not driving.
                        if (DTCO_DRIVE_RECOGNISE_KLINE_CMD.Contains(command)
                            && ((DTCO_DRIVE_RECOGNISE_AND_CARD_SLOT_STATUS_DATA_LENGTH * 2) == data.Length))
                        {

                            IncrementProgressBar(1);

                            // Int32.Parse reads the final two characters as a decimal number, and
                            // only 0 lets the sequence continue.
                            if (Int32.Parse(data.Substring(data.Length - 2)) == 0)
                            {

                                m_isVehicleDriving = false;
                                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_Slot1Status;
                                this.ExecuteCommand(this, DTCO_TACHOGRAPH_CARD_SLOT_ONE_CMD, null);

                            }
                            else
                            {
                                m_isVehicleDriving = true;
                                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                                ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_driving"));
                                // Calling the virtual method again lets an override react to the
                                // finished state right away, since no further reply will arrive.
                                this.ProcessSequenceState(null, null);
                            }
                        }
                    }
                    break;

                case PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_Slot1Status:
                    {
                        if (DTCO_TACHOGRAPH_CARD_SLOT_ONE_CMD.Contains(command)
                            && ((DTCO_DRIVE_RECOGNISE_AND_CARD_SLOT_STATUS_DATA_LENGTH * 2) == data.Length))
                        {

                            IncrementProgressBar(1);
                            // The decimal value of the last two characters is cast straight to the
                            // card type enum.
                            m_cardSlot1Status = (TachographCardSType)Int32.Parse(data.Substring(data.Length - 2));
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_Slot2Status;
                            this.ExecuteCommand(this, DTCO_TACHOGRAPH_CARD_SLOT_TWO_CMD, null);

                        }
                    }
                    break;

                case PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_Slot2Status:

                    if (DTCO_TACHOGRAPH_CARD_SLOT_TWO_CMD.Contains(command)
                        && ((DTCO_DRIVE_RECOGNISE_AND_CARD_SLOT_STATUS_DATA_LENGTH * 2) == data.Length))
                    {

                        IncrementProgressBar(1);
                        m_cardSlot2Status = (TachographCardSType)Int32.Parse(data.Substring(data.Length - 2));
                        // A driver card in either slot is enough to continue. With no driver card,
                        // only the vehicle diagram printout continues; every other sequence ends
                        // with the driver-card-missing error.
                        if ((m_cardSlot1Status.CompareTo(TachographCardSType.eTachographCardSType_DriverCard) == 0)
                            || (m_cardSlot2Status.CompareTo(TachographCardSType.eTachographCardSType_DriverCard) == 0))
                        {

                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_PrinterDrawerClosed;
                            this.ExecuteCommand(this, (DTCO_PRINTER_DRAWER_STATUS_CMD), null);

                        }
                        else if (m_sequenceType.CompareTo(SequenceID.eSequenceID_VehicleDiagramPrintout) == 0)
                        {
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_PrinterDrawerClosed;
                            this.ExecuteCommand(this, (DTCO_PRINTER_DRAWER_STATUS_CMD), null);
                        }
                        else
                        {
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                            ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_driver_card_missing"));
                            this.ProcessSequenceState(null, null);
                        }
                    }
                    break;

                case PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_PrinterDrawerClosed:

                    if (DTCO_PRINTER_DRAWER_STATUS_CMD.Contains(command)
                        && ((DTCO_DRIVE_RECOGNISE_AND_CARD_SLOT_STATUS_DATA_LENGTH * 2) == data.Length))
                    {

                        IncrementProgressBar(1);
                        // Any value above zero continues to the vehicle menu checks, and zero ends
                        // the sequence with the drawer-opened error.
                        if (Int32.Parse(data.Substring(data.Length - 2)) > 0)
                        {
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_VehicleMenuConfiguration;
                            this.ExecuteCommand(this, DTCO_VEHICLE_NPROFILES_MENU_ACTIVE_CMD, null);

                        }
                        else
                        {
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                            ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_printer_drawer_opened"));
                            this.ProcessSequenceState(null, null);
                        }
                    }
                    break;

                // The state stays the same for three replies. Which command the reply matches
                // decides the branch, and each branch stores one flag and sends the next query.
                // The last branch rewires the graph and then moves on.
                case PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_VehicleMenuConfiguration:

                    if ((DTCO_VEHICLE_NPROFILES_MENU_ACTIVE_CMD.Contains(command))
                        && (data.Length == (DTCO_VEHICLE_MENU_SUPPPORTED_DATA_LENGTH * 2)))
                    {
                        // Convert.ToSByte parses decimal text, so "01" gives 1.
                        this.m_isNProfileMenuActive = Convert.ToSByte(data.Substring(data.Length - 2));
                        ExecuteCommand(this, (DTCO_VEHICLE_VPROFILES_MENU_ACTIVE_CMD), null);

                    }
                    else if ((DTCO_VEHICLE_VPROFILES_MENU_ACTIVE_CMD.Contains(command))
                        && (data.Length == (DTCO_VEHICLE_MENU_SUPPPORTED_DATA_LENGTH * 2)))
                    {
                        this.m_isVProfileMenuActive = Convert.ToSByte(data.Substring(data.Length - 2));
                        this.ExecuteCommand(this, (DTCO_VEHICLE_D1D2CFG_MENU_ACTIVE_CMD), null);

                    }
                    else if ((DTCO_VEHICLE_D1D2CFG_MENU_ACTIVE_CMD.Contains(command))
                        && (data.Length == (DTCO_VEHICLE_MENU_SUPPPORTED_DATA_LENGTH * 2)))
                    {
                        this.m_isD1D2CfgMenuActive = Convert.ToSByte(data.Substring(data.Length - 2));

                        // This runs only after all three flags are known and before the state
                        // moves on, so later path searches see the rewired menu graph.
                        UpdateVehilePrintoutMenus();

                        IncrementProgressBar(1);
                        m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_CurrentMenuState;

                        // This literal equals DTCO_READ_LCD_INFORMATION_CMD, and the next case
                        // matches replies against the same literal.
                        this.ExecuteCommand(this, "22FD02", null);
                    }

                    break;
                case PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_CurrentMenuState:

                    // This step has no length check. When ParseDTCOMenuState returns null because
                    // the data is shorter than 500 characters, the state stays the same and no
                    // further command is sent.
                    if (("22FD02").Contains(command))
                    {
                        IncrementProgressBar(1);

                        String currMenuState = ParseDTCOMenuState(data);

                        if (currMenuState != null)
                        {
                            // For example, "0C10" parses to 3088, which lies between 3072 and
                            // 3696, so the sequence finishes with the printout-not-possible
                            // message.
                            int menuState = Convert.ToInt32(currMenuState, 16);

                            if (menuState >= DTCO_WELCOME_CARD_INSERTION_STATE_ID
                                    && menuState <= DTCO_CONFIRM_MANUAL_ENTRY_STATE_ID)
                            {

                                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                                ShowErrorMessage(TranslateExtension.ProvideValue("printoutnotpossible"));
                                this.ProcessSequenceState(null, null);
                            }
                            else
                            {
                                // Moves into SequenceStart and asks for the LCD data again, so an
                                // override receives a fresh reply while in that state.
                                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceStart;

                                this.ExecuteCommand(this, "22FD02", null);

                            }
                        }
                    }

                    break;

                default:
                    break;

            }

        }

        /// <summary>
        /// Disables the printout menu nodes whose flag is 0 and adds Up/Down successor edges so
        /// navigation steps over them. Seven of the eight 0/1 combinations are handled. When all
        /// three flags are 1, or any flag is not 0 or 1, the graph is left unchanged. Edges are
        /// only added here, never removed.
        /// </summary>
        private void UpdateVehilePrintoutMenus()
        {

            if ((m_isNProfileMenuActive == 0)
                    && (m_isVProfileMenuActive == 0)
                    && (m_isD1D2CfgMenuActive == 0))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID)).IsEnabled = (false);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID)).IsEnabled = (false);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID)).IsEnabled = (false);

                // With all three menus off, VDiagram and Day are joined directly: Down from
                // VDiagram leads to Day, and Up from Day leads back.
                MenuStateNode vdiagram = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID);
                vdiagram.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID), DTCO_CMD_BTN_DOWN);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID))
                        .AddSuccessor(vdiagram, DTCO_CMD_BTN_UP);

            }
            else if ((m_isNProfileMenuActive == 0)
                    && (m_isVProfileMenuActive == 0)
                    && (m_isD1D2CfgMenuActive == 1))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID)).IsEnabled = (false);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID)).IsEnabled = (false);

                MenuStateNode d1d2CfgMenu = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID);
                d1d2CfgMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID), DTCO_CMD_BTN_DOWN);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID)).AddSuccessor(d1d2CfgMenu, DTCO_CMD_BTN_UP);

            }

            else if ((m_isNProfileMenuActive == 0)
                    && (m_isVProfileMenuActive == 1)
                    && (m_isD1D2CfgMenuActive == 0))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID)).IsEnabled = (false);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID)).IsEnabled = (false);

                // With only V profiles on, that node sits between VDiagram (Up) and Day (Down).
                MenuStateNode vProfilesMenu = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID);
                vProfilesMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID), DTCO_CMD_BTN_DOWN);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID)).AddSuccessor(vProfilesMenu, DTCO_CMD_BTN_UP);

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID))
                        .AddSuccessor(vProfilesMenu, DTCO_CMD_BTN_DOWN);
                vProfilesMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID), DTCO_CMD_BTN_UP);

            }

            else if ((m_isNProfileMenuActive == 1)
                    && (m_isVProfileMenuActive == 0)
                    && (m_isD1D2CfgMenuActive == 0))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID)).IsEnabled = (false);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID)).IsEnabled = (false);

                MenuStateNode nProfilesMenu = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID))
                        .AddSuccessor(nProfilesMenu, DTCO_CMD_BTN_DOWN);
                nProfilesMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID), DTCO_CMD_BTN_UP);

            }

            else if ((m_isNProfileMenuActive == 0)
                    && (m_isVProfileMenuActive == 1)
                    && (m_isD1D2CfgMenuActive == 1))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID)).IsEnabled = (false);

                MenuStateNode vProfilesMenu = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID);
                vProfilesMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID), DTCO_CMD_BTN_DOWN);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_DAY_MENU_STATE_ID)).AddSuccessor(vProfilesMenu, DTCO_CMD_BTN_UP);

            }
            else if ((m_isNProfileMenuActive == 1)
                    && (m_isVProfileMenuActive == 0)
                    && (m_isD1D2CfgMenuActive == 1))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID)).IsEnabled = (false);

                // With N profiles and D1D2 config on, these two are linked to each other; N
                // profiles goes Up to D1D2 config.
                MenuStateNode nProfilesMenu = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_NPROFILES_MENU_STATE_ID);
                nProfilesMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID), DTCO_CMD_BTN_UP);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID)).AddSuccessor(nProfilesMenu, DTCO_CMD_BTN_DOWN);

            }
            else if ((m_isNProfileMenuActive == 1)
                    && (m_isVProfileMenuActive == 1)
                    && (m_isD1D2CfgMenuActive == 0))
            {

                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_D1D2CFG_MENU_STATE_ID)).IsEnabled = (false);

                MenuStateNode vProfilesMenu = (MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VPROFILES_MENU_STATE_ID);
                vProfilesMenu.AddSuccessor((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID), DTCO_CMD_BTN_UP);
                ((MenuStateNode)m_stateGraph.GetMenuState(DTCO_VEHICLE_PRINTOUT_VDIAGRAM_MENU_STATE_ID)).AddSuccessor(vProfilesMenu, DTCO_CMD_BTN_DOWN);

            }
        }

        /// <summary>
        /// Adds to the progress only when the maximum is positive, the value is positive and the
        /// sum stays within the maximum; any other call is ignored without a message. For example,
        /// with a maximum of 7 and a current value of 7, adding 1 does nothing. After each accepted
        /// step, the circular indicator angle is recalculated if the static handler exists.
        /// </summary>
        public void IncrementProgressBar(int value)
        {
            if (viewModel == null)
                return;

            if (viewModel.PrintProgress != null)
            {
                if (viewModel.PrintProgress.ProgressMax > 0 && value > 0 && (viewModel.PrintProgress.ProgressCurrent + value <= viewModel.PrintProgress.ProgressMax))
                {
                    viewModel.PrintProgress.ProgressCurrent += value;
                    if (RemoteControlBelow22ViewModel.progressHandler != null)
                    {
                        RemoteControlBelow22ViewModel.progressHandler.CalculateCircularProgressAngle(viewModel.PrintProgress);
                    }
                }
            }
        }

        /// <summary>
        /// Breadth-first search along successor edges from rootNode to destination, both given as
        /// hex IDs. It skips visited and disabled nodes and records Parent links, then appends the
        /// route to resultPath with the root first. When the destination is never reached, the
        /// queue runs empty and the route to the last dequeued node is returned instead. The root
        /// itself is never matched, because only successors are compared with destination.
        /// </summary>
        public void GetShortestPath(String rootNode, String intermediateState,
            String destination, List<MenuStateNode> resultPath)
        {

            // 0 means no intermediate state, so an intermediate of "0000" is handled as if none
            // were given.
            int intermediateStateInt = 0;
            int destinationInt = Convert.ToInt32(destination, 16);

            MenuStateNode currNode = null;
            IEnumerator<MenuStateNode> successorIterator = null;
            LinkedList<MenuStateNode> list = new LinkedList<MenuStateNode>();

            if (!string.IsNullOrWhiteSpace(intermediateState))
            {
                intermediateStateInt = (Convert.ToInt32(intermediateState, 16));
            }

            // Clears the visited marks, parents and distances left by earlier searches; without
            // this, nodes reached before would be skipped.
            ResetGraph();

            currNode = (MenuStateNode)m_stateGraph
                    .GetMenuState(Convert.ToInt32(rootNode, 16));
            currNode.IsVisited = (true);
            list.AddLast(currNode);

            while (list.Count > 0)
            {

                MenuStateNode nextNode = null;

                currNode = list.First.Value;

                if (list.Count > 0)
                    list.RemoveFirst();

                successorIterator = currNode.SuccessorIterator;

                while (successorIterator.MoveNext())
                {

                    nextNode = successorIterator.Current;

                    if (!nextNode.IsVisited && nextNode.IsEnabled)
                    {
                        list.AddLast(nextNode);
                        nextNode.IsVisited = (true);
                        nextNode.Parent = (currNode);
                        nextNode.IncrementDistanceFromRoot();

                        if (nextNode.GetID() == destinationInt)
                        {

                            // With an intermediate state, the route to the destination is walked
                            // back through its parents. The search stops only if the intermediate
                            // state lies on that route, and the root itself is not checked.
                            // resultPath is used as scratch space here and is cleared either way,
                            // so anything the caller placed in it is lost.
                            if (intermediateStateInt != 0)
                            {

                                MenuStateNode parent = nextNode.Parent;

                                resultPath.Add(nextNode);

                                while (parent.Parent != null)
                                {

                                    resultPath.Add(parent);

                                    if (parent.GetID() == intermediateStateInt)
                                    {
                                        currNode = nextNode;
                                        list.Clear();
                                        resultPath.Clear();
                                        break;
                                    }

                                    parent = parent.Parent;

                                }
                                // The route missed the intermediate state. The destination, and
                                // its direct parent when that parent is not the root, are marked
                                // unvisited again so the search can reach the destination by
                                // another route.
                                if (resultPath.Count > 0)
                                {
                                    try
                                    {
                                        IEnumerator<MenuStateNode> rPathIterator = resultPath.GetEnumerator();

                                        if (rPathIterator.MoveNext())
                                        {
                                            parent = rPathIterator.Current;
                                            parent.IsVisited = (false);
                                            if (rPathIterator.MoveNext())
                                            {
                                                parent = rPathIterator.Current;
                                                parent.IsVisited = (false);
                                            }
                                        }

                                        resultPath.Clear();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // currNode equals nextNode only when the intermediate state was
                                // found, and the queue is already empty, so both loops end.
                                if (currNode == nextNode)
                                {
                                    break;
                                }

                            }
                            else
                            {
                                currNode = nextNode;
                                list.Clear();
                                break;
                            }
                        }

                    }

                }

            }
            // Rebuilds the route by inserting each Parent at the front. For example, a chain A → B
            // → C gives [A, B, C].
            resultPath.Add(currNode);

            while (currNode.Parent != null)
            {
                resultPath.Insert(0, currNode.Parent);
                currNode = currNode.Parent;
            }
        }

        /// <summary>
        /// Same breadth-first search, but it follows predecessor edges and has no intermediate
        /// state. The result runs from the root to the destination, and each element is a
        /// predecessor of the one before it. When the destination is unreachable, the route to the
        /// last dequeued node is returned.
        /// </summary>
        public void GetShortestPathBack(String rootNode, String destination, List<MenuStateNode> resultPath)
        {

            LinkedList<MenuStateNode> list = new LinkedList<MenuStateNode>();

            MenuStateNode currNode = null;
            IEnumerator<MenuStateNode> predecessorIterator = null;
            int destinationInt = Convert.ToInt32(destination, 16);

            ResetGraph();

            currNode = (MenuStateNode)m_stateGraph.GetMenuState(Convert.ToInt32(rootNode, 16));
            currNode.IsVisited = (true);
            list.AddLast(currNode);

            while (list.Count > 0)
            {
                MenuStateNode nextNode = null;

                currNode = list.First.Value;

                if (list.Count > 0)
                    list.RemoveFirst();

                predecessorIterator = currNode.PredecessorIterator;

                while (predecessorIterator.MoveNext())
                {

                    nextNode = predecessorIterator.Current;

                    if (!nextNode.IsVisited && nextNode.IsEnabled)
                    {
                        list.AddLast(nextNode);
                        nextNode.IsVisited = (true);
                        nextNode.Parent = (currNode);
                        nextNode.IncrementDistanceFromRoot();

                        if (nextNode.GetID() == destinationInt)
                        {
                            currNode = nextNode;
                            list.Clear();
                            break;
                        }

                    }

                }

            }
            resultPath.Add(currNode);

            while (currNode.Parent != null)
            {
                resultPath.Insert(0, currNode.Parent);
                currNode = currNode.Parent;
            }

        }

        /// <summary>
        /// Every state in the graph is cast to MenuStateNode, so a state of any other type would
        /// throw InvalidCastException.
        /// </summary>
        private void ResetGraph()
        {
            IEnumerator<AbstractMenuState> menuStateIterator = m_stateGraph
                    .Iterator;
            while (menuStateIterator.MoveNext())
            {
                ((MenuStateNode)menuStateIterator.Current)
                        .ResetGraphAttributes();
            }
        }

        /// <summary>
        /// Needs at least 500 characters; shorter data returns null. It takes four characters at
        /// offset 386 and swaps their two halves, so "100C" becomes "0C10".
        /// </summary>
        public String ParseDTCOMenuState(String data)
        {
            String currMenu = null;
            if (data.Length >= 500)
            {
                String currMenuStateStr = data.Substring(DTCO_CUURENT_MENU_STATE_DATA_MARKER, 4);
                currMenu = (currMenuStateStr.Substring(2))
                        + (currMenuStateStr.Substring(0, 2));
            }
            return currMenu;
        }

        public abstract void OnLcdDataReady(String lcdData);

        /// <summary>
        /// The view model is stored before the first await, so progress and error calls made right
        /// after this returns already reach it. A new progress model replaces the old one, and the
        /// pushed view registers the sequence listener, which will receive its callbacks.
        /// </summary>
        public async void ShowProgressDialog(RemoteControlBelow22ViewModel _viewModel, 
            ISequenceListener sequenceListener, String title, String message, int progress_max)
        {

            this.viewModel = _viewModel;
            viewModel.PrintProgress = new PrintProgressModel(title, message, progress_max, 1);

            DriverDayView driverDayView = new DriverDayView(viewModel);
            driverDayView.RegisterListener(sequenceListener);
            await Application.Current.MainPage.Navigation.PushAsync(driverDayView);
            

        }

        /// <summary>
        /// Sequence listener callbacks are left to subclasses.
        /// </summary>
        public abstract void OnSequenceFinished();

        public abstract void OnSequenceCancelled();

        public abstract void OnEventInfoAccepted();
    }
}
