/*
 * Provides SQLite create, read, update and delete operations for manual entries, plus helpers for
 * the default split records and for stepping between neighbouring entries. Every insert and update
 * path sets DeleteButtonVisibility to true on the model before storing it, so stored rows carry
 * that flag as true however the caller left it. Several helpers load the whole table through
 * GetRecordListAsync and filter or sort in memory, while GetPrevNextRecordAsync queries by ID in
 * SQL. Each method catches its errors and turns them into -1, 0, null or a silent return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.OfflineDatabase
{
    public static class ManualEntryDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the ManualEntryTable Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordAsync(ManualEntry model)
        {
            try
            {
                if (model == null)
                    return -1;
                // The flag is set on the caller's own object, so the caller sees the change after
                // the call.
                model.DeleteButtonVisibility = true;
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Inserts or Updates a record to the ManualEntryTable Table.
        /// For Updates record must have a valid and positive Id
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertOrReplaceAsync(ManualEntry model)
        {
            try
            {
                if (model == null)
                    return -1;
                model.DeleteButtonVisibility = true;
                // InsertOrReplaceAsync replaces a row whose primary key matches the model's and
                // otherwise inserts a new one; it returns the affected row count.
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertOrReplaceAsync(model);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Inserts record list to the ManualEntryTable Table.
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordListAsync(List<ManualEntry> models)
        {
            try
            {
                // A null list throws here and the catch returns -1; an empty list inserts nothing
                // and returns 0.
                models.ForEach(w => w.DeleteButtonVisibility = true);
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
        /// Updates a record of ManualEntry
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> UpdateRecordAsync(ManualEntry model)
        {
            try
            {
                if (model == null)
                    return -1;
                model.DeleteButtonVisibility = true;
                return await SQLiteHelper.GetSQLiteAsyncConnection().UpdateAsync(model);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region delete

        /// <summary>
        /// Deletes a record of ManualEntry
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(ManualEntry model)
        {
            try
            {
                // Returns the number of rows removed, which is 0 when no row has the model's key.
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(model);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Deletes the default split records of ManualEntry
        /// </summary>
        /// <returns></returns>
        public static async Task DeleteDefaultSplitRecordsAsync()
        {
            try
            {
                var listOfEntries = await GetRecordListAsync();
                if (listOfEntries == null || listOfEntries.Count <= 0)
                    return;

                var listOfDefaultEntries = listOfEntries.Where(w => w.IsDefaultSplitRecord).ToList();

                // Entries are deleted one by one outside a transaction, so an error part way
                // leaves the earlier deletions in place, and the empty catch swallows it.
                foreach (var item in listOfDefaultEntries)
                    await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(item);

                return;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Gets the number of default split records of ManualEntry
        /// </summary>
        /// <returns></returns>
        public static async Task<long> GetDefaultSplitRecordsCountAsync()
        {
            try
            {
                var listOfEntries = await GetRecordListAsync();
                // A list that could not be read (null) gives -1; an empty table gives 0 from the
                // count below.
                if (listOfEntries == null || listOfEntries.Count < 0)
                    return -1;

                var listOfDefaultEntries = listOfEntries.Where(w => w.IsDefaultSplitRecord).ToList();

                if (listOfDefaultEntries == null || listOfDefaultEntries.Count < 0)
                    return -1;

                return listOfDefaultEntries.Count;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Deletes a record with ID
        /// </summary>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(string placeholder)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(placeholder))
                    return -1;

                // Splitting "4, 9,,12" on commas and dropping empty pieces gives 4, 9 and 12 after
                // trimming. A single non-numeric piece such as "x" rejects the whole request with
                // -1, so only integer text reaches the SQL built below.
                var idList = placeholder.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                if (idList.Any(s => !long.TryParse(s, out _)))
                    return -1;

                // For that example the statement is DELETE FROM ManualEntry WHERE ID IN (4,9,12).
                // ExecuteAsync returns how many rows it removed, which is lower than the number of
                // IDs when some of them don't exist.
                string query = "DELETE FROM ManualEntry WHERE ID IN (" + string.Join(",", idList) + ")";
                return await SQLiteHelper.GetSQLiteAsyncConnection().ExecuteAsync(query);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Deletes a record list of ManualEntry.
        /// </summary>
        /// <returns></returns>
        public static async Task<long> DeleteRecordListAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAllAsync<ManualEntry>();
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region Get

        /// <summary>
        /// Gets a record of ManualEntry using ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static async Task<ManualEntry> GetRecordAsync(long id)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<ManualEntry>()
                       .FirstOrDefaultAsync(r => r.ID == id);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        #endregion

        #region Get List

        /// <summary>
        /// Gets a record list of all ManualEntry.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<ManualEntry>> GetRecordListAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<ManualEntry>()
                       .ToListAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion


        #region Number of Records


        public static async Task<long> GetRecordsCountAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection().Table<ManualEntry>().CountAsync();
            }
            catch (Exception ex)
            {
                // A read error gives 0, the same as an empty table.
                return 0;
            }
        }

        #endregion



        /// <summary>
        /// Sorts all entries by StartDateTime and returns the one that lies nthNextFromCurrent
        /// places after the entry with the given ID. With five entries and the current one at index
        /// 2, n = 1 returns index 3, and n = 3 returns null because index 5 is past the end. If the
        /// ID isn't found, FindIndex gives -1, so the result is the entry at index n - 1. A
        /// negative index throws and the catch leaves null, as does a failed list read.
        /// </summary>
        public static async Task<ManualEntry> GetNthEntryFromCurrent(long id, int nthNextFromCurrent)
        {
            ManualEntry nextEntry = null;
            try
            {
                var list = await GetRecordListAsync();
                list = list.OrderBy(o => o.StartDateTime).ToList();
                int currentIndex = list.ToList().FindIndex(m => m.ID == id);
                int nextIndex = currentIndex + nthNextFromCurrent;
                if (nextIndex < list.Count)
                    nextEntry = list[nextIndex];
            }
            catch (Exception ex)
            {
            }
            return nextEntry;
        }

        /// <summary>
        /// Gets the previous or next record of ManualEntry.
        /// </summary>
        /// <returns></returns>
        public static async Task<ManualEntry> GetPrevNextRecordAsync(long id, bool isPrevious)
        {
            try
            {
                // Neighbours here are by ID, not by StartDateTime as in GetNthEntryFromCurrent:
                // previous is the largest ID below id, next is the smallest ID above it, and the
                // result is null when there is none. For IDs 2, 5 and 9 with id 5, previous gives
                // 2 and next gives 9.
                if (isPrevious)
                {
                    return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<ManualEntry>()
                       .Where(w => w.ID < id)
                       .OrderByDescending(ord => ord.ID)
                       .Take(1)
                       .FirstOrDefaultAsync();
                }
                else
                {
                    return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<ManualEntry>()
                       .Where(w => w.ID > id)
                       .OrderBy(ord => ord.ID)
                       .Take(1)
                       .FirstOrDefaultAsync();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
