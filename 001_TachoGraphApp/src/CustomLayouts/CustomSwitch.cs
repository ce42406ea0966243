/*
 * Defines a Xamarin.Forms Switch subclass with four bindable styling values: an on color, a thumb
 * color, an off-state thumb color and a track thickness. Each CLR property only reads or writes
 * its static BindableProperty through GetValue and SetValue, so values set in XAML, in styles or
 * by bindings all land in the same store. The class draws nothing with these values; it only holds
 * them for whatever renders the switch.
 */
namespace TachoGraphApp.CustomLayouts
{
    public class CustomSwitch : Xamarin.Forms.Switch
    {
        public Xamarin.Forms.Color SwitchOnColor
        {
            get => (Xamarin.Forms.Color)GetValue(SwitchOnColorProperty);
            set
            {
                SetValue(SwitchOnColorProperty, value);
            }
        }

        public Xamarin.Forms.Color SwitchThumbColor
        {
            get => (Xamarin.Forms.Color)GetValue(SwitchThumbColorProperty);
            set
            {
                SetValue(SwitchThumbColorProperty, value);
            }
        }

        public Xamarin.Forms.Color SwitchOffThumbColor
        {
            get => (Xamarin.Forms.Color)GetValue(SwitchOffThumbColorProperty);
            set
            {
                SetValue(SwitchOffThumbColorProperty, value);
            }
        }

        public Xamarin.Forms.Thickness TrackThickness
        {
            get => (Xamarin.Forms.Thickness)GetValue(TrackThicknessProperty);
            set
            {
                SetValue(TrackThicknessProperty, value);
            }
        }

        /// <summary>
        /// The three colors default to Color.Default, so an unset color stays distinguishable from
        /// a chosen one; TrackThickness gives no default, so it starts as a zero Thickness.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty SwitchOnColorProperty = Xamarin.Forms.BindableProperty.Create(nameof(SwitchOnColor), typeof(Xamarin.Forms.Color), typeof(CustomSwitch), Xamarin.Forms.Color.Default);
        public static readonly Xamarin.Forms.BindableProperty SwitchThumbColorProperty = Xamarin.Forms.BindableProperty.Create(nameof(SwitchThumbColor), typeof(Xamarin.Forms.Color), typeof(CustomSwitch), Xamarin.Forms.Color.Default);
        public static readonly Xamarin.Forms.BindableProperty SwitchOffThumbColorProperty = Xamarin.Forms.BindableProperty.Create(nameof(SwitchOffThumbColor), typeof(Xamarin.Forms.Color), typeof(CustomSwitch), Xamarin.Forms.Color.Default);
        public static readonly Xamarin.Forms.BindableProperty TrackThicknessProperty = Xamarin.Forms.BindableProperty.Create(nameof(TrackThickness), typeof(Xamarin.Forms.Thickness), typeof(CustomSwitch));
        public CustomSwitch() { }
    }
}
