/*
 * Receives a command string and whether the UTC or local time adjustment is positive.
 */
namespace TachoGraphApp.Interfaces
{
    public interface IEntryVehicleUTCLocalTimePopup
    {
        void GetUTCLocalTimePopupTimePreference(string strCommand, bool IsPositiveAdjustment);
    }
}
