/*
 * Vehicle check record used both as a SQLite row and as a Json.NET object. The scalar fields are
 * shared by both. ID exists only in the database, and the parameter list exists only in JSON or in
 * memory. The constructor gives every new instance an empty parameter list, so code can add to it
 * without a null check.
 */
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;

namespace TachoGraphApp.OfflineDatabase
{
    [Table("VehicleCheckData")]
    public class VehicleCheckData
    {
        public VehicleCheckData()
        {
            VehicleCheckParamList = new List<VehicleCheckParameter>();
        }

        /// <summary>
        /// JsonIgnore keeps the local auto-increment key out of serialized JSON, so IDs from one
        /// device never appear in the output.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public long ID { get; set; }

        public string Comment { get; set; }
        public long? EpochTime { get; set; }
        public string ErrorMsg { get; set; }
        public int ImageCount { get; set; }
        public string Key { get; set; }
        public long LastDateOfVehicleChk { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int NoOfCheckPointParam { get; set; }
        /// <summary>
        /// Nullable, so a missing reading is stored as NULL instead of zero, as with EpochTime and
        /// UploadTime.
        /// </summary>
        public long? OdometerValue { get; set; }
        public int Result { get; set; }
        public int TemplateID { get; set; }
        public long TimeStamp { get; set; }
        public long? UploadTime { get; set; }
        public string VRN { get; set; }
        public int VehicleCheckID { get; set; }
        public int VehicleCheckStatus { get; set; }

        /// <summary>
        /// Ignore means this list is never stored in the table. A record loaded from SQLite comes
        /// back with the empty list from the constructor.
        /// </summary>
        [Ignore]
        public List<VehicleCheckParameter> VehicleCheckParamList { get; set; }
    }
}
