/*
 * Describes one drawn pattern: width and height as percentages, a fill colour, and text with its
 * colour, size and alignment.
 */
namespace TachoGraphApp.Calendar
{
    using Xamarin.Forms;

    /// <summary>
    /// Pattern.
    /// </summary>
    public struct Pattern
    {
        public float WidthPercent;
        public float HightPercent;
        public Color Color;
        public string Text;
        public Color TextColor;
        public float TextSize;
        public TextAlign TextAlign;
    }

}
