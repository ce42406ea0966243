/*
 * Stores the signed-in user's info in SQLite, calling the model's EncryptUserInfo before insert
 * and DecryptUserInfo on read in GetUserInfo. GetUserInfo is synchronous and reads only the first
 * row, while the other methods use the async connection. Each method turns an exception into -1 or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TachoGraphApp.Models;

namespace TachoGraphApp.OfflineDatabase
{
    public class OnlineUserInfoDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the OnlineUserInfo Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordAsync(OnlineUserInfo model)
        {
            try
            {
                // The call acts on the caller's own object before the insert, so after the call
                // that object is left as EncryptUserInfo changed it. A null model throws here and
                // the catch returns -1.
                model.EncryptUserInfo();
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion



        #region Update

        /// <summary>
        /// Updates a record of OnlineUserInfo
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> UpdateRecordAsync(OnlineUserInfo model)
        {
            try
            {
                // Unlike InsertRecordAsync, nothing is encrypted here, so the model is written
                // with whatever values it holds.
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
        /// Deletes a record of OnlineUserInfo
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(OnlineUserInfo model)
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

        #endregion


        #region Get

        /// <summary>
        /// Gets the decrypted user info.
        /// </summary>
        /// <returns></returns>
        public static OnlineUserInfo GetUserInfo()
        {
            try
            {
                // Only the first row is read, so any other rows are ignored; an empty table yields
                // null.
                var model = SQLiteHelper.GetSQLiteConnection().Table<OnlineUserInfo>().FirstOrDefault();
                if (model != null)
                {
                    // Nothing is written back after decrypting, so the stored row stays as it was.
                    model.DecryptUserInfo();
                    return model;
                }
                return model;

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion


        #region Get List

        /// <summary>
        /// Gets a record list of all OnlineUserInfo.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<OnlineUserInfo>> GetRecordListAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<OnlineUserInfo>()
                       .ToListAsync();
            }
            catch (Exception ex)
            {
                // Rows in this list are not decrypted.
                return null;
            }
        }

        #endregion

        public static async Task<int> DeleteAllRecordsAsync()
        {
            try
            {
                var conn = SQLiteHelper.GetSQLiteAsyncConnection();
                string query = "DELETE FROM OnlineUserInfo";
                // Removes every row and returns how many were deleted.
                return await conn.ExecuteAsync(query);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
    }
}
