using System;

namespace TachoGraphApp.Calendar
{
    /// <summary>
    /// EventArgs class carrying a selected date.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
        /// <summary>
        /// Originating date.
        /// </summary>
        public DateTime DateTime
        {
            // Holds the date the raiser assigns, time part included.
            get;
            set;
        }
    }
}
