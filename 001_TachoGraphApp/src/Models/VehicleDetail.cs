/*
 * Describes one vehicle's use: its registration, begin and end countries, odometer readings,
 * distance, first and last use stored as long values with DateTime views, and the driver
 * activities linked to it.
 */
using System;
using System.Collections.Generic;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.Models
{
    public class VehicleDetail
    {
        public VehicleDetail()
        {
            // These defaults ("Unknown" registration, empty countries, zero readings) let Country
            // and ToString work on a fresh instance.
            VRN_Number = "Unknown";
            Country_Begin = Country_End = string.Empty;
            Odo_Meter_Reading_End = Odo_Meter_Reading_Start = Distance = 0;
            DriverActivityDetailList = new List<DriverActivityDetails>();
        }
        public string VRN_Number { get; set; }
        public string Country_Begin { get; set; }
        public string Country_End { get; set; }
        /// <summary>
        /// A blank or whitespace end shows as "??". For example, Country_Begin "D" with an empty
        /// Country_End gives "D - ??".
        /// </summary>
        public string Country { get { return (string.IsNullOrWhiteSpace(Country_Begin) ? "??" : Country_Begin) + " - " + (string.IsNullOrWhiteSpace(Country_End) ? "??" : Country_End); } }
        public int Odo_Meter_Reading_Start { get; set; }
        public int Odo_Meter_Reading_End { get; set; }
        /// <summary>
        /// Distance is set on its own; nothing here derives it from the two odometer readings.
        /// </summary>
        public int Distance { get; set; }
        public long Vehicle_First_Used { get; set; }
        public long Vehicle_Last_Used { get; set; }

        /// <summary>
        /// Recomputed on every read from the stored long through DateTimeHelper.GetDateFromTicks.
        /// </summary>
        public DateTime Vehicle_First_Used_Date { get { return DateTimeHelper.GetDateFromTicks(Vehicle_First_Used); } }
        public DateTime Vehicle_Last_Used_Date { get { return DateTimeHelper.GetDateFromTicks(Vehicle_Last_Used); } }

        public override string ToString()
        {
            return $"VRN_Number: {VRN_Number}, Country: {Country}, OdoStart: {Odo_Meter_Reading_Start}," +
                $"OdoEnd: {Odo_Meter_Reading_End}, Distance: {Distance}, First_Used: {Vehicle_First_Used}, Last_Used: {Vehicle_Last_Used}," +
                 $"First_Used_dt: {Vehicle_First_Used_Date}, Last_Used_dt: {Vehicle_Last_Used_Date}";
        }
        public List<DriverActivityDetails> DriverActivityDetailList { get; set; }
    }
}
