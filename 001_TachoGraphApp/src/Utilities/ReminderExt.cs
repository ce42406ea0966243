// ReminderExt: sets a counter reminder for a picked time of day: stores it and hands it to the
// platform's IReminder service, as the reminder page does.
using System;
using System.Threading.Tasks;
using TachoGraphApp.Interfaces;
using TachoGraphApp.OfflineDatabase;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities
{
    public static class ReminderExt
    {
        /// <summary>
        /// A time already past today is set for the same time tomorrow.
        /// </summary>
        public static async Task SetReminder(this TimeSpan selectedTime)
        {
            QUARIREXCounterReminder reminder = new QUARIREXCounterReminder();
            reminder.RDate = DateTime.Today.Add(selectedTime);
            if (reminder.RDate <= DateTime.Now)
            {
                reminder.RDate = DateTime.Today.AddDays(1).Add(selectedTime);
            }
            reminder.RTime = selectedTime;
            await QUARIREXCounterReminderDB.InsertRecordAsync(reminder).ConfigureAwait(false);
            DependencyService.Get<IReminder>()?.CreateReminder(reminder);
        }
    }
}
