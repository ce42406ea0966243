/*
 * Drives the DTCO through its menus to produce a driver 24-hour, driver activities or vehicle
 * diagram printout, as a state machine that moves on once per command reply. ExecuteSequence opens
 * a progress dialog and starts it. Replies arrive through OnCommandSuccess, OnLcdDataReady or
 * OnCommandError and go to ProcessSequenceState, with earlier precondition states left to the base
 * class. In SequenceStart the unit is backed out to a usable menu, then paired lists of expected
 * nodes and button commands are built from shortest paths in the shared menu graph. Each step
 * checks for a displayed event, sends one command, reads the LCD and matches the result against
 * the plan.
 */
using System;
using System.Collections.Generic;
using TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22;

using TachoGraphApp.Utilities;
using static TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22.SequencePersistentDataManager;
using Xamarin.Forms;
using TachoGraphApp.Localisation;

namespace TachoGraphApp.ViewModels.RemoteControl
{
    /// <summary>
    /// Shares m_sequenceState, m_sequenceMenuList, m_sequenceCmdList, m_seqStepindex and
    /// m_stateGraph with the base class. The two lists pair up by index: the command at index i is
    /// the button sent while the display is expected on the node at index i.
    /// </summary>
    public class DriverPrintoutSequence : AbstractSequenceExecutor 
    {
        /// <summary>
        /// Final node of the forward path: the second shortest path in SequenceStart runs from the
        /// intermediate state to it, and AddReturnPathToSequenceList appends it with a BACK
        /// command.
        /// </summary>
        private static String PRINTOUT_DESTINATION_NODE = "5002";
        /// <summary>
        /// Menu state that UpdateFromUserParameters doubles with an extra DOWN press when the UTC
        /// printout-time option is off.
        /// </summary>
        private static String PRINTOUT_FOURTH_LEVEL_MARKER = "4000";
        /// <summary>
        /// Any LCD state at or above this value (0x3900 = 14592) makes SequenceStart press BACK and
        /// read again instead of planning a path.
        /// </summary>
        private static String PRINTOUT_TMP_MARKER = "3900";

        /// <summary>
        /// Every planned route passes through one of these intermediate nodes; GetIntermediateState
        /// picks one by sequence type and by whether slot 1 holds a driver card.
        /// </summary>
        private static String PRINTOUT_DRIVER_ONE_DAY_INTERMEDIATE_STATE_ID = "2200"; //0x2200;
        private static String PRINTOUT_DRIVER_ONE_ACTIVITIES_INTERMEDIATE_STATE_ID = "2220"; //0x2220;
        private static String PRINTOUT_DRIVER_TWO_DAY_INTERMEDIATE_STATE_ID = "2300"; //0x2300;
        private static String PRINTOUT_DRIVER_TWO_ACTIVITIES_INTERMEDIATE_STATE_ID = "2320";//0x2320;
        private static String PRINTOUT_VEHICLE_VDIAGRAM_INTERMEDIATE_STATE_ID = "2440";//0x2440;

        /// <summary>
        /// Bound for the graph walks in UpdateMenuGraph and RevertUpdateMenuGraph: they keep
        /// visiting nodes while the last one visited has an ID of 0x0009 or less.
        /// </summary>
        private static String CALL_MAIN_MENU_STATE_ID = "0009"; //0x0009;
        private static String RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID = "0200";//0x0200;
        private static String RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID = "0300"; //0x0300;
        private static String RINTOUT_VEHICLE_MAIN_MENU_STATE_ID = "0400";//0x0400;
        /// <summary>
        /// State read after a step when the unit has nothing to print; CheckSequenceIsInOrder ends
        /// the sequence with a no-data message when it sees it.
        /// </summary>
        private static String RINTOUT_NO_DATA_STATE_ID = "5000";//0x5000;

        /// <summary>
        /// Main-menu node IDs whose edges and IsEnabled flags UpdateMenuGraph rewires for the
        /// current card slots.
        /// </summary>
        private static String DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID = "0800";// 0x0800;
        private static String DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID = "0900";// 0x0900;
        private static String ENTRY_VEHICLE_MAIN_MENU_STATE_ID = "0700";//0x0700;
        private static String DISPLAY_VEHICLE_MAIN_MENU_STATE_ID = "0A00";//0x0A00;

        /// <summary>
        /// Stored as integers. 0x0B00 = 2816 is the highest ID that GetLevelOneMenuName accepts as
        /// a level-one menu. States from 0x1200 = 4608 to 0x2B00 = 11008 are level two or three and
        /// first need a path back to their level-one parent.
        /// </summary>
        private static int MENU_SERVICE_LEVEL_ONE_STATE_ID = Convert.ToInt32("0B00", 16); //0x0B00;
        private static int MENU_SERVICE_LEVEL_TWO_THREE_BEGIN_STATE_ID = Convert.ToInt32("1200", 16); //0x1200;
        private static int MENU_SERVICE_LEVEL_TWO_THREE_END_STATE_ID = Convert.ToInt32("2B00", 16);//0x2B00;

