/*
 * Keeps a list of today's reminders in sync with an offline database and with a platform reminder
 * service obtained through DependencyService. The insert, update and delete commands share one
 * pattern. Each disables command execution through SetOperationRunning, writes the record with
 * QUARIREXCounterReminderDB, creates, updates or removes the platform reminder, reloads the list
 * with GetAllRemainders and then re-enables execution. GetAllRemainders publishes the sorted
 * records through Reminders and ReminderCount and notifies the IReminderHandler. As a
 * ZensaVioListener, the class does work only in Receive and Error, which pass device replies and
 * errors to the base view model.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.Interfaces;
using TachoGraphApp.OfflineDatabase;
using Xamarin.Forms;
using System.Windows.Input;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using System.Threading.Tasks;

namespace TachoGraphApp.ViewModels.Reminder
{
	public class ReminderViewModel : BaseViewModel, ZensaVioListener
	{
        public ICommand InsertReminder;
		public ICommand UpdateReminder;
		public ICommand DeleteReminder;
		private IReminderHandler handler;
		private IReminder reminderManager;
		private QUARIREXCounterReminder reminder;
		private ObservableCollection<QUARIREXCounterReminder> reminders;
		private int reminderCount;

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
				this.OnPropertyChanged(nameof(IsEnabled));
			}
		}
		public QUARIREXCounterReminder ReminderModel
		{
			get => reminder; set
			{
				reminder = value;
				OnPropertyChanged(nameof(ReminderModel));
			}
		}
		public ObservableCollection<QUARIREXCounterReminder> Reminders
		{
			get
			{
				return reminders;
			}
			set
			{
				if (value != reminders)
				{
					reminders = value;
					this.OnPropertyChanged(nameof(Reminders));
				}
			}
		}
		public int ReminderCount
		{
			get
			{
				return reminderCount;
			}
			set
			{
				if (value != reminderCount)
				{
					reminderCount = value;
					this.OnPropertyChanged(nameof(ReminderCount));
				}

			}
		}
		/// <summary>
		/// Shared CanExecute flag for all three commands. It starts true so they are enabled at
		/// once, and it is cleared while any of them runs.
		/// </summary>
		private bool IsOperationRunning = true;
		bool isEnabled = true;
		public ReminderViewModel(IReminderHandler _handler)
		{
			handler = _handler;
			reminderManager = DependencyService.Get<IReminder>();
			this.InsertReminder = new Command<TimeSpan>(
				async (TimeSpan selected_time) =>
				{
                    // Execution is disabled before the first await, so a repeated tap cannot start
                    // a second insert while the record is still being written.
                    SetOperationRunning(InsertReminder as Command, false);
                    
                    reminder = new QUARIREXCounterReminder();
					reminder.RDate = DateTime.Today.Add(selected_time);
					// A time that has already passed today rolls over to tomorrow: choosing 08:00
					// at 09:30 gives an RDate of tomorrow 08:00, while choosing 18:00 at 09:30
					// keeps today 18:00.
					if (DateTime.Today.Add(selected_time) <= DateTime.Now)
					{
						reminder.RDate = DateTime.Today.AddDays(1).Add(selected_time);						
                        reminder.RTime = reminder.RDate.TimeOfDay;
					}
					// 600 * 1000000 ticks is 60 seconds, so this drops seconds and smaller units:
					// 08:05:42.3 becomes 08:05:00.
					reminder.RTime = new TimeSpan((selected_time.Ticks) - (selected_time.Ticks % (600 * 1000000)));
					await QUARIREXCounterReminderDB.InsertRecordAsync(reminder).ConfigureAwait(true);
					// The service lookup is retried here because it may have returned null when
					// the constructor ran.
					if (reminderManager == null)
					{
						reminderManager = DependencyService.Get<IReminder>();
					}
					if (reminderManager != null)
					{
						reminderManager.CreateReminder(reminder);
					}
					// GetAllRemainders is async void and not awaited, so the command is re-enabled
					// before the list reload has finished.
					GetAllRemainders();
                    SetOperationRunning(InsertReminder as Command, true);
                }, (arg) => IsOperationRunning);
			this.UpdateReminder = new Command<QUARIREXCounterReminder>(
				async (QUARIREXCounterReminder reminder) =>
				{
					if (reminder == null)
					{
						return;
					}
					// Records with an ID of zero or below are ignored without touching the
					// database or the platform reminder.
					if (reminder.ID > 0)
					{
                        SetOperationRunning(UpdateReminder as Command, false);
                        // Same rollover to tomorrow and truncation to whole minutes as in
                        // InsertReminder, applied to the record's own RTime.
                        reminder.RDate = DateTime.Today.Add(reminder.RTime);
						if (DateTime.Today.Add(reminder.RTime) <= DateTime.Now)
						{
							reminder.RDate = DateTime.Today.AddDays(1).Add(reminder.RTime);
							reminder.RTime = reminder.RDate.TimeOfDay;

						}
						reminder.RTime = new TimeSpan((reminder.RTime.Ticks) - (reminder.RTime.Ticks % (600 * 1000000)));
						await QUARIREXCounterReminderDB.UpdateRecordAsync(reminder).ConfigureAwait(true);
                        // For a title-only change, the flag is cleared and the platform reminder
                        // is refreshed only on iOS. Any other change refreshes it on every
                        // platform.
                        if (reminder.IsOnlyTitleChange)
                        {
                            reminder.IsOnlyTitleChange = false;
                            if (Device.RuntimePlatform==Device.iOS)
                            {
                                if (reminderManager == null)
                                {
                                    reminderManager = DependencyService.Get<IReminder>();
                                }
                                if (reminderManager != null)
                                {
                                    reminderManager.UpdateReminder(reminder);
                                }
                            }
                        }
                        else
                        {
                            if (reminderManager == null)
                            {
                                reminderManager = DependencyService.Get<IReminder>();
                            }
                            if (reminderManager != null)
                            {
                                reminderManager.UpdateReminder(reminder);
                            }
                        }
							
						GetAllRemainders();
                        SetOperationRunning(UpdateReminder as Command, true);
                    }
				}, (arg) => IsOperationRunning);
			this.DeleteReminder = new Command<QUARIREXCounterReminder>(
				async (QUARIREXCounterReminder reminder) =>
				{
					if (reminder == null)
					{
						return;
					}
					// The platform reminder is awaited and removed before the database record is
					// deleted.
					if (reminder.ID > 0)
					{
                        SetOperationRunning(DeleteReminder as Command, false);
                        if (reminderManager == null)
						{
							reminderManager = DependencyService.Get<IReminder>();
						}
						if (reminderManager != null)
						{
							await reminderManager.DeleteReminder(reminder);
						}
						await QUARIREXCounterReminderDB.DeleteRecordAsync(reminder);

						GetAllRemainders();
                        SetOperationRunning(DeleteReminder as Command, true);
                    }
				}, (arg) => IsOperationRunning);
		}

		/// <summary>
		/// The flag changes at once on the calling thread, while ChangeCanExecute is posted to the
		/// main thread so bound controls re-query on the UI thread. Only the command passed in
		/// raises CanExecuteChanged.
		/// </summary>
		public void SetOperationRunning(Command command, bool is_running)
		{
			IsOperationRunning = is_running;
			Device.BeginInvokeOnMainThread(() =>
			{
				command.ChangeCanExecute();
			});
		}
		/// <summary>
		/// Hands the database a cutoff one minute before now (at 10:15 it passes 10:14) and then
		/// reloads the list. Because the method is async void, exceptions are caught and logged
		/// here.
		/// </summary>
		public async void UpdateOldRemainders()
		{
			try
			{
				await QUARIREXCounterReminderDB.UpdateOldReminders(DateTime.Now.AddMinutes(-1)).ConfigureAwait(true);
				GetAllRemainders();
			}
			catch (System.Exception ex)
			{

                ConsoleManager.WriteLine(string.Format("{0}", ex));
			}
		}
		private async void GetAllRemainders()
		{
			try
			{
				// The count is reset first, so an empty result, or an exception thrown before the
				// list is built, leaves ReminderCount at 0.
				ReminderCount = 0;
				List<QUARIREXCounterReminder> tmp_reminds = await QUARIREXCounterReminderDB.GetTodaysRecordListAsync().ConfigureAwait(true);
				if (tmp_reminds == null || tmp_reminds.Count <= 0)
				{
					if (this.Reminders != null)
					{
						// With no records, Reminders becomes null rather than an empty collection,
						// and the handler is not notified.
						this.Reminders = null;
					}
					return;
				}
				// Records are sorted by RDate ascending, so the next reminder to fire comes first.
				tmp_reminds = tmp_reminds.OrderBy(o => o.RDate).ToList();
				this.Reminders = new ObservableCollection<QUARIREXCounterReminder>(tmp_reminds);
				ReminderCount = this.Reminders.Count;
				if (handler != null)
				{
					handler.OnSuccess();
				}
			}
			catch (System.Exception ex)
			{

                ConsoleManager.WriteLine(string.Format("{0}", ex));
			}
		}

		public override void StartFetching()
		{
			
		}
		public override void StopFetching()
		{
		
		}
		public void ConnectionFailed(ZensaVioClient client)
		{

		}
		public void ConnectionEstablished(ZensaVioClient client)
		{

		}
		public void ConnectionLost(ZensaVioClient client)
		{

		}
		public void SessionOpened(ZensaVioClient client, int id)
		{

		}
		public void SessionClosed(ZensaVioClient client)
		{

		}
		public void Receive(ZensaVioClient client, ZensaVioMessage msg)
		{
			try
			{
                // All reply handling runs on the main thread. Exceptions inside the posted action
                // are logged, while the outer catch only covers posting it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        string receiveStr = msg.ToHexString();
                        // Drops the first 10 and the last 2 hex characters: a 20-character string
                        // keeps the 8 characters starting at index 10.
                        receiveStr = receiveStr.Substring(0xA, receiveStr.Length - 2 - 0xA);
                        ConsoleManager.WriteLine("Reply Data: " + receiveStr);
                        int interface_id = msg.Interface;
                        OnBaseReceiveWarning(receiveStr);
                        // The warning check runs for every reply, but full reply handling runs
                        // only in manual ping mode.
                        if (App.RMode == ReplyMode.MANUALPINGMODE)
                        {
                            OnBaseReceive(interface_id, receiveStr, VIEW_MODEL.REMINDER_VIEW_MODEL);
                        }
                    }
                    catch (Exception ex)
                    {
                       ConsoleManager.WriteLine(string.Format("Exception: {0}", ex));
                    }
                });
			}
			catch (Exception)
			{
			}
		}

		public void Error(ZensaVioClient client, ZensaVioError ex)
		{
            // The loading indicator is hidden before the error is logged and passed on, so a
            // failed request does not leave it showing.
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", ex.Code));
			OnBaseError(client,ex);
		}
		public void Busy(ZensaVioClient client, ZensaVioMessage msg)
		{

		}
	}
}
