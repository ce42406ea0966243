/*
 * Flat data record whose every property Newtonsoft.Json writes and reads under its own C# name;
 * the class only holds values and does no parsing, formatting or validation, so each field is
 * stored exactly as assigned.
 */
using Newtonsoft.Json;

namespace TachoGraphApp.Models
{
	/// <summary>
	/// OptIn makes the serializer ignore any member without [JsonProperty]. Every property here
	/// carries one with no name argument, so with default settings the JSON key is the property
	/// name as written, and renaming a property changes the key.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]

	public class QUARIREXCounterBean
	{
		/// <summary>
		/// Numeric and bool members have no initializer and start at 0 or false; when
		/// deserializing, keys missing from the JSON leave these starting values in place.
		/// </summary>
		[JsonProperty]
		public int driverStatus { get; set; }
		/// <summary>
		/// String members start as empty text rather than null, so a value that is never assigned
		/// is written as an empty string.
		/// </summary>
		[JsonProperty]
		public string strQUARIREXCounter { get; set; } = "";
		[JsonProperty]
		public string timeAppendage_new { get; set; } = "";
		[JsonProperty]
		public string serialNumber { get; set; } = "";
		[JsonProperty]
		public string latitude { get; set; } = "";
		[JsonProperty]
		public string longitude { get; set; } = "";
		[JsonProperty]
		public string accuracy { get; set; } = "";
		[JsonProperty]
		public string gpsTimeStamp { get; set; } = "";
		[JsonProperty]
		public string load { get; set; } = "";
		[JsonProperty]
		public string driverState { get; set; } = "";
		[JsonProperty]
		public string driverName { get; set; } = "";
		/// <summary>
		/// Held as a long while cumulatedDrivingTimePreviousAndCurrentWeekHHMM holds a string;
		/// nothing in this class derives one from the other, so each must be set separately.
		/// </summary>
		[JsonProperty]
		public long cumulatedDrivingTimePreviousAndCurrentWeek { get; set; }
		/// <summary>
		/// Same arrangement as above: elapsedDurationOfCurrentActivityHHMM is a separate string
		/// that this class never fills from this long.
		/// </summary>
		[JsonProperty]
		public long elapsedDurationOfCurrentActivity { get; set; }
		[JsonProperty]
		public string remainingCurrentDrivingTime { get; set; } = "";
		[JsonProperty]
		public string timeBeforeStartOfNextDrivingPeriod { get; set; } = "";
		[JsonProperty]
		public string durationOfNextDrivingPeriod { get; set; } = "";
		[JsonProperty]
		public string remainingCurrentDailyDrivingTime { get; set; } = "";
		[JsonProperty]
		public string remainingDrivingTimeOfCurrentWeek { get; set; } = "";
		[JsonProperty]
		public string remainingDurationOfCurrentBreakRest { get; set; } = "";
		[JsonProperty]
		public string remainingTimeTillNextRestBreak { get; set; } = "";
		[JsonProperty]
		public string durationOfNextRestBreak { get; set; } = "";
		[JsonProperty]
		public string remainingTimeTillNextDailyRestPeriod { get; set; } = "";
		[JsonProperty]
		public string durationOfNextDailyRestPeriod { get; set; } = "";
		[JsonProperty]
		public string remainingTimeTillNextWeeklyRestPeriod { get; set; } = "";
		[JsonProperty]
		public string durationOfNextWeeklyRestPeriod { get; set; } = "";
		[JsonProperty]
		public string openCompensationInTheLastWeek { get; set; } = "";
		[JsonProperty]
		public string openCompensationInTheWeekBeforeLast { get; set; } = "";
		[JsonProperty]
		public string openCompensationInTheSecondWeekBeforeLast { get; set; } = "";
		[JsonProperty]
		public string extendedDrivingDays { get; set; } = "";
		[JsonProperty]
		public string reducedRests { get; set; } = "";
		[JsonProperty]
		public string cumulatedDrivingTimePreviousAndCurrentWeekHHMM { get; set; } = "";
		[JsonProperty]
		public string driverCardNumber { get; set; } = "";
		[JsonProperty]
		public string elapsedDurationOfCurrentActivityHHMM { get; set; } = "";
		[JsonProperty]
		public string vehicleRegistrationNumber { get; set; } = "";
		[JsonProperty]
		public string tachographVehicleSpeed { get; set; } = "";
		[JsonProperty]
		public string a1Voltage { get; set; } = "";
		[JsonProperty]
		public string a2Voltage { get; set; } = "";
		[JsonProperty]
		public string remainingDrivingTimeTillNextWeeklyRestPeriod { get; set; } = "";
		[JsonProperty]
		public string typeOfNextBreakRest { get; set; } = "";
		[JsonProperty]
		public string continuousDrivingTime { get; set; } = "";
		[JsonProperty]
		public string dailyDrivingTime { get; set; } = "";
		/// <summary>
		/// C# identifiers cannot start with a digit, hence the leading underscore, which then
		/// appears in the JSON key as well.
		/// </summary>
		[JsonProperty]
		public string _2WeeksDrivingTime { get; set; } = "";
		[JsonProperty]
		public string weeklyDrivingTime { get; set; } = "";
		[JsonProperty]
		public string cumulativeBreakTime { get; set; } = "";
		[JsonProperty]
		public string durationOfCurrentRest { get; set; } = "";
		[JsonProperty]
		public string durationOfCurrentRestPeriod { get; set; } = "";
		[JsonProperty]
		public string detectedWeeklyRestsForCurrentWeek { get; set; } = "";
		[JsonProperty]
		public string detectedWeeklyRestsForLastWeek { get; set; } = "";
		[JsonProperty]
		public string currentDailyWorkingTime { get; set; } = "";
		[JsonProperty]
		public string currentWeekWorkingTime { get; set; } = "";
		[JsonProperty]
		public string fuelConsumption { get; set; } = "";
		[JsonProperty]
		public string electronicEngineController { get; set; } = "";
		[JsonProperty]
		public string combinationVehicleWeight { get; set; } = "";
		/// <summary>
		/// The only string preset to "NA" instead of empty, so an instance that never sets it sends
		/// that text.
		/// </summary>
		[JsonProperty]
		public string fmsTellTaleStatus { get; set; } = "NA";
		[JsonProperty]
		public string userId { get; set; } = "";
		/// <summary>
		/// A flag and a number kept apart; no code here ties driverCardType to isDriverCard.
		/// </summary>
		[JsonProperty]
		public bool isDriverCard { get; set; }
		[JsonProperty]
		public int driverCardType { get; set; }
		[JsonProperty]
		public string dtcoVersion { get; set; } = "";
		/// <summary>
		/// GPSSource and DTCOSerialNumber keep their capitalisation in the written JSON, unlike the
		/// camelCase keys around them.
		/// </summary>
		[JsonProperty]
		public string GPSSource { get; set; } = "";
		[JsonProperty]
		public string driver2Name { get; set; } = "";
		[JsonProperty]
		public string driver2CardNumber { get; set; } = "";
		[JsonProperty]
		public string vin { get; set; } = "";
		[JsonProperty]
		public string highResolutionTotalVehicleDistance { get; set; } = "";
		[JsonProperty]
		public string highResolutionTripDistance { get; set; } = "";
		[JsonProperty]
		public string engineSpeed { get; set; } = "";
		[JsonProperty]
		public string imsSpeed { get; set; } = "";
		[JsonProperty]
		public string DTCOSerialNumber { get; set; } = "";
	}
}
