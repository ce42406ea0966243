/*
 * Plain data for one region: its code, hex code and display name.
 */
namespace TachoGraphApp.Models
{
    public class RegionListModel
    {
        public string RegionCode { get; set; }

        public string RegionHex { get; set; }

        public string  RegionName { get; set; }
    }
}
