/*
 * SQLite row type with an auto-increment ID and three string columns, with no defaults,
 * notification or validation.
 */
namespace TachoGraphApp.OfflineDatabase
{
    [SQLite.TableAttribute("BluetoothDevice")]
    public class HMISession
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrementAttribute]
        public long ID { get; set; }
        public string CardNumber { get; set; }
        public string SessionId { get; set; }
        public string VRN { get; set; }
    }
}
