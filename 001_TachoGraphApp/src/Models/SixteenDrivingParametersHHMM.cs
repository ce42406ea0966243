/*
 * String counterpart of SixteenDrivingParameters: the same fifteen timing members plus the nested
 * ExtendedAndReducedParameters, each behind a virtual property over a private field. Nothing
 * checks the format of assigned text, and values are stored and returned exactly as set, with no
 * trimming, padding or change notification. Filling an instance from the long-based class is left
 * to the calling code, which has to copy each member itself.
 */
namespace TachoGraphApp.Models
{
	public class SixteenDrivingParametersHHMM{
		/// <summary>
		/// Every string can still become null after construction, since the setters accept null
		/// like any other value.
		/// </summary>
		private string remainingCurrentDrivingTime;
		private string timeBeforeStartOfNextDrivingPeriod;
		private string durationOfNextDrivingPeriod;
		private string remainingCurrentDailyDrivingTime;
		private string remainingDrivingTimeOfCurrentWeek;
		private string remainingDurationOfCurrentBreakRest;
		private string remainingTimeTillNextRestBreak;
		private string durationOfNextRestBreak;
		private string remainingTimeTillNextDailyRestPeriod;
		private string durationOfNextDailyRestPeriod;
		private string remainingTimeTillNextWeeklyRestPeriod;
		private string durationOfNextWeeklyRestPeriod;
		private string openCompensationInTheLastWeek;
		private string openCompensationInTheWeekBeforeLast;
		private string openCompensationInTheSecondWeekBeforeLast;
		/// <summary>
		/// Same nested type as in the long-based class, so both shapes share one representation of
		/// those values.
		/// </summary>
		private ExtendedAndReducedParameters extendedAndReducedParameters;

		/// <summary>
		/// Starting each string as empty means a fresh instance reads back empty text rather than
		/// null; that holds only until a caller assigns null.
		/// </summary>
		public SixteenDrivingParametersHHMM()
		{
			this.remainingCurrentDrivingTime = string.Empty;
			this.timeBeforeStartOfNextDrivingPeriod = string.Empty;
			this.durationOfNextDrivingPeriod = string.Empty;
			this.remainingCurrentDailyDrivingTime = string.Empty;
			this.remainingDrivingTimeOfCurrentWeek = string.Empty;
			this.remainingDurationOfCurrentBreakRest = string.Empty;
			this.remainingTimeTillNextRestBreak = string.Empty;
			this.durationOfNextRestBreak = string.Empty;
			this.remainingTimeTillNextDailyRestPeriod = string.Empty;
			this.durationOfNextDailyRestPeriod = string.Empty;
			this.remainingTimeTillNextWeeklyRestPeriod = string.Empty;
			this.durationOfNextWeeklyRestPeriod = string.Empty;
			this.openCompensationInTheLastWeek = string.Empty;
			this.openCompensationInTheWeekBeforeLast = string.Empty;
			this.openCompensationInTheSecondWeekBeforeLast = string.Empty;
			this.extendedAndReducedParameters = new ExtendedAndReducedParameters();
		}

		/// <summary>
		/// Virtual, like every property here, so a subclass may change how any value is read or
		/// written.
		/// </summary>
		public virtual string RemainingTimeTillNextDailyRestPeriod
		{
			get
			{
				return remainingTimeTillNextDailyRestPeriod;
			}
			set
			{
				this.remainingTimeTillNextDailyRestPeriod = value;
			}
		}
		public virtual string DurationOfNextDailyRestPeriod
		{
			get
			{
				return durationOfNextDailyRestPeriod;
			}
			set
			{
				this.durationOfNextDailyRestPeriod = value;

			}
		}
		public virtual string RemainingTimeTillNextWeeklyRestPeriod
		{
			get
			{
				return remainingTimeTillNextWeeklyRestPeriod;
			}
			set
			{
				this.remainingTimeTillNextWeeklyRestPeriod = value;


			}
		}
		public virtual string DurationOfNextWeeklyRestPeriod
		{
			get
			{
				return durationOfNextWeeklyRestPeriod;
			}
			set
			{
				this.durationOfNextWeeklyRestPeriod = value;

			}
		}
		/// <summary>
		/// The three compensation strings are independent; nothing here relates one week's text to
		/// another's.
		/// </summary>
		public virtual string OpenCompensationInTheLastWeek
		{
			get
			{
				return openCompensationInTheLastWeek;
			}
			set
			{
				this.openCompensationInTheLastWeek = value;


			}
		}
		public virtual string OpenCompensationInTheWeekBeforeLast
		{
			get
			{
				return openCompensationInTheWeekBeforeLast;
			}
			set
			{
				this.openCompensationInTheWeekBeforeLast = value;


			}
		}
		public virtual string OpenCompensationInTheSecondWeekBeforeLast
		{
			get
			{
				return openCompensationInTheSecondWeekBeforeLast;
			}
			set
			{
				this.openCompensationInTheSecondWeekBeforeLast = value;


			}
		}
		/// <summary>
		/// Setting this replaces the object the constructor created.
		/// </summary>
		public virtual ExtendedAndReducedParameters ExtendedAndReducedParameters
		{
			get
			{
				return extendedAndReducedParameters;
			}
			set
			{
				this.extendedAndReducedParameters = value;

			}
		}
		/// <summary>
		/// An empty string here may mean either never set or set to empty; the class keeps no flag
		/// to tell the two apart.
		/// </summary>
		public virtual string RemainingCurrentDrivingTime
		{
			get
			{

				return remainingCurrentDrivingTime;
			}
			set
			{
				this.remainingCurrentDrivingTime = value;


			}
		}
		public virtual string TimeBeforeStartOfNextDrivingPeriod
		{
			get
			{
				return timeBeforeStartOfNextDrivingPeriod;
			}
			set
			{
				this.timeBeforeStartOfNextDrivingPeriod = value;


			}
		}
		public virtual string DurationOfNextDrivingPeriod
		{
			get
			{
				return durationOfNextDrivingPeriod;
			}
			set
			{
				this.durationOfNextDrivingPeriod = value;


			}
		}
		public virtual string RemainingCurrentDailyDrivingTime
		{
			get
			{
				return remainingCurrentDailyDrivingTime;
			}
			set
			{
				this.remainingCurrentDailyDrivingTime = value;

			}
		}
		public virtual string RemainingDrivingTimeOfCurrentWeek
		{
			get
			{
				return remainingDrivingTimeOfCurrentWeek;
			}
			set
			{
				this.remainingDrivingTimeOfCurrentWeek = value;

			}
		}
		public virtual string RemainingDurationOfCurrentBreakRest
		{
			get
			{
				return remainingDurationOfCurrentBreakRest;
			}
			set
			{
				this.remainingDurationOfCurrentBreakRest = value;

			}
		}
		public virtual string RemainingTimeTillNextRestBreak
		{
			get
			{
				return remainingTimeTillNextRestBreak;
			}
			set
			{
				this.remainingTimeTillNextRestBreak = value;
			}
		}
		/// <summary>
		/// Last of the fifteen string members; adding a member means adding a field, its
		/// empty-string start in the constructor and a property.
		/// </summary>
		public virtual string DurationOfNextRestBreak
		{
			get
			{
				return durationOfNextRestBreak;
			}
			set
			{
				this.durationOfNextRestBreak = value;
			}
		}
	}
}
