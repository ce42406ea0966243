/*
 * Carries eleven driver counter readings as strings: six daily values (continuous and daily
 * driving, cumulative break, current rest, current rest period, daily working) and five weekly
 * values, which the driver history page copies into its matching list rows.
 */
namespace TachoGraphApp.Models
{
	/// <summary>
	/// Values are stored as given, with no parsing or checks here; the history page passes each one
	/// through the view model's ReturnDefaultZeroTime before showing it.
	/// </summary>
	public class QUARIREXCounterParameters
	{
		public string ContinuousDrivingTime { get; set; }
		public string DailyDrivingTime { get; set; }
		public string CumulativeBreakTime { get; set; }
		public string DurationOfCurrentRest { get; set; }
		public string DurationOfCurrentRestPeriod { get; set; }
		public string CurrentDailyWorkingTime { get; set; }
		public string WeeklyDrivingTime { get; set; }
		public string TwoWeeksDrivingTime { get; set; }
		public string DetectedWeeklyRestsForCurrentWeek { get; set; }
		public string DetectedWeeklyRestsForLastWeek { get; set; }
		public string CurrentWeekWorkingTime { get; set; }

		/// <summary>
		/// Each argument maps to the property of the same position, and because all eleven are
		/// strings the compiler does not catch two swapped arguments.
		/// </summary>
		public QUARIREXCounterParameters(string continuousDrivingTime, string dailyDrivingTime, string cumulativeBreakTime, string durationOfCurrentRest, string durationOfCurrentRestPeriod,
			string currentDailyWorkingTime, string weeklyDrivingTime, string twoWeeksDrivingTime, string detectedWeeklyRestsForCurrentWeek, string detectedWeeklyRestsForLastWeek, string currentWeekWorkingTime)
		{
			ContinuousDrivingTime = continuousDrivingTime;
			DailyDrivingTime = dailyDrivingTime;
			CumulativeBreakTime = cumulativeBreakTime;
			DurationOfCurrentRest = durationOfCurrentRest;
			DurationOfCurrentRestPeriod = durationOfCurrentRestPeriod;
			CurrentDailyWorkingTime = currentDailyWorkingTime;
			WeeklyDrivingTime = weeklyDrivingTime;
			TwoWeeksDrivingTime = twoWeeksDrivingTime;
			DetectedWeeklyRestsForCurrentWeek = detectedWeeklyRestsForCurrentWeek;
			DetectedWeeklyRestsForLastWeek = detectedWeeklyRestsForLastWeek;
			CurrentWeekWorkingTime = currentWeekWorkingTime;
		}
	}

}
