/*
 * Each value is the sum of a horizontal bit (1 left, 2 center, 4 right) and a vertical bit (8 top,
 * 16 center, 32 bottom).
 */
namespace TachoGraphApp.Calendar
{
    /// <summary>
    /// Text align.
    /// </summary>
    public enum TextAlign
    {
        LeftTop = 9,
        LeftCenter = 17,
        LeftBottom = 33,
        CenterTop = 10,
        Middle = 18,
        CenterBottom = 34,
        RightTop = 12,
        RightCenter = 20,
        RightBottom = 36
    }

}
