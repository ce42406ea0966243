/*
 * Defines a routing effect for editors together with attached bindable properties for border
 * colour, border presence, corner radius and border width. XAML or code sets these properties on
 * the control, and the platform effect registered as TachoGraphApp.EditorEffect can read them
 * through the static getters. Each property value is stored on the element it is attached to, so
 * every editor keeps its own settings.
 */
using Xamarin.Forms;

namespace TachoGraphApp
{
    /// <summary>
    /// The effect's own properties have private setters; per-control values come from
    /// EditorEffectProperties.
    /// </summary>
    public class EditorEffect : RoutingEffect
    {
        public Color BorderColor
        {
            get;
            private set;
        }

        public int BorderWidth
        {
            get;
            private set;
        }

        public bool HasBorder
        {
            get;
            private set;
        }

        public float CornerRadius
        {
            get;
            private set;
        }  

        /// <summary>
        /// Xamarin.Forms resolves this ID to a platform effect at runtime; if no platform registers
        /// that name, the effect has no visible result.
        /// </summary>
        public EditorEffect() : base("TachoGraphApp.EditorEffect")
        {

        }
    }
    /// <summary>
    /// Each attached property has a static Get and Set pair, which lets XAML use it through
    /// attached-property syntax.
    /// </summary>
    public static class EditorEffectProperties
    {
        
        /// <summary>
        /// Defaults to DarkGray when no colour is set on the element.
        /// </summary>
        public static BindableProperty BorderColorProperty = BindableProperty.CreateAttached("BorderColor",
                                                                                                    typeof(Color),
                                                                                                    typeof(EditorEffect),
                                                                                                    Color.DarkGray);

        public static Color GetBorderColor(BindableObject element)
        {
            // The cast is safe because the bindable property accepts only Color values, or the
            // DarkGray default.
            return (Color)element.GetValue(BorderColorProperty);
        }
        public static void SetBorderColor(BindableObject element, Color value)
        {
            element.SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// The XAML name is "HasBorder", although the field is named HasBroderProperty; the default
        /// is false, so no border is drawn unless one is asked for.
        /// </summary>
        public static BindableProperty HasBroderProperty = BindableProperty.CreateAttached("HasBorder",
                                                                                                    typeof(bool),
                                                                                                    typeof(EditorEffect),
                                                                                                    false);

        public static bool GetHasBorder(BindableObject element)
        {
            return (bool)element.GetValue(HasBroderProperty);
        }

        public static void SetHasBorder(BindableObject element, bool value)
        {
            element.SetValue(HasBroderProperty, value);
        }


        /// <summary>
        /// Float radius with a default of 5; a value must be a float, so an int literal assigned in
        /// code is rejected by the property's type check.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius",
                                                                                                    typeof(float),
                                                                                                    typeof(EditorEffect),
                                                                                                    5f);

        public static float GetCornerRadius(BindableObject element)
        {
            return (float)element.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(BindableObject element, float value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Integer width with a default of 1.
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.CreateAttached("BorderWidth",
                                                                                                typeof(int),
                                                                                                typeof(EditorEffect),
                                                                                                1);
        public static int GetBorderWidth(BindableObject element)
        {
            return (int)element.GetValue(BorderWidthProperty);
        }

        public static void SetBorderWidth(BindableObject element, int value)
        {
            element.SetValue(BorderWidthProperty, value);
        }
    }
}
