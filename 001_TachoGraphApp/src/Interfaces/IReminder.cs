/*
 * Creates, updates and deletes QUARIREX counter reminders; only deletion returns a Task that
 * callers can await.
 */
namespace TachoGraphApp.Interfaces
{
    using System.Threading.Tasks;
    using TachoGraphApp.OfflineDatabase;

    public interface IReminder
    {
        void CreateReminder(QUARIREXCounterReminder model);

        void UpdateReminder(QUARIREXCounterReminder model);

        Task DeleteReminder(QUARIREXCounterReminder model);
    }
}