        /// <summary>
        /// Set after one extra LCD read on an unexpected state, so the next mismatch in a row goes
        /// on to resend or resync; cleared when a step matches.
        /// </summary>
        private bool mMenuStateRetry = false;
        /// <summary>
        /// Counts consecutive command failures; any LCD data or successful command resets it to
        /// zero.
        /// </summary>
        private int mCommErrorCounter = 0;

        /// <summary>
        /// OnCommandError aborts the sequence on exactly the third consecutive failure.
        /// </summary>
        private static int MAX_COMMUNICATION_ERROR_COUNTER_VALUE = 3;
        private static int DTCO_COMMAND_EXECUTION_DELAY = 250;

        /// <summary>
        /// Supplies PrintProgress, whose ProgressMax and Message are rewritten once the step list
        /// is known.
        /// </summary>
        private RemoteControlBelow22ViewModel viewModel = null;

        /// <summary>
        /// Leaves the state at Idle with empty lists, so the first ProcessSequenceState call from
        /// ExecuteSequence starts the drive-recognise precondition check.
        /// </summary>
        public DriverPrintoutSequence(RemoteControlBelow22ViewModel _viewModel, KLineCommandHandler kline, ISequenceListener seqListener ) {
            viewModel = _viewModel;
            m_kLineCmdHandler = kline;
            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_Idle;
            m_sequenceMenuList = new List<MenuStateNode>();
            m_sequenceCmdList = new List<String>();
            m_sequenceListener = seqListener;
        }

        /// <summary>
        /// Returns true in every case, even when nothing is connected or an exception was logged.
        /// The real outcome reaches the user only through the progress dialog and error messages.
        /// </summary>
        public override Boolean ExecuteSequence(AbstractMenuStateModel model, SequenceID sequence) {

            m_stateGraph = model;
            m_sequenceType = sequence;
            try
            {
                // Without a client the dialog shows a not-connected message and no command is
                // sent.
                if (App.SlClient != null)
                {
                    int globalProgressValue = 0;
                    switch (sequence)
                    {
                        case SequenceID.eSequenceID_Driver24HPrintout:
                            // This maximum of 6 applies only until SequenceStart sets ProgressMax
                            // to the number of planned menu nodes.
                            globalProgressValue = 6;
                            ShowProgressDialog(viewModel, this, TranslateExtension.ProvideValue("printdriver"),
                                TranslateExtension.ProvideValue("driverprintoutpossibility"), globalProgressValue);
                            break;
                        case SequenceID.eSequenceID_DriverActivitiesPrintout:
                            globalProgressValue = 6;
                            ShowProgressDialog(viewModel, this, TranslateExtension.ProvideValue("printout_dlg_title_driver_activities"),
                                TranslateExtension.ProvideValue("driverprintoutpossibility"), globalProgressValue);
                            break;
                        case SequenceID.eSequenceID_VehicleDiagramPrintout:
                            globalProgressValue = 6;
                            ShowProgressDialog(viewModel, this, TranslateExtension.ProvideValue("printout_dlg_title_vehicle_vdiagram"),
                                TranslateExtension.ProvideValue("driverprintoutpossibility"), globalProgressValue);
                            break;
                    }

                    // On a fresh instance the state is Idle, so this sends the drive-recognise
                    // command. Replies then go to the base class while the state orders before
                    // SequenceStart.
                    ProcessSequenceState(null, null);
                }
                else
                {
                    int globalProgressValue = 6;
                    ShowProgressDialog(viewModel, this, TranslateExtension.ProvideValue("printout"),
                        TranslateExtension.ProvideValue("bluetooth_conn_not_connected"), globalProgressValue);

                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
            return true;
        }

        /// <summary>
        /// Any LCD reply shows the link is working, so the error counter resets. States at or after
        /// SequenceStart in enum order are handled by this override; earlier precondition states go
        /// to the base class implementation.
        /// </summary>
        public override void OnLcdDataReady(String data) {

            mCommErrorCounter = 0;
            if (m_sequenceState.CompareTo(PrintoutSequenceState.ePrintoutSequenceState_SequenceStart) >= 0)
            {
                ProcessSequenceState(DTCO_READ_LCD_INFORMATION_CMD, data);
            }
            else
            {
                // Calls the base implementation explicitly, because a plain call would dispatch to
                // this class's override.
                base.ProcessSequenceState(DTCO_READ_LCD_INFORMATION_CMD, data);
            }
        }


        /// <summary>
        /// Same routing as OnLcdDataReady, but passes on the command that succeeded, so
        /// ProcessSequenceState can tell button replies apart from LCD reads.
        /// </summary>
        public override void OnCommandSuccess(String command, String data) {

            mCommErrorCounter = 0;
            if (m_sequenceState.CompareTo(PrintoutSequenceState.ePrintoutSequenceState_SequenceStart) >= 0)
            {
                ProcessSequenceState(command, data);
            }
            else
            {
                base.ProcessSequenceState(command, data);
            }
        }
        

        /// <summary>
        /// Counts failures. On the third in a row it reports that there is no communication and
        /// runs the Finished state. In every case it then sends the warning-displayed read again,
        /// with the expected reply attached only when the failed command matches that reply.
        /// </summary>
        public override void OnCommandError(String command, string error) {
            mCommErrorCounter++;
            if (MAX_COMMUNICATION_ERROR_COUNTER_VALUE == mCommErrorCounter)
            {
                ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_no_communication"));
                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                mCommErrorCounter = 0;
                ProcessSequenceState(null, null);
            }
            if (DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD.Contains(command))
            {
                ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD);
            }
            else
            {
                ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, null);
            }
        }


