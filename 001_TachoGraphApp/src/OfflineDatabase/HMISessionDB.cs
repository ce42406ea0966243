/*
 * Stores HMI sessions per card number in SQLite, with CardNumber, SessionId and VRN encrypted
 * through EncryptionUtility. Lookups encrypt the trimmed card number and compare it with the
 * stored column. So InsertRecordAsync, GetRecordAsync and DeleteRecordAsync only find a row when
 * encrypting the same card number yields the same text that was stored. InsertRecordAsync either
 * inserts a new encrypted row, or re-encrypts the session fields of the existing one and saves it
 * through UpdateRecordAsync. Failures come back as -1, null or 0 rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.OfflineDatabase
{
    public class HMISessionDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the HMISessionTable Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordAsync(HMISession model)
        {
            try
            {
                if (model == null)
                    return -1;


                if (string.IsNullOrWhiteSpace(model.CardNumber))
                    return -1;

                // Trimming writes back into the caller's model and matches the trim GetRecordAsync
                // applies, so " 1234 " and "1234" map to the same row.
                model.CardNumber = model.CardNumber.Trim();
                var record = await GetRecordAsync(model.CardNumber);
                if (record == null)
                {
                    // Only the three encrypted fields are copied into the new row; any other
                    // values set on the caller's model are not stored. The result is the library's
                    // count of inserted rows.
                    var encryptedHMISessionModel = new HMISession()
                    {
                        CardNumber = EncryptionUtility.Encrypt(model.CardNumber),
                        SessionId = EncryptionUtility.Encrypt(model.SessionId),
                        VRN = EncryptionUtility.Encrypt(model.VRN),
                    };
                    return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(encryptedHMISessionModel);
                }
                else
                {
                    // The existing row keeps its stored encrypted card number; only SessionId and
                    // VRN are replaced with freshly encrypted values from the model.
                    record.SessionId = EncryptionUtility.Encrypt(model.SessionId);
                    record.VRN = EncryptionUtility.Encrypt(model.VRN);

                    return await UpdateRecordAsync(record);
                }

            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion



        #region Update

        /// <summary>
        /// Updates a record of HMISession
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> UpdateRecordAsync(HMISession model)
        {
            try
            {
                if (model == null)
                    return -1;
                // Writes the model exactly as given, without encrypting anything, so callers must
                // pass already-encrypted fields, as InsertRecordAsync does with the row it read
                // back.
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
        /// Deletes a record with card number
        /// </summary>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(string cardNumber)
        {
            try
            {
                var record = await GetRecordAsync(cardNumber);
                if (record == null)
                    return -1;

                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(record);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion


        #region Get

        /// <summary>
        /// Gets a record.
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public static async Task<HMISession> GetRecordAsync(string cardNumber)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(cardNumber))
                    return null;
                cardNumber = cardNumber.Trim();
                cardNumber = EncryptionUtility.Encrypt(cardNumber);

                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<HMISession>()
                       .Where(r => r.CardNumber == cardNumber)
                       .FirstOrDefaultAsync();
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
                return await SQLiteHelper.GetSQLiteAsyncConnection().Table<HMISession>().CountAsync();
            }
            catch (Exception ex)
            {
                // A read error gives 0, the same as an empty table.
                return 0;
            }
        }

        #endregion

        #region Get List

        /// <summary>
        /// Gets a record list of all HMISessionTable.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<HMISession>> GetRecordListAsync()
        {
            try
            {
                // Rows come back with their fields still encrypted; nothing here decrypts them.
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<HMISession>()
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
