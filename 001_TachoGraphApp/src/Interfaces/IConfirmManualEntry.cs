/*
 * Callback asking the implementer to reload its remote control UI.
 */
namespace TachoGraphApp.Interfaces
{
    public interface IConfirmManualEntry
    {
        void ReloadRemoteControlUI();
    }
}
