/*
 * Callbacks for sequence settings being accepted or cancelled.
 */
namespace TachoGraphApp.ViewModels.RemoteControl
{
    public interface ISequenceSettingsListener
    {
        void OnSequenceSettingsAccepted();
        void OnSequenceSettingsCancelled();
    }
}
