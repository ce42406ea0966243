/*
 * Sweep direction for a radial arc indicator, preserved from linker stripping.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.GraphUserControls
{
    [Preserve(AllMembers = true)]
    public enum RadialArcIndicatorDirection
    {
        Clockwise,
        AntiClockwise
    }
}
