namespace TachoGraphApp.Models
{
    /// <summary>
    /// Per-day details shown on the calendar. The date is held as preformatted text, not as a
    /// DateTime, so it cannot be compared or sorted by date.
    /// </summary>
    public class CalendarDataDetails
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is driverCard found.
        /// </summary>
        /// <value><c>true</c> if this instance is driverCard found; otherwise, <c>false</c>.</value>
        public bool IsDriverCardFound { get; set;}

        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        /// <value>The date time.</value>
       public string  DateTime { get; set; }

        /// <summary>
        /// Gets or sets the card number.
        /// </summary>
        /// <value>The card number.</value>
       public string CardNumber  { get; set;}

        /// <summary>
        /// Gets or sets the driver status.
        /// </summary>
        /// <value>The driver status.</value>
       public string DriverStatus { get; set; }

        /// <summary>
        /// Gets or sets the name of the driver.
        /// </summary>
        /// <value>The name of the driver.</value>
       public string DriverName { get; set; }

        /// <summary>
        /// Gets or sets the vrn.
        /// </summary>
        /// <value>The vrn.</value>
       public string Vrn { get; set; }

    }
}
