/*
 * Schedules reminders as one-time WorkManager jobs. The dependency-service facade forwards to
 * static helpers that cancel any job for the reminder's ID, compute the delay until its date,
 * enqueue a job carrying the reminder as JSON, and save the job's ID and enabled flag back to the
 * offline database. When the delay elapses, the worker rereads the record and, if still enabled,
 * shows a local notification and broadcasts the reminder through MessagingCenter.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Work;
using Newtonsoft.Json;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Localisation;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.ReminderManager))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ReminderManager : IReminder
    {
        public void CreateReminder(QUARIREXCounterReminder model)
        {
            ReminderSchedulerHelper.CreateReminder(model);
        }
        public async Task DeleteReminder(QUARIREXCounterReminder model)
        {
            await Task.Run(() =>
               {
                   ReminderSchedulerHelper.DeleteReminder(model);
               });
        }
        public void UpdateReminder(QUARIREXCounterReminder model)
        {
            ReminderSchedulerHelper.UpdateReminder(model);
        }
    }
    public class ReminderSchedulerHelper : Java.Lang.Object
    {
        public const string REMINDER_DATA = "REMINDER_DATA";

        private static WorkManager workManager;
        private static Constraints constraints;
        static ReminderSchedulerHelper()
        {
            // Every job shares these constraints: no idle, charging or network requirement, so
            // only the delay decides when it runs.
            workManager = WorkManager.Instance;
            Constraints.Builder constraintBuilder = new Constraints.Builder();
            constraintBuilder.SetRequiresDeviceIdle(false);
            constraintBuilder.SetRequiresCharging(false);
            constraintBuilder.SetRequiredNetworkType(NetworkType.NotRequired);
            constraints = constraintBuilder.Build();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its errors; exceptions are logged
        /// here, and the database save may finish after the call returns.
        /// </summary>
        public static async void CreateReminder(QUARIREXCounterReminder model)
        {
            if (model != null)
            {
                if (!model.IsEnabled)
                {
                    return;
                }
                try
                {
                    // Each reminder's jobs carry the tag JOB_{ID}, which lets this cancel any
                    // earlier job before a new one is scheduled.
                    workManager.CancelAllWorkByTag($"JOB_{model.ID}");
                    var difference = model.RDate - DateTime.Now;
                    // The cast truncates: a date 5 min 30.9 s ahead gives 330 seconds, while one
                    // 0.9 s ahead gives 0 and is treated as past.
                    long delay = (long)difference.TotalSeconds;
                    if (delay <= 0)
                    {
                        // A past date schedules nothing and disables the reminder; the save below
                        // persists that.
                        model.IsEnabled = false;
                    }
                    else
                    {
                        OneTimeWorkRequest.Builder workBuilder = OneTimeWorkRequest.Builder.From<ReminderJobService>();
                        workBuilder.AddTag($"JOB_{model.ID}");
                        workBuilder.SetConstraints(constraints);
                        workBuilder.SetInitialDelay(delay, Java.Util.Concurrent.TimeUnit.Seconds);

                        var parameter = BuildParameterForJob(model);
                        if (parameter != null)
                        {
                            workBuilder.SetInputData(parameter);
                        }
                        var work = workBuilder.Build();
                        // The job's UUID is kept so it can be cancelled by ID later, and Replace
                        // ensures one pending job per reminder.
                        model.RIdentifier = work.Id.ToString();
                        workManager.EnqueueUniqueWork($"JOB_{model.ID}", ExistingWorkPolicy.Replace, work);
                        Utility.ShowMessage("reminder_create".ProvideValue());
                    }
                    await QUARIREXCounterReminderDB.UpdateRecordAsync(model).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine($"{e}");
                }
            }
        }

        public static async void UpdateReminder(QUARIREXCounterReminder model)
        {
            if (model != null)
            {
                try
                {
                    // Disabling cancels the job stored in RIdentifier and returns without saving
                    // the model.
                    if (!model.IsEnabled)
                    {
                        workManager.CancelWorkById(Java.Util.UUID.FromString(model.RIdentifier));
                        return;
                    }
                    workManager.CancelAllWorkByTag($"JOB_{model.ID}");
                    var difference = model.RDate - DateTime.Now;
                    long delay = (long)difference.TotalSeconds;
                    if (delay <= 0)
                    {
                        model.IsEnabled = false;
                    }
                    else
                    {
                        OneTimeWorkRequest.Builder workBuilder = OneTimeWorkRequest.Builder.From<ReminderJobService>();
                        workBuilder.AddTag($"JOB_{model.ID}");
                        workBuilder.SetConstraints(constraints);
                        workBuilder.SetInitialDelay(delay, Java.Util.Concurrent.TimeUnit.Seconds);

                        var parameter = BuildParameterForJob(model);
                        if (parameter != null)
                        {
                            workBuilder.SetInputData(parameter);
                        }
                        OneTimeWorkRequest work = workBuilder.Build();
                        model.RIdentifier = work.Id.ToString();
                        workManager.EnqueueUniqueWork($"JOB_{model.ID}", ExistingWorkPolicy.Replace, work);
                        Utility.ShowMessage("reminder_update".ProvideValue());
                    }
                    await QUARIREXCounterReminderDB.UpdateRecordAsync(model).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine($"{e}");
                }
            }
        }
        /// <summary>
        /// Cancels by stored job ID when there is one, and the finally block also cancels by tag,
        /// even if parsing the ID throws.
        /// </summary>
        public static void DeleteReminder(QUARIREXCounterReminder model)
        {

            if (model != null)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(model.RIdentifier))
                    {
                        workManager.CancelWorkById(Java.Util.UUID.FromString(model.RIdentifier));
                    }
                    Utility.ToastLong("reminder_dlt".ProvideValue());
                }
                catch (Exception e)
                {
                    ConsoleManager.WriteLine($"{e}");
                }
                finally
                {
                    workManager.CancelAllWorkByTag($"JOB_{model.ID}");
                }
            }
        }
        /// <summary>
        /// Serializes the whole model under REMINDER_DATA, which the worker reads back in DoWork.
        /// </summary>
        public static Data BuildParameterForJob(QUARIREXCounterReminder model)
        {
            if (model != null)
            {
                Data.Builder builder = new Data.Builder();
                builder.PutString(REMINDER_DATA, JsonConvert.SerializeObject(model));
                return builder.Build();
            }
            else
            {
                return null;
            }
        }
        private static void ShowAlert(string title, string message, string btn_text = "OK")
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long).Show();
        }
    }
    public class ReminderJobService : Worker
    {
        public ReminderJobService(Android.Content.Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }
        /// <summary>
        /// Reports success on every path, including empty input and exceptions, so WorkManager does
        /// not retry a failed reminder.
        /// </summary>
        public override ListenableWorker.Result DoWork()
        {
            try
            {
                var parameterJson = InputData.GetString(ReminderSchedulerHelper.REMINDER_DATA);
                if (string.IsNullOrWhiteSpace(parameterJson))
                {
                    return ListenableWorker.Result.InvokeSuccess();
                }
                var model = JsonConvert.DeserializeObject<QUARIREXCounterReminder>(parameterJson);
                if (model == null)
                {
                    return ListenableWorker.Result.InvokeSuccess();
                }
                // Waits for the database read and the notification before DoWork returns.
                ShowNotification(model).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
            return ListenableWorker.Result.InvokeSuccess();
        }
        private async Task ShowNotification(QUARIREXCounterReminder model)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                // The record is read again because the JSON snapshot may be stale; a reminder
                // deleted or disabled after scheduling shows nothing.
                model = await QUARIREXCounterReminderDB.GetRecordAsync(model.ID);
                if (model != null && model.IsEnabled)
                {
                    // The title "Label" is shown as an empty title.
                    if (model.RTitle.Equals("Label"))
                    {
                        model.RTitle = string.Empty;
                    }
                    Notification.LocalNotification.Instance.ShowTextNotification((int)model.ID, "Reminder", model.RTitle);
                    MessagingCenter.Send(model, "REMINDER_CALLBACK");
                }
            }
            catch (Exception) { }
        }
    }
}
