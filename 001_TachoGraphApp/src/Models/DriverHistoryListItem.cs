using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A history row for a driver, with preformatted time text.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DriverHistoryListItem
    {

        /// <summary>
        /// Gets or sets the images.
        /// </summary>
        /// <value>The images.</value>
        public string Images { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        /// <value>The time.</value>
        public string Time { get; set; }
    }
}
