using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A region code paired with a display name. Preserve keeps its members from being removed by
    /// the linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class RegionNames
    {

        /// <summary>
        /// Gets or sets the region code.
        /// </summary>
        /// <value>The region code.</value>
        public string RegionCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the region.
        /// </summary>
        /// <value>The name of the region.</value>
        public string RegionName { get; set; }

    }
}
