/*
 * Gives an Editor's native control a rounded background with a border, built from the border
 * colour, width and corner radius attached properties. It is applied once, when the effect
 * attaches. Detaching does nothing, so the drawable stays on the control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TachoGraphApp.Droid.Renderers;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;
using System;
using Android.Content.Res;
using TachoGraphApp.Droid;
using TachoGraphApp.Droid.Effects;

[assembly: ExportEffect(typeof(DroidEditorEffect), "EditorEffect")]
namespace TachoGraphApp.Droid.Effects
{
    /// <summary>
    /// The Editor custom effect used to override its default style on Android platform.
    /// </summary>
    public class DroidEditorEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                if (this.Element != null && this.Control != null )
                {
                    Xamarin.Forms.Color borderColor = EditorEffectProperties.GetBorderColor(this.Element);
                    // Width and radius reach GradientDrawable as raw pixels, not
                    // density-independent units, so a width of 2 means two physical pixels.
                    int borderWidth = EditorEffectProperties.GetBorderWidth(this.Element);
                    float cornerRadius = EditorEffectProperties.GetCornerRadius(this.Element);
                    GradientDrawable gd = new GradientDrawable();
                    gd.SetCornerRadius(cornerRadius);
                    gd.SetStroke(borderWidth, borderColor.ToAndroid());
                    Control.SetBackground(gd);
                }
           }
            catch (Exception ex)
            {

            }
        }

        protected override void OnDetached()
        {
            
        }
    }
   
}
