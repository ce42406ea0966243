namespace TachoGraphApp.ViewModels.Reminder
{
    /// <summary>
    /// Interface for the reminder handler so that reminders can call a handler until the view gets closed.
    /// </summary>
    public interface IReminderHandler
    {
        /// <summary>
        /// OnSuccess method gets called after a reminder saved or updated successfully.
        /// </summary>
        void OnSuccess();
    }
}
