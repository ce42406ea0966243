/*
 * Gives a CustomEditor a rounded rectangle background built from its background color, border
 * width, border color and corner radius. It also sets 12 dp of left and right padding while
 * keeping the control's existing top and bottom padding.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Paint = Android.Graphics.Paint;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.CustomEditor), typeof(TachoGraphApp.Droid.Renderers.EditorRendererDroid))]
namespace TachoGraphApp.Droid.Renderers
{
    public class EditorRendererDroid : EditorRenderer
    {
        public EditorRendererDroid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var element = (CustomLayouts.CustomEditor)Element;

                var gd = new GradientDrawable();
                gd.SetShape(ShapeType.Rectangle);
                gd.SetColor(element.BackgroundColor.ToAndroid());
                // SetStroke takes whole pixels, and BorderWidth is passed without dp conversion,
                // unlike the corner radius.
                gd.SetStroke(element.BorderWidth, element.BorderColor.ToAndroid());
                gd.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(element.CornerRadius)));
                Control.SetBackground(gd);
            }
            // Outside the null check, so it runs on every element change.
            Control.SetPadding((int)DpToPixels(Context, Convert.ToSingle(12)), Control.PaddingTop, (int)DpToPixels(Context, Convert.ToSingle(12)), Control.PaddingBottom);
        }

        /// <summary>
        /// Converts density-independent pixels to pixels using the display's density. Example: at
        /// density 2.0, 12 dp becomes 24 px. The int casts above drop any fraction.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
