/*
 * Callbacks for a sequence finishing, being cancelled, or event info being accepted.
 */
namespace TachoGraphApp.ViewModels.RemoteControl
{
    public interface ISequenceListener
    {
        void OnSequenceFinished();
        void OnSequenceCancelled();
        void OnEventInfoAccepted();
    }
}
