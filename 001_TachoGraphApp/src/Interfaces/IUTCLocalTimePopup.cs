/*
 * Receives the UTC or local time preference string chosen in a popup.
 */
namespace TachoGraphApp.Interfaces
{
    public interface IUTCLocalTimePopup
    {
        void GetUTCLocalTimePopupTimePreference(string timePreference);
    }
}
