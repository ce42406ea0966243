/*
 * Declares the assembly-wide effect resolution group "TachoGraphApp", so this effect resolves as
 * "TachoGraphApp.EntryEffect" and the editor effect as "TachoGraphApp.EditorEffect". When attached
 * to an Entry whose native control is an EditText, it tints the control's background with the
 * attached border colour. It also maps the horizontal text alignment onto both the view's text
 * alignment and its gravity. Any other element is left untouched, and errors are swallowed.
 */
using System;
using Android.Content.Res;
using TachoGraphApp.Droid;
using TachoGraphApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Views;

[assembly: ResolutionGroupName("TachoGraphApp")]
[assembly: ExportEffect(typeof(DroidEntryEffect), "EntryEffect")]
namespace TachoGraphApp.Droid.Renderers
{
    /// <summary>
    /// The Entry custom effect used to override its default style on Android platform.
    /// </summary>
    public class DroidEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                //Get the Xamarin Entry
                Entry entry = (Element as Entry);
                //Get the droid control (EditText)
                EditText uiEntry = (Control as EditText);
                if (uiEntry != null && entry != null)
                {
                    //Get the border color
                    var borderColor = EntryEffectProperties.GetBorderColor(Element);
                    //Apply the color to the border
                    uiEntry.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(borderColor.ToHex()));

                    //Apply the horizontal alignment
                    var alignment = entry.HorizontalTextAlignment;
                    // Assigning Gravity replaces the whole value, so vertical gravity flags are
                    // cleared as well. Alignments other than the three listed leave both
                    // properties as they were.
                    switch (alignment)
                    {
                        case Xamarin.Forms.TextAlignment.Start:
                            uiEntry.TextAlignment = Android.Views.TextAlignment.TextStart;
                            uiEntry.Gravity = GravityFlags.Left;
                            break;
                        case Xamarin.Forms.TextAlignment.Center:
                            uiEntry.TextAlignment = Android.Views.TextAlignment.Center;
                            uiEntry.Gravity = GravityFlags.CenterHorizontal;
                            break;
                        case Xamarin.Forms.TextAlignment.End:
                            uiEntry.TextAlignment = Android.Views.TextAlignment.TextEnd;
                            uiEntry.Gravity = GravityFlags.Right;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
               
            }
        }

        /// <summary>
        /// Nothing is undone on detach, so the tint and alignment stay on the control.
        /// </summary>
        protected override void OnDetached()
        {

        }
    }
}
