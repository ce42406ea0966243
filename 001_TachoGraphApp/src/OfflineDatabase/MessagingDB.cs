/*
 * Stores TGMessage records in SQLite and reads or deletes them by message ID or by account.
 * InsertRecordAsync stamps each message with the local time before storing it. The account-level
 * delete uses GetRecordListAsync to find the rows, then removes them one at a time. Errors become
 * -1 or null, and the two bulk deletes return nothing and swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace TachoGraphApp.OfflineDatabase
{
    public class MessagingDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the MessagingTable Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordAsync(TGMessage model)
        {
            try
            {
                if (model == null)
                    return -1;
                // This overwrites any MessageDateTime the caller set, using local time rather than
                // UTC, and the new value stays on the caller's model.
                model.MessageDateTime = DateTime.Now;
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);

            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion





        #region delete

        /// <summary>
        /// Deletes a record of Message
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(TGMessage model)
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
        /// Deletes the TGMessage records of an account
        /// </summary>
        /// <param name="AccountId"></param>
        /// <returns></returns>
        public static async Task DeleteRecordsListAsync(string AccountId)
        {
            try
            {
                // A failed read returns null and an account with no messages returns an empty
                // list; both end the method without deleting anything.
                var listOfEntries = await GetRecordListAsync(AccountId);
                if (listOfEntries == null || listOfEntries.Count <= 0)
                    return;

                // Rows are deleted one by one without a transaction, so an exception part way
                // leaves the earlier ones deleted and the rest in place, with no signal to the
                // caller.
                foreach (var item in listOfEntries)
                    await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(item);

                return;
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Deletes the given messages one by one by their keys; a null or empty list does nothing,
        /// and a failure part way stops the loop silently.
        /// </summary>
        public static async Task DeleteRecordsListAsync(List<TGMessage> modelList)
        {
            try
            {
                if (modelList == null || modelList.Count <= 0)
                    return;

                foreach (var item in modelList)
                    await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(item);

                return;
            }
            catch (Exception ex)
            {
            }
        }

        #endregion


        #region Get

        /// <summary>
        /// Gets a record of TGMessage using ID.
        /// </summary>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static async Task<TGMessage> GetRecordAsync(long messageId)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<TGMessage>()
                       .FirstOrDefaultAsync(r => r.ID == messageId);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion



        #region Get List

        /// <summary>
        /// Gets a record list of TGMessage using account ID.
        /// </summary>
        /// <param name="AccountId"></param>
        /// <returns></returns>
        public static async Task<List<TGMessage>> GetRecordListAsync(string AccountId)
        {
            try
            {
                // Matches AccountId exactly; an account with no messages gives an empty list,
                // while a read error gives null.
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<TGMessage>()
                       .Where(m => m.AccountId == AccountId)
                       .ToListAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion




    }
}
