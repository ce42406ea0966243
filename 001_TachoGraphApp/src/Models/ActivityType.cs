/*
 * Activity codes with explicit values, declared out of numeric order: Rest 0 through Driving 3,
 * Unknown 4 and NA -1.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public enum ActivityType: int
    {
        Driving = 3,
        Rest = 0,
        Available = 1,
        Working = 2,
        Unknown = 4,
        NA = -1
    }
}
