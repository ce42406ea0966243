// Grid whose children are clipped to rounded corners (or a circle with MakeCircle) with an
// optional border; the Android GridRoundedCornerRenderer does the clipping and draws the border.
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    /// <summary>
    /// The grid only holds these values; none of the properties has a change callback in this
    /// class, so any effect comes from the platform drawing.
    /// </summary>
    public class GridRoundedCorner : Grid
    {
        /// <summary>
        /// The default of 0 leaves the corners square.
        /// </summary>
        public static readonly BindableProperty RoundedCornerRadiusProperty = BindableProperty.Create(nameof(RoundedCornerRadius), typeof(double), typeof(GridRoundedCorner), 0d);
        /// <summary>
        /// When set, it asks for a circle rather than corners rounded by RoundedCornerRadius.
        /// </summary>
        public static readonly BindableProperty MakeCircleProperty = BindableProperty.Create(nameof(MakeCircle), typeof(bool), typeof(GridRoundedCorner), false);
        /// <summary>
        /// The default is transparent, so no border shows.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(GridRoundedCorner), Color.Transparent);
        /// <summary>
        /// The default width is 0. Both this and BorderColor must be set before a border becomes
        /// visible.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(GridRoundedCorner), 0d);

        public double RoundedCornerRadius
        {
            get => (double)GetValue(RoundedCornerRadiusProperty);
            set => SetValue(RoundedCornerRadiusProperty, value);
        }

        public bool MakeCircle
        {
            get => (bool)GetValue(MakeCircleProperty);
            set => SetValue(MakeCircleProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}
