// Multi-line editor with a rounded border; the Android EditorRendererDroid draws the border from
// BorderColor, BorderWidth (pixels) and CornerRadius (dp).
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    /// <summary>
    /// The class only stores these values; the editor's own layout and text handling are unchanged.
    /// </summary>
    public class CustomEditor : Editor
    {
        /// <summary>
        /// The default is a gray border one unit wide.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEditor), Color.Gray);
        /// <summary>
        /// This is a whole number, unlike CornerRadius.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomEditor), 1);
        /// <summary>
        /// A radius of 0 gives square corners.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomEditor), 0d);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
