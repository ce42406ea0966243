/*
 * Keeps a small SQLite table of known Bluetooth devices, found by DeviceAddress. InsertRecordAsync
 * checks for an existing address through GetRecordAsync. It then reads the whole table through
 * GetRecordListAsync to hold the row count at ten, and removes a row through DeleteRecordAsync
 * when that limit is reached. Every method catches its own exceptions and reports failure as -1 or
 * null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TachoGraphApp.OfflineDatabase
{
    public class BluetoothDeviceDB
    {
        #region Insert

        /// <summary>
        /// Inserts a record to the BluetoothDevice Table.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<long> InsertRecordAsync(BluetoothDevice model)
        {
            try
            {
                if (model != null)
                {
                    // A failed lookup also yields null here, so an error in GetRecordAsync is
                    // treated like an unknown address and the insert goes ahead.
                    var record = await GetRecordAsync(model.DeviceAddress);

                    if (record == null)
                    {
                        var lstBTDevice = await GetRecordListAsync();
                        // With 9 stored rows the new device is inserted directly. With 10, the
                        // first row in this descending order, the one with the latest CreatedOn,
                        // is deleted first, so the table stays at 10. If the list read failed and
                        // returned null, the ordering throws and the catch returns -1.
                        lstBTDevice = lstBTDevice.OrderByDescending(o => o.CreatedOn).ToList();

                        if (lstBTDevice.Count < 10)
                            return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);
                        else
                        {
                            await DeleteRecordAsync(lstBTDevice.FirstOrDefault());

                            return await SQLiteHelper.GetSQLiteAsyncConnection().InsertAsync(model);
                        }
                    }
                    else
                    {
                        // An address that is already stored is neither inserted again nor updated;
                        // -1 tells the caller nothing was written.
                        return -1;
                    }
                }
                else
                    return -1;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        #endregion



        #region delete


        /// <summary>
        /// Deletes a record.
        /// </summary>
        /// <returns></returns>
        public static async Task<long> DeleteRecordAsync(BluetoothDevice model)
        {
            try
            {
                SQLiteHelper.GetSQLiteAsyncConnection();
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
        /// Gets a record.
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <returns></returns>
        public static async Task<BluetoothDevice> GetRecordAsync(string deviceAddress)
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<BluetoothDevice>()
                       .FirstOrDefaultAsync(r => r.DeviceAddress == deviceAddress);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region Get List

        /// <summary>
        /// Gets a record list of all bluetooth devices.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<BluetoothDevice>> GetRecordListAsync()
        {
            try
            {
                return await SQLiteHelper.GetSQLiteAsyncConnection()
                       .Table<BluetoothDevice>()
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
