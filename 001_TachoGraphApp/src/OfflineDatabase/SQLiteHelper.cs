/*
 * Holds the app's SQLite access for one database file, Tachograph.db3, in the local application
 * data folder. Both getters create their connection lazily and cache it in a static field. The
 * async connection and the synchronous connection are separate objects open on the same file. The
 * table methods each block on every async step with Wait, so they run in order and finish before
 * returning. Each catches any exception, logs it through ConsoleManager and returns normally;
 * after a failure, the remaining steps in that method are skipped. Callers only find out about a
 * failure by checking the tables or the log.
 */
using System;
using System.IO;
using SQLite;
using TachoGraphApp.Models;

namespace TachoGraphApp.OfflineDatabase
{
    public static class SQLiteHelper
    {
        /// <summary>
        /// Cached async connection. It stays null if construction failed, and then every later call
        /// tries to create it again.
        /// </summary>
        private static SQLiteAsyncConnection SQLiteConnection;
        private static SQLiteConnection connection;
        /// <summary>
        /// On the first call, builds the connection from the path. If construction throws, the
        /// exception is logged and null is returned, so callers must handle a null connection.
        /// </summary>
        public static SQLiteAsyncConnection GetSQLiteAsyncConnection()
        {
            try
            {
                if (SQLiteConnection == null)
                {
                    SQLiteConnection = new SQLiteAsyncConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tachograph.db3"));                    
                }                 
                
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
            return SQLiteConnection;

        }
        /// <summary>
        /// Independent of the async connection above; both target the same Tachograph.db3 file.
        /// </summary>
        public static SQLiteConnection GetSQLiteConnection()
        {
            try
            {
                if (connection == null)
                {
                    connection = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tachograph.db3"));
                }

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
            return connection;
        }

        /// <summary>
        /// CreateTableAsync creates a table that does not exist and adds new columns to one that
        /// does, so calling this on every start leaves existing rows in place. If any step throws,
        /// the tables after it in the list are not created.
        /// </summary>
        public static void CreateDatebaseAndTables()
        {
            try
            {
                if (SQLiteConnection == null)
                    GetSQLiteAsyncConnection();

                if (SQLiteConnection != null)
                {
                    SQLiteConnection.CreateTableAsync<BluetoothDevice>().Wait();
                    SQLiteConnection.CreateTableAsync<CalendarData>().Wait();
                    SQLiteConnection.CreateTableAsync<ManualEntry>().Wait();
                    SQLiteConnection.CreateTableAsync<QUARIREXCounterReminder>().Wait();
                    SQLiteConnection.CreateTableAsync<HMISession>().Wait();
                    SQLiteConnection.CreateTableAsync<OnlineUserInfo>().Wait();
                    SQLiteConnection.CreateTableAsync<TGMessage>().Wait();
                    SQLiteConnection.CreateTableAsync<VehicleCheckData>().Wait();
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Blocking despite its name. It clears rows from seven of the tables and keeps their
        /// schemas. TGMessage is not in the list, so stored messages survive this call.
        /// </summary>
        public static void DeleteAllAsync()
        {
            try
            {
                if (SQLiteConnection == null)
                    GetSQLiteAsyncConnection();

                if (SQLiteConnection != null)
                {
                    SQLiteConnection.DeleteAllAsync<BluetoothDevice>().Wait();
                    SQLiteConnection.DeleteAllAsync<CalendarData>().Wait();
                    SQLiteConnection.DeleteAllAsync<ManualEntry>().Wait();
                    SQLiteConnection.DeleteAllAsync<QUARIREXCounterReminder>().Wait();
                    SQLiteConnection.DeleteAllAsync<HMISession>().Wait();
                    SQLiteConnection.DeleteAllAsync<OnlineUserInfo>().Wait();
                    SQLiteConnection.DeleteAllAsync<VehicleCheckData>().Wait();
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Drops the same eight tables that CreateDatebaseAndTables creates, which erases all their
        /// rows.
        /// </summary>
        public static void DropDatebaseAndTables()
        {
            try
            {
                if (SQLiteConnection == null)
                    GetSQLiteAsyncConnection();

                if (SQLiteConnection != null)
                {
                    SQLiteConnection.DropTableAsync<BluetoothDevice>().Wait();
                    SQLiteConnection.DropTableAsync<CalendarData>().Wait();
                    SQLiteConnection.DropTableAsync<ManualEntry>().Wait();
                    SQLiteConnection.DropTableAsync<QUARIREXCounterReminder>().Wait();
                    SQLiteConnection.DropTableAsync<HMISession>().Wait();
                    SQLiteConnection.DropTableAsync<OnlineUserInfo>().Wait();
                    SQLiteConnection.DropTableAsync<TGMessage>().Wait();
                    SQLiteConnection.DropTableAsync<VehicleCheckData>().Wait();
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Rebuilds an empty schema. Both inner methods catch their own exceptions, so a failed
        /// drop is only logged and creation is still attempted afterwards.
        /// </summary>
        public static void DropNCreateTables()
        {
            try
            {
                DropDatebaseAndTables();
                CreateDatebaseAndTables();
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }
    }
}
