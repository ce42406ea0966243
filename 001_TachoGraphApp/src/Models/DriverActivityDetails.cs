using System;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// One activity span within a day. The minute values are numeric, and StartTime and EndTime are
    /// display strings that are set separately.
    /// </summary>
    public class DriverActivityDetails
    {
        /// <summary>
        /// Gets or sets the state of the card.
        /// </summary>
        /// <value>The state of the card.</value>
        public string CardStatus { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public double StartTimeInMins { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public string StartTime { get; set; } = "00:00";

        /// <summary>
        /// Gets or sets the end minute.
        /// </summary>
        /// <value>The end minute.</value>
        public double EndTimeInMins { get; set; }

        /// <summary>
        /// The defaults cover a whole day, "00:00" to "23:59", until real times are assigned.
        /// </summary>
        public string EndTime { get; set; } = "23:59";

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public string Duration { get; set; }

        /// <summary>
        /// Gets or sets the state of the driver.
        /// </summary>
        /// <value>The state of the driver.</value>
        public string DriverStatus { get; set; }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>The image source.</value>
        public string ImageSource { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the type of the activity.
        /// </summary>
        /// <value>The type of the activity.</value>
        public int ActivityType { get; set; }

        /// <summary>
        /// Used for logging. ActivityType is not part of the output.
        /// </summary>
        public override string ToString()
        {
            return "" + string.Format("CardStatus: {0}, Date: {1}, StartTime(Mins): {2}, StartTime: {3}, EndTime(Mins): {4}, EndTime: {5},", CardStatus, Date, StartTimeInMins, StartTime, EndTimeInMins, EndTime) + "Duration: " + Duration + ", Status: " + DriverStatus + ", ImageSource: " + ImageSource + "";
        }
    }
}
