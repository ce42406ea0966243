using System;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A place record from the card, marking either the beginning or the end of a period.
    /// </summary>
    public class PlaceRecord
    {
        /// <summary>
        /// Gets a value indicating whether this instance is begin.
        /// </summary>
        /// <value><c>true</c> if this instance is begin; otherwise, <c>false</c>.</value>
        public bool isBegin { get; set; }

        /// <summary>
        /// Gets or sets the name of the country.
        /// </summary>
        /// <value>The name of the country.</value>
        public string countryName { get; set; }

        /// <summary>
        /// Gets or sets the name of the region.
        /// </summary>
        /// <value>The name of the region.</value>
        public string regionName { get; set; }

        /// <summary>
        /// Gets or sets the entry time.
        /// </summary>
        /// <value>The entry time.</value>
        public long entryTime { get; set; }

        /// <summary>
        /// Gets the entry date.
        /// </summary>
        /// <value>The entry date.</value>
        public DateTime Entry_Date => DateTimeHelper.GetDateFromTicks(entryTime);
    }
}
