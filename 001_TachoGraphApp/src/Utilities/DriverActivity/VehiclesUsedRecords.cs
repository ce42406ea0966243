/*
 * Holds details of used vehicles together with the index of the newest record.
 */
using System.Collections.Generic;
using TachoGraphApp.Models;

namespace TachoGraphApp.Utilities.DriverActivity
{
    public class VehiclesUsedRecords
    {
        public int newestVehiclesUsedRecordIndex { get; set; }
        public List<VehicleDetail> vehiclesUsedRecordsList { get; set; }

        public VehiclesUsedRecords(int newestVehiclesUsedRecordIndex)
        {
            this.newestVehiclesUsedRecordIndex = newestVehiclesUsedRecordIndex;
            // The index only presets capacity, so the list starts with no items, and a negative
            // index makes the List constructor throw.
            vehiclesUsedRecordsList = new List<VehicleDetail>(newestVehiclesUsedRecordIndex);
        }

    }
}
