/*
 * Clips every child of a GridRoundedCorner to a rounded rectangle covering the renderer's full
 * size. When BorderWidth is positive, it also strokes that outline in BorderColor on top of the
 * child. The radius comes from RoundedCornerRadius, or from half the shorter side when MakeCircle
 * is set, and is then doubled. The grid's padding is forced to zero on every child draw. If
 * clipping throws, the message goes to the console and the child is drawn unclipped.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Thickness = Xamarin.Forms.Thickness;
using View = Xamarin.Forms.View;
[assembly: Xamarin.Forms.ExportRenderer(typeof(GridRoundedCorner), typeof(GridRoundedCornerRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    
    /// <summary>
    /// Preserve keeps all members from being stripped by the Xamarin linker.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class GridRoundedCornerRenderer : ViewRenderer
    {
        
        public GridRoundedCornerRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
        }

        protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            if (Element == null)
            {
                return false;
            }

            var grid = (GridRoundedCorner) Element; 
            SetClipChildren(true);
            grid.Padding = new Thickness(0, 0, 0, 0);
            var cornerRadius = (int)grid.RoundedCornerRadius;
            if (grid.MakeCircle)
            {
                // Uses integer pixels: a 201 by 100 view gives 100 / 2 = 50, which becomes 100
                // after the doubling below.
                cornerRadius = Math.Min(Width, Height) / 2;
            }

            cornerRadius = cornerRadius * 2;
            try
            {
                using (Path path = new Path())
                {
                    // The eight values are the x and y radii of the four corners, all equal here.
                    path.AddRoundRect(new RectF(0, 0, Width, Height),
                        new float[] {cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius}, Path.Direction.Ccw);
                    // Save and Restore limit the clip to this child, so the border drawn
                    // afterwards is not clipped.
                    canvas.Save();
                    canvas.ClipPath(path);
                    bool result = base.DrawChild(canvas, child, drawingTime);
                    canvas.Restore();
                    // DrawChild runs once per child, so the border is stroked again after each
                    // child is drawn.
                    if (grid.BorderWidth > 0)
                    {
                        using (var paint = new Paint {AntiAlias = true, StrokeWidth = (float)grid.BorderWidth})
                        {
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.Color = grid.BorderColor.ToAndroid();
                            canvas.DrawPath(path, paint);
                        }
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }

            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
