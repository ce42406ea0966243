/*
 * Receives a time preference string and the chosen printout date as a long.
 */
namespace TachoGraphApp.Interfaces
{
    public interface IDaySelectionPopup
    {
        void GetDaySelectionTimePreference(string timePreference, long selectedPrintoutDateLong);
    }
}
