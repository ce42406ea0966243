/*
 * Executes a given SequenceID against a menu state model and reports the outcome as a bool.
 */
namespace TachoGraphApp.ViewModels.RemoteControl
{
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;

    public interface ISequenceExecutor
    {
        bool ExecuteSequence(AbstractMenuStateModel model, SequenceID sequence);
    }
}