        /// <summary>
        /// Handles one reply (command plus its data) per call, or a directly entered state when
        /// called with nulls. Finish and error paths call it again with nulls so that the Finished
        /// case runs in the same call chain.
        /// </summary>
        public override void ProcessSequenceState(String command, String data)
        {
            switch (m_sequenceState)
            {

                case PrintoutSequenceState.ePrintoutSequenceState_Idle:
                    {
                        m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_PreconditionCheck_DriveRecognise;
                        ExecuteCommand(this, DTCO_DRIVE_RECOGNISE_KLINE_CMD, null);
                        break;
                    }
                // The reply expected here is the warning-displayed read; CheckDisplayEvent decides
                // whether to wait on an event or send the next command.
                case PrintoutSequenceState.ePrintoutSequenceState_CheckDisplayEvent:
                    {
                        CheckDisplayEvent(command, data);
                        break;
                    }
                case PrintoutSequenceState.ePrintoutSequenceState_SequenceStart:
                    {
                        // Only an LCD read carries a menu state, so any other reply here, such as
                        // the reply to BACK, triggers a fresh LCD read. A reply counts as an LCD
                        // read when its command text is contained in the LCD read command text.
                        if (DTCO_READ_LCD_INFORMATION_CMD.Contains(command))
                        {
                            IncrementProgressBar(1);
                            // When this returns null, CheckStateKnown has already shown the
                            // unknown-state error.
                            String menuStateId = CheckStateKnown(data);
                            if (menuStateId != null)
                            {
                                // #330 - print out does not work if there are events/faults to display
                                int lastDisplayedState = Convert.ToInt32(menuStateId, 16);
                                // States at or above 0x3900, and the language-selection and
                                // leave-main-menu states, are not used as starting points. While
                                // the command list is still empty, CheckDisplayEvent answers by
                                // pressing BACK and returning here, so this repeats until a usable
                                // state is read.
                                if (lastDisplayedState >= Convert.ToInt32(PRINTOUT_TMP_MARKER, 16)
                                    || menuStateId.Equals(DTCO_SELECT_LANGUAGE_TYPE_STATE_ID)
                                    || menuStateId.Equals(DTCO_LEAVE_MAIN_MENU_STATE_ID))
                                {
                                    m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_CheckDisplayEvent;
                                    ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD);
                                }
                                else if (lastDisplayedState >= Convert.ToInt32(DTCO_STANDARD_MENU_STATE_ID, 16)
                                    && lastDisplayedState <= MENU_SERVICE_LEVEL_TWO_THREE_END_STATE_ID)
                                {
                                    // Builds the whole plan. Starting from a level-two state it
                                    // adds: the path back to its level-one parent using
                                    // predecessor commands, then forward to the intermediate
                                    // state, then forward to the destination, then BACK and the
                                    // path back to the standard menu. Each segment leaves out its
                                    // last node because the next segment starts there.
                                    List<MenuStateNode> path = new List<MenuStateNode>();

                                    if (lastDisplayedState >= MENU_SERVICE_LEVEL_TWO_THREE_BEGIN_STATE_ID)
                                    {
                                        // This is String.Empty if no level-one predecessor is
                                        // found.
                                        String levelOneMenuName = GetLevelOneMenuName(menuStateId);
                                        GetShortestPathBack(menuStateId, levelOneMenuName, path);
                                        UpdateSequenceCommandListFromPath(path, false);
                                        path.Clear();
                                        menuStateId = levelOneMenuName;
                                    }
                                    GetShortestPath(menuStateId, null, GetIntermediateState(), path);
                                    UpdateSequenceCommandListFromPath(path, true);
                                    path.Clear();
                                    // GetIntermediateState depends only on slot 1 and the sequence
                                    // type, so this returns the same ID as in the call above.
                                    GetShortestPath(GetIntermediateState(), null, PRINTOUT_DESTINATION_NODE, path);
                                    UpdateSequenceCommandListFromPath(path, true);
                                    // path still holds the destination segment here;
                                    // AddReturnPathToSequenceList clears it and reuses it.
                                    AddReturnPathToSequenceList(path);

                                    // Must run after every segment has been appended, since it
                                    // searches the finished lists for the nodes to double. It must
                                    // also run before ProgressMax is read, so the extra steps are
                                    // counted.
                                    UpdateFromUserParameters();

                                    m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceStepExecution;

                                    // Progress is rebased to one unit per planned menu node,
                                    // starting at zero.
                                    if (viewModel.PrintProgress != null)
                                    {
                                        viewModel.PrintProgress.ProgressCurrent = 0;
                                        viewModel.PrintProgress.ProgressMax = m_sequenceMenuList.Count;
                                        viewModel.PrintProgress.Message = TranslateExtension.ProvideValue("printout_dlg_msg_printout_execution");

                                        if (RemoteControlBelow22ViewModel.progressHandler != null)
                                        {
                                            RemoteControlBelow22ViewModel.progressHandler.CalculateCircularProgressAngle(viewModel.PrintProgress);
                                        }

                                    }

                                    // Step 0 is the starting node; once no event is shown, the
                                    // event check below sends m_sequenceCmdList[0].
                                    m_seqStepindex = 0;
                                    m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_CheckDisplayEvent;
                                    ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD);
                                }
                                else
                                {
                                    // IDs below the standard menu, or above 0x2B00 but below
                                    // 0x3900, end up here and the printout is refused.
                                    m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                                    ShowErrorMessage(TranslateExtension.ProvideValue("printoutnotpossible"));
                                    ProcessSequenceState(null, null);
                                }
                            }
                            else
                            {
                                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                                ProcessSequenceState(null, null);
                            }
                        }
                        else
                        {
                            ExecuteCommand(this, DTCO_READ_LCD_INFORMATION_CMD, null);
                        }
                        break;
                    }
                case PrintoutSequenceState.ePrintoutSequenceState_SequenceStepExecution:
                    {

                        // A button reply means a step was pressed, so the LCD is read to see where
                        // it led.
                        if (!DTCO_READ_LCD_INFORMATION_CMD.Contains(command))
                        {
                            ExecuteCommand(this, DTCO_READ_LCD_INFORMATION_CMD, null);
                        }
                        else
                        {
                            String menuStateId = CheckStateKnown(data);
                            if (menuStateId != null)
                            {
                                // IDs are parsed as base 16 (for example "0200" gives 512) to
                                // compare with MenuStateNode.GetID().
                                CheckSequenceIsInOrder(Convert.ToInt32(menuStateId, 16));
                            }
                            else
                            {
                                m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
                                ProcessSequenceState(null, null);
                            }
                        }
                        break;
                    }

