/*
 * Pairs a parts status text with a visibility flag for display.
 */
namespace TachoGraphApp.Models
{
    public class VehicleDataModel
    {
        public string PartsStatus { get; set; }

        public bool IsVisible { get; set; }
    }
}
