/*
 * Mutable holder for fifteen long timing values and one nested ExtendedAndReducedParameters
 * object, each behind a virtual property over a private field. Setters store what they are given
 * with no validation, conversion or change notification, so negative or out-of-range numbers pass
 * through unchanged. SixteenDrivingParametersHHMM has the same members as strings, and nothing
 * here converts between the two.
 */
namespace TachoGraphApp.Models
{
	public class SixteenDrivingParameters
	{
		/// <summary>
		/// No unit is fixed by this class; the meaning of each number rests on the code that fills
		/// it.
		/// </summary>
		private long remainingCurrentDrivingTime;
		private long timeBeforeStartOfNextDrivingPeriod;
		private long durationOfNextDrivingPeriod;
		private long remainingCurrentDailyDrivingTime;
		private long remainingDrivingTimeOfCurrentWeek;
		private long remainingDurationOfCurrentBreakRest;
		private long remainingTimeTillNextRestBreak;
		private long durationOfNextRestBreak;
		private long remainingTimeTillNextDailyRestPeriod;
		private long durationOfNextDailyRestPeriod;
		private long remainingTimeTillNextWeeklyRestPeriod;
		private long durationOfNextWeeklyRestPeriod;
		private long openCompensationInTheLastWeek;
		private long openCompensationInTheWeekBeforeLast;
		private long openCompensationInTheSecondWeekBeforeLast;
		/// <summary>
		/// The only non-numeric member; the constructor creates it, and the setter accepts whatever
		/// replacement is assigned.
		/// </summary>
		private ExtendedAndReducedParameters extendedAndReducedParameters;

		/// <summary>
		/// The numeric assignments repeat the runtime's default of 0; the nested object is created
		/// here so that every new instance starts with its own.
		/// </summary>
		public SixteenDrivingParameters()
		{
			this.remainingCurrentDrivingTime = 0;
			this.timeBeforeStartOfNextDrivingPeriod = 0;
			this.durationOfNextDrivingPeriod = 0;
			this.remainingCurrentDailyDrivingTime = 0;
			this.remainingDrivingTimeOfCurrentWeek = 0;
			this.remainingDurationOfCurrentBreakRest = 0;
			this.remainingTimeTillNextRestBreak = 0;
			this.durationOfNextRestBreak = 0;
			this.remainingTimeTillNextDailyRestPeriod = 0;
			this.durationOfNextDailyRestPeriod = 0;
			this.remainingTimeTillNextWeeklyRestPeriod = 0;
			this.durationOfNextWeeklyRestPeriod = 0;
			this.openCompensationInTheLastWeek = 0;
			this.openCompensationInTheWeekBeforeLast = 0;
			this.openCompensationInTheSecondWeekBeforeLast = 0;
			this.extendedAndReducedParameters = new ExtendedAndReducedParameters();
		}

		/// <summary>
		/// Properties are virtual, so a subclass may override any accessor; the base versions only
		/// read or write the backing field.
		/// </summary>
		public virtual long RemainingTimeTillNextDailyRestPeriod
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
		public virtual long DurationOfNextDailyRestPeriod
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
		public virtual long RemainingTimeTillNextWeeklyRestPeriod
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
		public virtual long DurationOfNextWeeklyRestPeriod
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
		/// The three compensation values are independent slots; nothing here sums them, orders them
		/// or shifts them from one week to the next.
		/// </summary>
		public virtual long OpenCompensationInTheLastWeek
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
		public virtual long OpenCompensationInTheWeekBeforeLast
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
		public virtual long OpenCompensationInTheSecondWeekBeforeLast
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
		/// Setting this replaces the object the constructor created for this instance.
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
		/// Returned as stored, with no clamping at zero when a remaining time runs out.
		/// </summary>
		public virtual long RemainingCurrentDrivingTime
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
		public virtual long TimeBeforeStartOfNextDrivingPeriod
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
		public virtual long DurationOfNextDrivingPeriod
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
		public virtual long RemainingCurrentDailyDrivingTime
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
		public virtual long RemainingDrivingTimeOfCurrentWeek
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
		public virtual long RemainingDurationOfCurrentBreakRest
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
		/// <summary>
		/// Like every numeric property, a value of 0 cannot be told apart from one that was never
		/// assigned.
		/// </summary>
		public virtual long RemainingTimeTillNextRestBreak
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
		/// Adding a member here means adding a field, its zero start in the constructor and a
		/// property, plus the matching string member in SixteenDrivingParametersHHMM if both shapes
		/// are to stay alike.
		/// </summary>
		public virtual long DurationOfNextRestBreak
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
