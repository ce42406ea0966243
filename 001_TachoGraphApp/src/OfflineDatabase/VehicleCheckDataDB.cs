/*
 * Static helpers for the VehicleCheckData table, all going through SQLiteHelper's cached async
 * connection. Every method catches all exceptions. Those returning a value signal failure with -1
 * or null, and the others simply return. Because InsertRecordAsync clears the table first, the
 * table holds at most one record after a successful insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TachoGraphApp.OfflineDatabase
{
    public class VehicleCheckDataDB
    {
        public static async Task<long> InsertRecordAsync(VehicleCheckData model)
        {
            try
            {
                // A null model returns -1 before the table is touched, so existing rows are kept.
                if (model == null)
                    return -1;

                // Existing rows are removed before the insert. DeleteAllAsync swallows its own
                // errors, so the insert is still attempted even if clearing failed.
                await DeleteAllAsync();

                // sqlite-net returns the number of rows inserted, not the new key; the generated
                // ID is written back into model.ID.
                return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static async Task<long> DeleteRecordAsync(VehicleCheckData model)
        {
            try
            {
                // Deletes by primary key and returns the number of rows removed, 0 if no row
                // matched, or -1 on error.
                return await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(model);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static async Task DeleteAllAsync()
        {
            try
            {
                await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAllAsync<VehicleCheckData>();
            }
            catch (Exception)
            {
            }
        }

        public static async Task DeleteRecordsListAsync(List<VehicleCheckData> modelList)
        {
            try
            {
                // A null or empty list is a no-op.
                if (modelList == null || modelList.Count <= 0)
                    return;

                // Deletes one at a time. An exception stops the loop, so items after the failing
                // one stay in the table.
                foreach (VehicleCheckData item in modelList)
                {
                    await SQLiteHelper.GetSQLiteAsyncConnection().DeleteAsync(item);
                }
            }
            catch (Exception)
            {
            }
        }

        public static async Task<VehicleCheckData> GetRecordAsync(long messageId)
        {
            try
            {
                // Matches on the primary key ID; returns null both when no row matches and when
                // the query throws.
                return await SQLiteHelper.GetSQLiteAsyncConnection().Table<VehicleCheckData>().FirstOrDefaultAsync(r => r.ID == messageId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<List<VehicleCheckData>> GetRecordListAsync()
        {
            try
            {
                // Returns an empty list when the table has no rows but null on error, so callers
                // must check for both.
                return await SQLiteHelper.GetSQLiteAsyncConnection().Table<VehicleCheckData>().ToListAsync();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
