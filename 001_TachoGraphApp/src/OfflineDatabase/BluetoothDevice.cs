using System;
using SQLite;

namespace TachoGraphApp.OfflineDatabase
{
    /// <summary>
    /// A paired Bluetooth device, persisted with its name, address and PIN.
    /// </summary>
    [Table("BluetoothDevice")]
    public class BluetoothDevice
    {
        [PrimaryKey, AutoIncrement]
        public long ID { get; set; }
        public string DeviceName { get; set; }
        public string DeviceAddress { get; set; }
        public string DevicePIN { get; set; }

        private DateTime _createdOn;
        public DateTime CreatedOn
        {
            get
            {
                return _createdOn;
            }
            // The setter ignores the value passed in and stamps the current local time instead.
            private set
            {
                _createdOn = DateTime.Now;
            }
        }
    }
}
