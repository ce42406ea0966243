using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A simple row with an icon and a title for the remote control list.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class RemoteControlListItem
    { 

        /// <summary>
        /// Gets or sets the icons.
        /// </summary>
        /// <value>The icons.</value>
        public string Icons { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }
    }
}
