/*
 * Replaces the Android renderer for every Xamarin.Forms SearchBar. After the normal native setup,
 * it clears the background drawable of a nested LinearLayout inside the native search control.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TachoGraphApp.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(BorderlessSearchBarRenderer))]

namespace TachoGraphApp.Droid
{
    [Preserve(AllMembers = true)]
    public class BorderlessSearchBarRenderer : SearchBarRenderer
    {
        public BorderlessSearchBarRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            // The layout is adjusted only when an element is attached with no previous element.
            if (e.OldElement == null)
            {
                // Walks fixed child indexes 0, then 2, then 1 of the native control's internal
                // layout, so this depends on that exact hierarchy. A different hierarchy makes an
                // as-cast return null.
                var parent = (((Control.GetChildAt(0) as LinearLayout).GetChildAt(2) as LinearLayout).GetChildAt(1) as LinearLayout);
                parent.Background = null;
                var view = parent.GetChildAt(0);
            }
        }
    }
}
