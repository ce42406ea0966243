namespace TachoGraphApp.Interfaces
{
    /// <summary>
    /// Interface which implementation will be used to create a timer object.
    /// </summary>
    public interface IBackgroundTimerService
    {
        /// <summary>
        /// Creates a timer object.
        /// </summary>
        IBackgroundTimer SetTimer(BackgroundTimerCallback callback, object state, int dueTime = 1000, int period = 2000);
    }
}
