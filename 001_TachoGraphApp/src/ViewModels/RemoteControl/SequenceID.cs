/*
 * Identifies the printout sequence: driver 24h, driver activities, or vehicle diagram.
 */
namespace TachoGraphApp.ViewModels.RemoteControl
{
    public enum SequenceID
    {
        eSequenceID_Driver24HPrintout,
        eSequenceID_DriverActivitiesPrintout,
        eSequenceID_VehicleDiagramPrintout
    }
}
