using System;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// One entry of the side menu: the page it opens and how it is shown.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MasterPageItem
    {
        public MasterPages PageId { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public Type TargetType { get; set; }
    }
}
