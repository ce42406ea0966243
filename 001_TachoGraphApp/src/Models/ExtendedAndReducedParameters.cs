namespace TachoGraphApp.Models
{
    /// <summary>
    /// Counts of reduced rests and extended driving days, kept as display text. Both start empty,
    /// never null.
    /// </summary>
    public class ExtendedAndReducedParameters
    {
        /// <summary>
        /// Gets or sets the reduced rests.
        /// </summary>
        /// <value>The reduced rests.</value>
        public virtual string ReducedRests
        {
            get
            {
                return reducedRests;
            }
            set
            {
                reducedRests = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended driving days.
        /// </summary>
        /// <value>The extended driving days.</value>
        public virtual string ExtendedDrivingDays
        {
            get
            {
                return extendedDrivingDays;
            }
            set
            {
                extendedDrivingDays = value;
            }
        }

        //private variables
        private string extendedDrivingDays;
        private string reducedRests;

        public ExtendedAndReducedParameters()
        {
            extendedDrivingDays = string.Empty;
            reducedRests = string.Empty;
        }
    }
}
