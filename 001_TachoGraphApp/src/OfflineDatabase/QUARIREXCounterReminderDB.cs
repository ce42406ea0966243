/*
 * Persists reminders in SQLite and finds the ones that are due or overdue. Every insert and update
 * path cuts RTime down to whole minutes, and the readers compare reminders with the clock at
 * minute precision. GetLatestReminder picks an enabled reminder for the current minute.
 * GetRecordListAsync(DateTime) finds enabled reminders whose time has passed, and
 * UpdateOldReminders disables those and stores them through UpdateRecordListAsync. Most readers go
 * through the ID-descending GetRecordListAsync and filter in memory. Failures come back as -1, 0,
 * null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace TachoGraphApp.OfflineDatabase
{
    public class QUARIREXCounterReminderDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the QUARIREXCounterReminder Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordAsync(QUARIREXCounterReminder model)
        {
            try
            {
                if (model == null)
                    return -1;

                // Subtracting the remainder of a whole minute drops seconds and fractions, so
                // 08:30:45.5 becomes 08:30:00 and stored times line up with the hour and minute
                // checks in GetLatestReminder.
                model.RTime = new TimeSpan(model.RTime.Ticks - (model.RTime.Ticks % TimeSpan.TicksPerMinute));

                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                return -1;
            }
        }

        /// <summary>
        /// Inserts or Updates a record to the QUARIREXCounterReminder Table.
        /// For Updates record must have a valid and positive Id
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertOrReplaceAsync(QUARIREXCounterReminder model)
        {
            try
            {
                if (model == null)
                    return -1;

                model.RTime = new TimeSpan(model.RTime.Ticks - (model.RTime.Ticks % TimeSpan.TicksPerMinute));

                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertOrReplaceAsync(model).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                return -1;
            }
        }
        /// <summary>
        /// Inserts record list to the QUARIREXCounterReminder Table.
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordListAsync(List<QUARIREXCounterReminder> models)
        {
            try
            {
                // Applies the same whole-minute truncation as InsertRecordAsync to each model; a
                // null list throws and gives -1.
                models.ForEach(m => m.RTime = new TimeSpan(m.RTime.Ticks - (m.RTime.Ticks % TimeSpan.TicksPerMinute)));
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAllAsync(models);

            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region Update

        /// <summary>
        /// Updates a record of QUARIREXCounterReminder
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> UpdateRecordAsync(QUARIREXCounterReminder model)
        {
            try
            {
                if (model == null)
                    return -1;

                model.RTime = new TimeSpan(model.RTime.Ticks - (model.RTime.Ticks % TimeSpan.TicksPerMinute));

                // The model's runtime type selects the table mapping; the result is the number of
                // rows updated.
                return await SQLiteHelper.GetSQLiteAsyncConnection().UpdateAsync(model, model.GetType()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                return -1;
            }
        }

        /// <summary>
        /// Updates a list of QUARIREXCounterReminder records
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public static async Task<long> UpdateRecordListAsync(List<QUARIREXCounterReminder> models)
        {
            try
            {
                // Each reminder's time is cut to whole minutes, and an empty title is replaced
                // with "Label" before saving; both changes stay on the caller's objects.
                models.ForEach(m =>
                {
                    m.RTime = new TimeSpan(m.RTime.Ticks - (m.RTime.Ticks % TimeSpan.TicksPerMinute));

                    if (string.IsNullOrEmpty(m.RTitle))
                        m.RTitle = "Label";
                });

                // The second argument runs all updates in one transaction, so a failure rolls the
                // whole batch back; the result is the total number of rows updated.
                return await SQLiteHelper.GetSQLiteAsyncConnection().UpdateAllAsync(models, true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region delete

        /// <summary>
        /// Deletes a QUARIREXCounterReminder
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(QUARIREXCounterReminder model)
        {
            try
            {
                if (model == null)
                    return -1;

                // A null model returns -1 before reaching the library.
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(model).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                return -1;
            }
        }

        /// <summary>
        /// Deletes a all QUARIREXCounterReminder records.
        /// </summary>
        /// <returns></returns>
        public static async Task<long> DeleteRecordListAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAllAsync<QUARIREXCounterReminder>();
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Deletes QUARIREXCounterReminder record list using ID
        /// </summary>
        /// <returns></returns>
        public static async Task<long> DeleteRecordListAsync(string placeholder)
        {
            try
            {
                // No null check comes before the split, so a null string throws and the catch
                // returns -1. "5, 8" becomes DELETE FROM QUARIREXCounterReminder WHERE ID IN
                // (5,8), and any piece that is not an integer rejects the whole call with -1.
                var idList = placeholder.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                if (idList.Any(s => !long.TryParse(s, out _)))
                    return -1;

                string query = "DELETE FROM QUARIREXCounterReminder WHERE ID IN (" + string.Join(",", idList) + ")";
                return await SQLiteHelper.GetSQLiteAsyncConnection().ExecuteAsync(query);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region Get

        /// <summary>
        /// Gets a record of QUARIREXCounterReminder using ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static async Task<QUARIREXCounterReminder> GetRecordAsync(long id)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<QUARIREXCounterReminder>()
                       .FirstOrDefaultAsync(r => r.ID == id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Get List

        /// <summary>
        /// Gets a record list of all QUARIREXCounterReminder records.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<QUARIREXCounterReminder>> GetRecordListAsync()
        {
            try
            {
                // Highest ID first; the date-based readers below filter this ordered list in
                // memory.
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<QUARIREXCounterReminder>()
                       .OrderByDescending(r => r.ID)
                       .ToListAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion


        #region Get List using DateTime

        /// <summary>
        /// Gets a record list of QUARIREXCounterReminder records whos date is today or prior to today.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<QUARIREXCounterReminder>> GetRecordListAsync(DateTime dateTime)
        {
            try
            {
                var recordList = await GetRecordListAsync().ConfigureAwait(true);

                // A failed read is passed on as null. At 14:05 today, an enabled reminder dated
                // earlier today with RTime 13:00 is included, and one with RTime 14:05 is not,
                // because the time must be strictly earlier. One dated yesterday is included
                // whatever its RTime. RDate's own time of day still has to be at or before 14:05.
                if (recordList == null)
                    return recordList;

                // A reminder is overdue when it is enabled, its date is on or before the given
                // moment and either its date is an earlier day or its time is earlier than the
                // given hour and minute.
                return recordList.Where(r =>
                                        (r.IsEnabled)
                                        && (r.RDate <= dateTime)
                                        && (r.RDate.Date < dateTime.Date || r.RTime < new TimeSpan(dateTime.Hour, dateTime.Minute, 0))).ToList();
            }

            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Disables every overdue reminder found by GetRecordListAsync(dateTime), moves its RDate
        /// to the current moment, and saves them in one batch; once disabled they no longer match
        /// this query or GetLatestReminder. Returns true when there is nothing to update or the
        /// read failed, and whatever the batch update returned. Returns false only when an
        /// exception reaches this method.
        /// </summary>
        public static async Task<bool> UpdateOldReminders(DateTime dateTime)
        {
            try
            {
                var recordList = await GetRecordListAsync(dateTime).ConfigureAwait(true);

                if (recordList is not null && recordList.Count > 0)
                {
                    recordList.ForEach(r =>
                    {
                        r.IsEnabled = false;
                        r.RDate = DateTime.Now;
                        ConsoleManager.WriteLine("rTitle : " + r.RTitle);
                    });

                    await UpdateRecordListAsync(recordList).ConfigureAwait(true);
                }
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        #endregion



        #region Get List using DateTime

        /// <summary>
        /// Gets the enabled QUARIREXCounterReminder record that is due in the current minute.
        /// </summary>
        /// <returns></returns>
        public static async Task<QUARIREXCounterReminder> GetLatestReminder()
        {
            try
            {
                // The clock is read once, before the list read, so the match uses the minute at
                // which the call started.
                var dateNow = DateTime.Now;
                var recordList = await GetRecordListAsync().ConfigureAwait(false);

                if (recordList == null)
                    return null;

                // Matches enabled reminders dated today whose RTime hour and minute equal the
                // current ones, so RTime 14:05 matches between 14:05:00 and 14:05:59. Because
                // OrderBy is stable, reminders with equal RTime keep the list's ID-descending
                // order, so the highest ID wins.
                return recordList.Where(t => t.IsEnabled
                                     && t.RDate.Year == dateNow.Year
                                     && t.RDate.Month == dateNow.Month
                                     && t.RDate.Day == dateNow.Day
                                     && t.RTime.Hours == dateNow.Hour
                                     && t.RTime.Minutes == dateNow.Minute).OrderBy(t => t.RTime).FirstOrDefault();
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Gets only todays record.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<QUARIREXCounterReminder>> GetTodaysRecordListAsync()
        {
            try
            {
                var dateTime = DateTime.Today;
                // Keeps every row whose RDate is at or after midnight today, which includes later
                // dates as well as today, newest ID first.
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<QUARIREXCounterReminder>().Where(r => r.RDate >= dateTime)
                       .OrderByDescending(r => r.ID)
                       .ToListAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        #endregion



        #region Number of Records

        public static async Task<int> GetRecordsCountAsync()
        {
            try
            {
                var dateTime = DateTime.Today;
                // Counts with the same at-or-after-midnight filter as GetTodaysRecordListAsync; a
                // read error gives 0.
                return await SQLiteHelper.GetSQLiteAsyncConnection().Table<QUARIREXCounterReminder>().Where(r => r.RDate >= dateTime).CountAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        #endregion


    }
}
