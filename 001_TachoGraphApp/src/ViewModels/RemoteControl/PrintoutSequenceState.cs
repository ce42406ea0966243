/*
 * Printout sequence states in declared order, numbered 0 to 10: idle, six precondition checks
 * (drive recognition, both card slots, printer drawer, vehicle menu configuration, current menu),
 * then start, display event check, step execution and finished.
 */
namespace TachoGraphApp.ViewModels.RemoteControl
{
    public enum PrintoutSequenceState
    {
        ePrintoutSequenceState_Idle,
        ePrintoutSequenceState_PreconditionCheck_DriveRecognise,
        ePrintoutSequenceState_PreconditionCheck_Slot1Status,
        ePrintoutSequenceState_PreconditionCheck_Slot2Status,
        ePrintoutSequenceState_PreconditionCheck_PrinterDrawerClosed,
        ePrintoutSequenceState_PreconditionCheck_VehicleMenuConfiguration,
        ePrintoutSequenceState_PreconditionCheck_CurrentMenuState,
        ePrintoutSequenceState_SequenceStart,
        ePrintoutSequenceState_CheckDisplayEvent,
        ePrintoutSequenceState_SequenceStepExecution,
        ePrintoutSequenceState_SequenceFinished
    }
}
