/*
 * Tints a switch's track and thumb with the colors defined on CustomSwitch. This happens when the
 * first element is attached and again whenever IsToggled changes. When on, both track and thumb
 * are tinted. When off, the track's tint is cleared and the thumb takes the off color.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CustomSwitch = TachoGraphApp.CustomLayouts.CustomSwitch;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.CustomSwitch), typeof(TachoGraphApp.Droid.Renderers.CustomSwitchRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    public class CustomSwitchRenderer : SwitchRenderer
    {
        /// <summary>
        /// The typed element stored in OnElementChanged. UpdateSwitchColor reads every color from
        /// it, so it must be set before the first update.
        /// </summary>
        CustomSwitch view;

        public CustomSwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);

            // Only the first attach of a non-null element sets view and applies colors. Later
            // element changes return here.
            if (e.OldElement != null || e.NewElement == null)
            {
                return;
            }

            view = (CustomSwitch)Element;

            if (Control != null)
            {
                UpdateSwitchColor();
            }
        }

        private void UpdateSwitchColor()
        {
            if (Element.IsToggled)
            {
                // SrcAtop paints the color over the drawable's existing pixels, keeping its shape
                // and transparency.
                Control.TrackDrawable.SetColorFilter(view.SwitchOnColor.ToAndroid(),
                                                        PorterDuff.Mode.SrcAtop);
                Control.ThumbDrawable.SetColorFilter(view.SwitchThumbColor.ToAndroid(),
                                                        PorterDuff.Mode.SrcAtop);
            }
            else
            {
                // Clearing the filter returns the track to the platform's own off look, while the
                // thumb is still tinted.
                Control.TrackDrawable.ClearColorFilter();
                Control.ThumbDrawable.SetColorFilter(view.SwitchOffThumbColor.ToAndroid(),
                                                        PorterDuff.Mode.SrcAtop);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Compared by name, so only a change to IsToggled recolors the switch.
            if (e.PropertyName == "IsToggled" && Control != null)
            {
                UpdateSwitchColor();
            }
        }
    }
}
