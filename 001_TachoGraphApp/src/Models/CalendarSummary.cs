using System;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// Daily totals for one calendar date. The units are whatever the code that fills these
    /// properties uses.
    /// </summary>
    public class CalendarSummary
    {
        /// <summary>
        /// Gets or sets the calendar date.
        /// </summary>
        /// <value>The calendar date.</value>
        public DateTime CalendarDate { get; set; }

        /// <summary>
        /// Gets or sets the total driving.
        /// </summary>
        /// <value>The total driving.</value>
        public int  Total_Driving { get; set; }

        /// <summary>
        /// Gets or sets the total reset.
        /// </summary>
        /// <value>The total reset.</value>
        public int Total_Rest { get; set; }

        /// <summary>
        /// Gets or sets the total active.
        /// </summary>
        /// <value>The total active.</value>
        public int Total_Active { get; set; }

        /// <summary>
        /// Gets or sets the total passive.
        /// </summary>
        /// <value>The total passive.</value>
        public int Total_Passive { get; set; }

        /// <summary>
        /// Gets or sets the total distance.
        /// </summary>
        /// <value>The total distance.</value>
        public int Total_Distance { get; set; }
    }
}
