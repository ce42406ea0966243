/*
 * Draws calendar cell text over a solid colour. TextDrawable paints its ColorDrawable background
 * first, then places Pattern.Text inside its Bounds using bit flags read from Pattern.TextAlign.
 * Calendar.Init has an empty body. Pattern and its Text must be set before the first draw, because
 * Draw reads them with no null check.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Java.Lang;
using TachoGraphApp.Droid;

namespace TachoGraphApp.Droid
{
    public static class Calendar
    {
        public static void Init()
        {
        }
    }

    public class TextDrawable : ColorDrawable
    {
        private Paint paint;

        public TachoGraphApp.Calendar.Pattern Pattern { get; set; }

        public TextDrawable(global::Android.Graphics.Color color) : base(color)
        {
            paint = new Paint
            {
                AntiAlias = true
            };
            paint.SetStyle(Paint.Style.Fill);
            paint.TextAlign = Paint.Align.Left;
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            paint.Color = Pattern.TextColor.ToAndroid();
            // The size is in sp and is scaled by the display metrics; a TextSize of zero or less
            // falls back to 12 sp.
            paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, Pattern.TextSize > 0
                    ? Pattern.TextSize : 12, Forms.Context.Resources.DisplayMetrics);

            var bounds = new Android.Graphics.Rect();
            paint.GetTextBounds(Pattern.Text, 0, Pattern.Text.Length, bounds);
            var hAlignBitMask = (int)Pattern.TextAlign;
            var x = Bounds.Left;
            // Bit 2 centres horizontally and bit 4 right-aligns; with neither bit set the text
            // stays left, and bit 2 wins when both are set.
            if ((hAlignBitMask & 2) == 2)
            {
                x = Bounds.CenterX() - System.Math.Abs(bounds.CenterX());
            }
            else if ((hAlignBitMask & 4) == 4)
            {
                x = Bounds.Right - bounds.Width();
            }
            // GetTextBounds measures from the baseline, so Top is usually negative; with
            // Bounds.Top 100 and a text top of -20, the baseline lands at 120 and the glyphs touch
            // the top edge.
            var y = Bounds.Top + System.Math.Abs(bounds.Top);
            var vAlignBitmask = (int)Pattern.TextAlign;
            // Bit 16 centres vertically and bit 32 aligns to the bottom; otherwise the top
            // placement above is kept.
            if ((vAlignBitmask & 16) == 16)
            {
                y = Bounds.CenterY() + System.Math.Abs(bounds.CenterY());
            }
            else if ((vAlignBitmask & 32) == 32)
            {
                y = Bounds.Bottom - System.Math.Abs(bounds.Bottom);
            }
            canvas.DrawText(Pattern.Text.ToCharArray(), 0, Pattern.Text.Length, x, y, paint);
        }
    }
}
