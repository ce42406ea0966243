namespace TachoGraphApp.Interfaces
{
    /// <summary>
    /// A running timer made by IBackgroundTimerService; disposing it stops the callbacks.
    /// </summary>
    public interface IBackgroundTimer
    {
        void Dispose();
    }
}
