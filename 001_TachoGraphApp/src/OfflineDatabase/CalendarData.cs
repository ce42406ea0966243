/*
 * SQLite row type mapped to table CalendarData with an auto-increment ID. The date fields are
 * stored as plain strings, not DateTime values.
 */
namespace TachoGraphApp.OfflineDatabase
{
    [SQLite.TableAttribute("CalendarData")]
    public class CalendarData
    {
        [SQLite.PrimaryKeyAttribute, SQLite.AutoIncrementAttribute]
        public long ID { get; set; }
        public string Token { get; set; }
        public string Data { get; set; }
        public string DTCODateTime { get; set; }
        public string DueDate { get; set; }
        public string SuccessDate { get; set; }
    }
}
