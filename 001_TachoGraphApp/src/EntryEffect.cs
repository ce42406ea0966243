/*
 * Defines a routing effect for entries and its attached bindable properties: border colour,
 * whether a border is shown, corner radius and border width. Values are attached to each Entry and
 * read by the platform effect registered under TachoGraphApp.EntryEffect through the static
 * accessors. The structure matches the editor effect, but both the effect ID and the declaring
 * type differ.
 */
using Xamarin.Forms;

namespace TachoGraphApp
{
    /// <summary>
    /// Values are not held on the effect instance; they come from the attached properties on the
    /// control.
    /// </summary>
    public class EntryEffect : RoutingEffect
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
        /// This string has to match the resolution group name and the effect name exported by each
        /// platform project.
        /// </summary>
        public EntryEffect() : base("TachoGraphApp.EntryEffect")
        {

        }
    }

    //attached property effectcolor
    public static class EntryEffectProperties
    {

        /// <summary>
        /// Declared with EntryEffect as its owner; when the element has no value, DarkGray is
        /// returned.
        /// </summary>
        public static BindableProperty BorderColorProperty = BindableProperty.CreateAttached("BorderColor",
                                                                                                    typeof(Color),
                                                                                                    typeof(EntryEffect),
                                                                                                    Color.DarkGray);

        public static Color GetBorderColor(BindableObject element)
        {
            // GetValue returns the element's own value, or the default when none was set.
            return (Color)element.GetValue(BorderColorProperty);
        }

        public static void SetBorderColor(BindableObject element, Color value)
        {
            element.SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// The attached name is "HasBorder", while the field is spelled HasBroderProperty; the
        /// default of false means entries show no border until this is set.
        /// </summary>
        public static BindableProperty HasBroderProperty = BindableProperty.CreateAttached("HasBorder",
                                                                                                    typeof(bool),
                                                                                                    typeof(EntryEffect),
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
        /// The default radius is 5f; values must be floats to pass the type check.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius",
                                                                                                    typeof(float),
                                                                                                    typeof(EntryEffect),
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
        /// The default width is 1; the property holds an int, so a fractional width is not
        /// possible.
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.CreateAttached("BorderWidth",
                                                                                                typeof(int),
                                                                                                typeof(EntryEffect),
                                                                                                1);
        public static int GetBorderWidth(BindableObject element)
        {
            // SetValue checks the value against the int type before storing it on the element.
            return (int)element.GetValue(BorderWidthProperty);
        }

        public static void SetBorderWidth(BindableObject element, int value)
        {
            element.SetValue(BorderWidthProperty, value);
        }
        
    }
}
