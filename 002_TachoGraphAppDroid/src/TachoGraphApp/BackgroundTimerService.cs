/*
 * Registers, for the Xamarin.Forms DependencyService, a timer factory whose SetTimer returns a
 * newly created BackgroundTimer, which begins its first delay at once.
 */
using TachoGraphApp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.BackgroundTimerService))]
namespace TachoGraphApp
{
    public class BackgroundTimerService : IBackgroundTimerService
    {
        #region IBackgroundTimerService implementation

        /// <summary>
        /// The defaults give a 1000 ms first delay and 2000 ms between callbacks.
        /// </summary>
        public IBackgroundTimer SetTimer(BackgroundTimerCallback callback, object state, int dueTime = 1000, int period = 2000)
        {
            return new BackgroundTimer(callback, state, dueTime, period);
        }

        #endregion
    }
}
