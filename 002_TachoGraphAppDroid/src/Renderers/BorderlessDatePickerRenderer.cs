/*
 * Strips a date picker's native background and sets all of its margins and padding to zero, so
 * that only the date text is drawn. This runs once, when the renderer first receives an element.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.BorderlessDatePicker), typeof(TachoGraphApp.Droid.Renderers.BorderlessDatePickerRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    public class BorderlessDatePickerRenderer : DatePickerRenderer
    {
        public BorderlessDatePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // Runs only on first attach (no old element) and only once the native control exists.
            if (e.OldElement == null && Control != null)
            {
                Control.Background = null;

                // Copies the control's current layout params so its width and height are kept and
                // only the margins change. The same object is then given to both the renderer and
                // the control.
                var layoutParams = new MarginLayoutParams(Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);
                LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;
                Control.SetPadding(0, 0, 0, 0);
                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
