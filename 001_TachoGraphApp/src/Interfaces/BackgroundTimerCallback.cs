namespace TachoGraphApp.Interfaces
{
    /// <summary>
    /// Callback invoked by a background timer.
    /// </summary>
    public delegate void BackgroundTimerCallback(object state);
}
