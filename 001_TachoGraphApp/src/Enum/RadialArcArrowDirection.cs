/*
 * Arrow direction for a radial arc: Clockwise 0, AntiClockwise 1.
 */
namespace TachoGraphApp.Enum
{
    public enum RadialArcArrowDirection
    {
        Clockwise,
        AntiClockwise
    }
}
