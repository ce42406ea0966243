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

        private DateTime _createdOn = DateTime.Now;
        public DateTime CreatedOn
        {
            get
            {
                return _createdOn;
            }
            // New instances are stamped with the current local time; the setter keeps the stored value on load.
            private set
            {
                _createdOn = value;
            }
        }
    }
}
