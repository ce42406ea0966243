using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TachoGraphApp.OfflineDatabase
{
    /// <summary>
    /// Data access for calendar day rows. Failures come back as -1 or null, never as exceptions.
    /// </summary>
    public class CalenedarDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the Calendar Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<int> InsertRecordAsync(CalendarData model)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Inserts record list to the Calendar Table.
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public static async Task<int> InsertRecordListAsync(List<CalendarData> models)
        {
            try
            {
                // Returns the number of rows inserted; -1 means the whole call failed.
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
        /// Updates a record of Calendar
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<int> UpdateRecordAsync(CalendarData model)
        {
            try
            {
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
        /// Deletes a record of Calendar
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<int> DeleteRecordAsync(CalendarData model)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(model);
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
        public static async Task<int> DeleteRecordAsync(string ids)
        {
            try
            {
                // Expects a comma separated list of numeric IDs, such as "3, 7,12".
                if (string.IsNullOrWhiteSpace(ids))
                    return -1;

                // Empty pieces are dropped and each piece is trimmed, so "3,,7 " becomes 3 and 7.
                var idList = ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                // Any piece that is not a long rejects the whole list with -1 and nothing is
                // deleted. Only numeric text can therefore reach the SQL string built below.
                if (idList.Any(s => !long.TryParse(s, out _)))
                    return -1;

                var conn = SQLiteHelper.GetSQLiteAsyncConnection();
                // "3,7" becomes DELETE FROM CalendarData WHERE ID IN (3,7). The return value
                // is the number of rows removed.
                string query = "DELETE FROM CalendarData WHERE ID IN (" + string.Join(",", idList) + ")";

                return await conn.ExecuteAsync(query);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        /// <summary>
        /// Deletes a record list of Calendar.
        /// </summary>
        /// <returns></returns>
        public static async Task<int> DeleteRecordListAsync()
        {
            try
            {
                // Clears every calendar row and returns the count removed.
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAllAsync<CalendarData>();
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region Get

        /// <summary>
        /// Gets a record of Calendar using ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static async Task<CalendarData> GetRecordAsync(long id)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<CalendarData>()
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
        /// Gets a record list of all Calendar.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<CalendarData>> GetRecordListAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<CalendarData>()
                       .ToListAsync();
            }
            catch (Exception ex)
            {
                // Null on failure, as distinct from an empty list when the table has no rows.
                return null;
            }
        }

        #endregion
    }
}
