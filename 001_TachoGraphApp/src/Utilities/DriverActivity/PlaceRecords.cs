/*
 * Holds place records together with the index of the newest one.
 */
using System.Collections.Generic;
using TachoGraphApp.Models;

namespace TachoGraphApp.Utilities.DriverActivity
{
    public class PlaceRecords
    {
        public int newestRecordIndex { get; set; }
        public List<PlaceRecord> placeRecordContainer { get; set; }

        public PlaceRecords(int newestRecordIndex)
        {
            this.newestRecordIndex = newestRecordIndex;
            // The index only sets the list's initial capacity: the list starts empty, and a
            // negative index throws.
            this.placeRecordContainer = new List<PlaceRecord>(newestRecordIndex);
        }

    }
}