                // Unregisters the DTCO connection listener on the K-line handler and moves the
                // progress bar one more unit.
                case PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished:
                    {
                        m_kLineCmdHandler.UnRegisterDTCOConnListener();
                        IncrementProgressBar(1);
                        break;
                    }
            }

            // Cancel is offered only once the sequence has finished; in every other state it is
            // disabled.
            if (m_sequenceState == PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished)
            {
                if (viewModel != null && viewModel.PrintProgress !=null)
                {
                    viewModel.PrintProgress.IsCancelEnabled = true;
                }
            }
            else
            {
                if (viewModel != null && viewModel.PrintProgress != null) {
                    viewModel.PrintProgress.IsCancelEnabled = false;
                }
            }

        }

        /// <summary>
        /// Compares the state read after a step with the plan. m_seqStepindex is the node the last
        /// command was sent from, so the expected state is the next entry. Example with IDs
        /// [A,B,C,D,E] and index 1: reading C moves the index to 2. Reading D once re-reads the
        /// LCD; reading D again searches forward, finds index 3 and adds 2 to the bar. Reading A
        /// instead is found at 0 by the backward search. An ID not in the list ends the sequence as
        /// manipulated.
        /// </summary>
        private void CheckSequenceIsInOrder(int currentState)
		{
			// Once the index reaches the last node, the final command has already been sent, and
			// this read closes the sequence with the finished message.
			if (m_seqStepindex < m_sequenceMenuList.Count - 1)
			{
                MenuStateNode apiMenuState = m_sequenceMenuList[m_seqStepindex + 1];
                if (currentState == apiMenuState.GetID())
				{
					++m_seqStepindex;

					IncrementProgressBar(1);
					m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_CheckDisplayEvent;
					// Goes through the event check before the next command; CheckDisplayEvent then
					// sends m_sequenceCmdList[m_seqStepindex].
					ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD);
					mMenuStateRetry = false;
				}
				else
				{

                    if (currentState == Convert.ToInt32(RINTOUT_NO_DATA_STATE_ID, 16))
					{
						m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
						ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_no_data_available"));
						ProcessSequenceState(null, null);
					}
					// Potentially a new entry without the print intermediate state
					else if (!mMenuStateRetry)
					{
						// The first mismatch only triggers another LCD read; setting the flag
						// makes the next mismatch take the branches below.
						ExecuteCommand(this, DTCO_READ_LCD_INFORMATION_CMD, null);
						mMenuStateRetry = true;
					}
					else if (currentState == m_sequenceMenuList[m_seqStepindex].GetID())
					{
						// The display is still on the node the last command was sent from, so that
						// same command is sent again.
						ExecuteCommand(this, m_sequenceCmdList[m_seqStepindex], null);
					}
					else
					{
						// The forward loop starts at m_seqStepindex, but the current and next
						// nodes were already ruled out above, so a hit is at least two nodes
						// ahead. A hit sets m_seqStepindex to seqIndex so the two are equal; a
						// miss leaves seqIndex at Count.
						int seqIndex;
						// Test seqIndex+i
						for (seqIndex = m_seqStepindex; seqIndex < m_sequenceMenuList.Count; ++seqIndex)
						{
							if (m_sequenceMenuList[seqIndex].GetID() == currentState)
							{
								IncrementProgressBar(seqIndex - m_seqStepindex);
								m_seqStepindex = seqIndex;
								break;
							}
						}

						// Runs only after a forward miss. A backward miss ends the loop with
						// seqIndex at -1, which never equals the index.
						if (seqIndex != m_seqStepindex)
						{
							// Test seqIndex-i
							for (seqIndex = m_seqStepindex; seqIndex >= 0; --seqIndex)
							{
								if (m_sequenceMenuList[seqIndex].GetID() == currentState)
								{
                                    // seqIndex is below the index here, so the progress bar is
                                    // passed a negative count.
                                    IncrementProgressBar(seqIndex - m_seqStepindex);
                                    m_seqStepindex = seqIndex;
									break;
								}
							}
						}

						// Resynced: the sequence continues from the matched node through the event
						// check.
						if (seqIndex == m_seqStepindex)
						{
							m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_CheckDisplayEvent;
							ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD);
							mMenuStateRetry = false;
						}
						else
						{
							m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
							ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_sequnce_order_manipulated"));
							ProcessSequenceState(null, null);
						}
					}
				}
			}
			else
			{
				m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceFinished;
				ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_sequence_finished"));
				ProcessSequenceState(null, null);
			}
		}

        /// <summary>
        /// Acts only on the warning-displayed reply; replies to any other command are ignored and
        /// nothing is sent. The data is hex text with two characters per byte, so byte lengths are
        /// doubled. Any exception is logged, and no command is sent from here.
        /// </summary>
        private void CheckDisplayEvent(String command, String data) {
            try {
                // A reply longer than the minimum length carries an event indicator. A reply at
                // least minimum plus one event long also yields the event ID. The Substring length
                // simplifies to DTCO_SINGLE_EVENT_DATA_LENGTH * 2, so it takes exactly one event's
                // hex characters right after the header.
                if (DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD.Contains(command)) { 

                    // check if event indicator is present
                    if (data.Length > DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_MIN_LENGTH * 2) { 
                        // check if the event it available 
                        if (data.Length >= (DTCO_SINGLE_EVENT_DATA_LENGTH + DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_MIN_LENGTH) * 2) {
                            // retrieve the event command
                            m_lastDisplayedEvent = data.Substring(DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_MIN_LENGTH * 2, ( DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_MIN_LENGTH * 2 ) + ( DTCO_SINGLE_EVENT_DATA_LENGTH * 2 ) -( DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_MIN_LENGTH * 2 ));
                        }
                        // Shown even when the reply is too short to extract an event ID; in that
                        // case m_lastDisplayedEvent keeps its previous value.
                        ShowEventOnScreenDialog();
                    }
                    else
                    {
                        // A non-empty command list means the plan exists and the next step can be
                        // sent; an empty one means SequenceStart is still backing out.
                        if (m_sequenceCmdList.Count > 0)
                        {
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceStepExecution;

                            // #579 - when paper out or printer drawer open, event is reversed but no data is generated and dtco is left 
                            // in an unknown state, need to just move to next step...
                            if (m_lastDisplayedEvent.Equals(DTCO_NO_PAPER_EVENT_ID) || m_lastDisplayedEvent.Equals(DTCO_PRINTER_DRAWER_OPENED_EVENT_ID))
                            {
                                // After a no-paper or drawer-open event the current step counts as
                                // done. The index moves on by one, the stored event is cleared so
                                // it is not counted again, and the bar advances.
                                ++m_seqStepindex;
                                m_lastDisplayedEvent = "";
                                IncrementProgressBar(1);
                            }
                            // Keeps the skip above from indexing past the end of the command list.
                            if (m_seqStepindex < m_sequenceCmdList.Count)
                            {
                                ExecuteCommand(this, m_sequenceCmdList[m_seqStepindex], null);
                            }
                        }
                        else
                        {
                            // Still backing out of an unsuitable menu, so BACK is pressed; its
                            // reply in SequenceStart triggers another LCD read.
                            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_SequenceStart;
                            ExecuteCommand(this, DTCO_CMD_BTN_BACK, null);
                        }
                    }
                }
            } catch (Exception ex) {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Because this is async void, the caller returns at once. The sequence resumes only
        /// through OnEventInfoAccepted when the dialog result is true; any other result leaves the
        /// sequence with no command sent.
        /// </summary>
        private async void ShowEventOnScreenDialog() {
            if (await Utility.ShowMessageOKResult(TranslateExtension.ProvideValue("printout_dlg_msg_error_event_on_screen"), null)) {
                OnEventInfoAccepted();
            }
        }

        /// <summary>
        /// Appends the tail of the plan: the destination node with BACK, then the backward path
        /// from the intermediate state to the standard menu, which leaves out the standard menu
        /// itself. The last planned node is therefore the one just before the standard menu, and
        /// its command is the final press.
        /// </summary>
        private void AddReturnPathToSequenceList(List<MenuStateNode> path) {
            m_sequenceMenuList.Add(m_stateGraph.GetMenuState(PRINTOUT_DESTINATION_NODE) as MenuStateNode);
            m_sequenceCmdList.Add(DTCO_CMD_BTN_BACK);
            path.Clear();
            GetShortestPathBack(GetIntermediateState(), DTCO_STANDARD_MENU_STATE_ID, path);
            UpdateSequenceCommandListFromPath(path, false); 
            path.Clear();
        }

        /// <summary>
        /// Rewires the shared menu graph for the card slots. Nodes for an absent driver are
        /// disabled and their neighbours linked directly with UP/DOWN edges. The first branch needs
        /// a driver or workshop card in slot 1 only, the second in slot 2 only, and both return.
        /// The third runs for a vehicle diagram printout when neither slot holds a driver card. The
        /// changes are made on m_stateGraph itself.
        /// </summary>
        private void UpdateMenuGraph() {
            if (m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) || m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_WorkshopCard))
            {
                if (!m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) && !m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_WorkshopCard))
                {
                    (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;

                    (m_stateGraph.GetMenuState(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_DOWN);
                    (m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_UP);
                    (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;

                    (m_stateGraph.GetMenuState(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_DOWN);
                    (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_UP);
                    return;
                }
            }
            if (!m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) && !m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_WorkshopCard))
            {
                if (m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) || m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_WorkshopCard))
                {
                    (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;

                    (m_stateGraph.GetMenuState(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_UP);
                    (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_DOWN);

                    (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;

                    (m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_DOWN);
                    (m_stateGraph.GetMenuState(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_UP);

                    // Append the OK command from entry to vehicle menu
                    IEnumerator<AbstractMenuState> iterator = m_stateGraph.Iterator;
                    // The first node the graph iterator yields gets an OK edge to the driver-two
                    // printout menu.
                    MenuStateNode apiMenuState = null;
                    if (iterator.MoveNext())
                    {
                        apiMenuState = iterator.Current as MenuStateNode;
                        apiMenuState.AddSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_OK);
                    }
                    // The condition tests the node handled in the previous pass before moving on,
                    // so the loop stops after handling the first node with an ID above 0x0009.
                    // Nodes that lead to the driver-one printout menu get an extra OK edge to the
                    // vehicle display menu.
                    while (iterator.MoveNext() && apiMenuState.GetID() <= Convert.ToInt32(CALL_MAIN_MENU_STATE_ID, 16))
                    {
                        apiMenuState = iterator.Current as MenuStateNode;
                        if (apiMenuState.ContainsSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode))
                        {
                            apiMenuState.AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_OK);
                        }
                    }
                    return;
                }
            }
            // #447 - Workaround for vehicle data printout
            if (!m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) && !m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_DriverCard)
                && m_sequenceType.CompareTo(SequenceID.eSequenceID_VehicleDiagramPrintout) == 0)
            {
                (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;
                (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;
                (m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_UP);
                (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_DOWN);

                (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;
                (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = false;

                (m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_DOWN);
                (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).AddSuccessor(m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_UP);

                // Append the OK command from entry to vehicle menu
                IEnumerator<AbstractMenuState> iterator = m_stateGraph.Iterator;
                // Same first-node and walk pattern as the slot 2 branch, but the first node is
                // linked by OK to the vehicle printout menu.
                MenuStateNode apiMenuState = null;
                if (iterator.MoveNext())
                {
                    apiMenuState = iterator.Current as MenuStateNode;
                    apiMenuState.AddSuccessor(m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_OK);
                }
                while (iterator.MoveNext() && apiMenuState.GetID() <= Convert.ToInt32(CALL_MAIN_MENU_STATE_ID, 16))
                {
                    apiMenuState = iterator.Current as MenuStateNode;
                    if (apiMenuState.ContainsSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode))
                    {
                        apiMenuState.AddSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode, DTCO_CMD_BTN_OK);
                    }
                }
            }
        }

        /// <summary>
        /// Re-enables the nodes and removes the edges that UpdateMenuGraph changes. These branches
        /// test for driver cards only, so a workshop card counts as no card here. The walks remove
        /// the vehicle display edge from every node they visit, whether or not UpdateMenuGraph
        /// added it there.
        /// </summary>
        private void RevertUpdateMenuGraph() {
            if (m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) && !m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_DriverCard)) {
                (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;

                (m_stateGraph.GetMenuState(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;

                (m_stateGraph.GetMenuState(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID) as MenuStateNode);
            }
            else if (!m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) && m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_DriverCard)) {
                (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;

                (m_stateGraph.GetMenuState(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode);

                (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;

                (m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);

                IEnumerator<AbstractMenuState> iterator = m_stateGraph.Iterator;
                MenuStateNode apiMenuState = null;
                if (iterator.MoveNext()) {
                    apiMenuState = iterator.Current as MenuStateNode;
                    apiMenuState.RemoveSuccessor(m_stateGraph.GetMenuState(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID) as MenuStateNode);
                }
                // Same stopping rule as in UpdateMenuGraph: the walk ends after the first node
                // with an ID above 0x0009.
                while (iterator.MoveNext() && apiMenuState.GetID() <= Convert.ToInt32(CALL_MAIN_MENU_STATE_ID, 16)) {
                    apiMenuState = iterator.Current as MenuStateNode;
                    apiMenuState.RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                }
            }
            // #447 - Workaround for vehicle data printout
            else if (!m_cardSlot1Status.Equals(TachographCardSType.eTachographCardSType_DriverCard) && !m_cardSlot2Status.Equals(TachographCardSType.eTachographCardSType_DriverCard)
                && m_sequenceType.CompareTo(SequenceID.eSequenceID_VehicleDiagramPrintout) == 0)
            {
                (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;
                (m_stateGraph.GetMenuState(Convert.ToInt32(RINTOUT_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;
                (m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);

                (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_ONE_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;
                (m_stateGraph.GetMenuState(Convert.ToInt32(DISPLAY_DRIVER_TWO_MAIN_MENU_STATE_ID, 16)) as MenuStateNode).IsEnabled = true;

                (m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                (m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode).RemoveSuccessor(m_stateGraph.GetMenuState(ENTRY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);

                IEnumerator<AbstractMenuState> iterator = m_stateGraph.Iterator;
                MenuStateNode apiMenuState = null;
                if (iterator.MoveNext())
                {
                    apiMenuState = iterator.Current as MenuStateNode;
                    apiMenuState.RemoveSuccessor(m_stateGraph.GetMenuState(RINTOUT_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                }
                while (iterator.MoveNext() && apiMenuState.GetID() <= Convert.ToInt32(CALL_MAIN_MENU_STATE_ID, 16))
                {
                    apiMenuState = iterator.Current as MenuStateNode;
                    apiMenuState.RemoveSuccessor(m_stateGraph.GetMenuState(DISPLAY_VEHICLE_MAIN_MENU_STATE_ID) as MenuStateNode);
                }
            }
        }

        /// <summary>
        /// Turns a node path into plan entries. Each node except the last is added with the button
        /// that leads to the next node, taken from successor edges going forward and predecessor
        /// edges going back. Example: [X, Y, Z] adds X with the X-to-Y button and Y with the Y-to-Z
        /// button, and leaves Z for the next segment. A null, empty or one-node path adds nothing,
        /// and a blank command is not added.
        /// </summary>
        private void UpdateSequenceCommandListFromPath(List<MenuStateNode> path, Boolean isForward) {
            if (path == null) {
                return;
            }
            for (int i = 0; i < path.Count - 1; ++i) {
                String command = String.Empty;
                MenuStateNode stateApi1 = (MenuStateNode)path[i];
                m_sequenceMenuList.Add(stateApi1);
                if (i + 1 < path.Count) {
                    MenuStateNode stateApi2 = (MenuStateNode)path[i + 1];
                    if (isForward) {
                        command = stateApi1.GetSuccessorValue(stateApi2);
                    }
                    else {
                        command = stateApi1.GetPredecessorValue(stateApi2);
                    }
                }
                if (!String.IsNullOrWhiteSpace(command))
                {
                   m_sequenceCmdList.Add(command);
                }
            }
        }


        /// <summary>
        /// Slot 1 must hold exactly a driver card; a workshop card in slot 1 selects the driver-two
        /// IDs. Any other sequence type returns null.
        /// </summary>
        private String GetIntermediateState() {
            String intermediateState;
            Boolean isDriverOne;

            if (m_cardSlot1Status.CompareTo(TachographCardSType.eTachographCardSType_DriverCard) == 0)
            {
                isDriverOne = true;
            }
            else
            {
                isDriverOne = false;
            }

            switch (m_sequenceType)
            {
                case SequenceID.eSequenceID_Driver24HPrintout:
                    {
                        if (isDriverOne)
                        {
                            intermediateState = PRINTOUT_DRIVER_ONE_DAY_INTERMEDIATE_STATE_ID;
                        }
                        else
                        {
                            intermediateState = PRINTOUT_DRIVER_TWO_DAY_INTERMEDIATE_STATE_ID;
                        }
                        break;
                    }
                case SequenceID.eSequenceID_DriverActivitiesPrintout:
                    {
                        if (isDriverOne)
                        {
                            intermediateState = PRINTOUT_DRIVER_ONE_ACTIVITIES_INTERMEDIATE_STATE_ID;
                        }
                        else
                        {
                            intermediateState = PRINTOUT_DRIVER_TWO_ACTIVITIES_INTERMEDIATE_STATE_ID;
                        }
                        break;
                    }
                case SequenceID.eSequenceID_VehicleDiagramPrintout:
                    {
                        intermediateState = PRINTOUT_VEHICLE_VDIAGRAM_INTERMEDIATE_STATE_ID;
                        break;
                    }
                default: { intermediateState = null; break; }
            }
            return intermediateState;
        }

        /// <summary>
        /// Breadth-first search over predecessors, starting at currentState, until a predecessor
        /// with an ID of at most 0x0B00 is found. That ID is returned as lowercase hex without
        /// leading zeros, so 0x0200 becomes "200". Returns String.Empty when the state is not in
        /// the graph or no such predecessor is reached.
        /// </summary>
        private String GetLevelOneMenuName(String currentState) {
            String levelOneMenuName = String.Empty;
            MenuStateNode stateApi;
            IEnumerator<MenuStateNode> predecessorIterator;
            LinkedList<MenuStateNode> queue = new LinkedList<MenuStateNode>();

            stateApi = m_stateGraph.GetMenuState(Convert.ToInt32(currentState, 16)) as MenuStateNode;
            if (stateApi != null) {
                queue.AddLast(stateApi);
                while (queue.Count > 0) {
                    stateApi = queue.First.Value;
                    predecessorIterator = stateApi.PredecessorIterator;
                    queue.RemoveFirst();
                    while (predecessorIterator.MoveNext()) {
                        var predState = predecessorIterator.Current;
                        queue.AddLast(predState);
                        // Clearing the queue ends the outer loop as well; the break ends the inner
                        // one.
                        if (predState.GetID() <= MENU_SERVICE_LEVEL_ONE_STATE_ID) {
                            levelOneMenuName = (predState).GetID().ToString("x");
                            queue.Clear();
                            break;
                        }
                    }
                }
            }
            return levelOneMenuName;
        }

        /// <summary>
        /// Adapts the plan to stored user options; vehicle diagram plans are left unchanged. When a
        /// driver printout should not use the current day, the first intermediate node is
        /// duplicated with a DOWN command in front. DOWN is pressed there, and the same state ID is
        /// expected afterwards. The UTC option does the same at the 0x4000 marker node.
        /// </summary>
        private void UpdateFromUserParameters() {
            MenuStateNode stateApi = null;
            switch (m_sequenceType) {
                case SequenceID.eSequenceID_VehicleDiagramPrintout:
                    return;
                default:
                    if (!SequencePersistentDataManager.PrintoutCurrentDay(m_sequenceType)) {
                        for (int i = 0; i < m_sequenceMenuList.Count; ++i) {
                            stateApi = (MenuStateNode)m_sequenceMenuList[i];
                            if (stateApi.GetID() == Convert.ToInt32(GetIntermediateState(), 16)) {
                                // Inserting at i shifts the original node to i+1, so both lists
                                // stay paired; setting i to Count stops after the first match.
                                m_sequenceMenuList.Insert(i, stateApi);
                                m_sequenceCmdList.Insert(i, DTCO_CMD_BTN_DOWN);
                                i = m_sequenceMenuList.Count;
                            }
                        }
                    }
                    if (!SequencePersistentDataManager.IsUTCPrintoutTime(m_sequenceType)) {
                        for (int i = 0; i < m_sequenceMenuList.Count; ++i) {
                            stateApi = (MenuStateNode)m_sequenceMenuList[i];
                            if (stateApi.GetID() == Convert.ToInt32(PRINTOUT_FOURTH_LEVEL_MARKER, 16)) {
                                m_sequenceMenuList.Insert(i, stateApi);
                                m_sequenceCmdList.Insert(i, DTCO_CMD_BTN_DOWN);
                                i = m_sequenceMenuList.Count;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Completion is reported straight to the listener; the K-line listener is unregistered in
        /// the Finished state instead.
        /// </summary>
        public override void OnSequenceFinished() {
            m_sequenceListener.OnSequenceFinished();
        }

        /// <summary>
        /// Cancellation unregisters the DTCO connection listener itself, then reports through the
        /// same OnSequenceFinished callback as normal completion.
        /// </summary>
        public override void OnSequenceCancelled() {
            m_kLineCmdHandler.UnRegisterDTCOConnListener();
            m_sequenceListener.OnSequenceFinished();
        }

        /// <summary>
        /// Called once the user acknowledges an on-screen event. It re-queries the warning flag, so
        /// the check repeats until no event is shown.
        /// </summary>
        public override void OnEventInfoAccepted() {
            m_sequenceState = PrintoutSequenceState.ePrintoutSequenceState_CheckDisplayEvent;
            ExecuteCommand(this, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_CMD, DTCO_READ_DTCO_INFORMATION_WARNING_DISPLAYED_EXPECTED_REPLY_CMD);
        }

        /// <summary>
        /// Returns the menu state ID parsed from the LCD data. Returns null, with an unknown-state
        /// message, when the data cannot be parsed or the graph has no such node; every caller then
        /// moves to Finished.
        /// </summary>
        private String CheckStateKnown(String data) {
            String menuStateId = ParseDTCOMenuState(data);
            if (menuStateId == null || m_stateGraph.GetMenuState(menuStateId) == null) {
                ShowErrorMessage(TranslateExtension.ProvideValue("printout_dlg_msg_error_unknown_state"));
                menuStateId = null;
            }
            return menuStateId;
        }
    }
}
