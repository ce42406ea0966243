/*
 * DTCO version levels 2.0, 3.0 and 4.0, numbered 0 to 2.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities.DTCOUtilities
{
    [Preserve(AllMembers = true)]
    public enum DTCOVersions
    {
        DTCO_2_0,
        DTCO_3_0,
        DTCO_4_0
    }
}
