/*
 * Shrinks the font of a one-line Android TextView so that its text fits the view's inner width, as
 * a Xamarin.Forms effect. OnAttached forces a single line, creates a scratch Paint, sizes the text
 * once and then hooks LayoutChange so every new layout sizes it again. OnDetached removes that
 * hook. The size is found by a binary search between 16 and 200 px that measures the text with a
 * copy of the label's own paint.
 */
using System;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(TachoGraphApp.Droid.Effect.DTCOFontEffect), "DTCOFontEffect")]
namespace TachoGraphApp.Droid.Effect
{
    public class DTCOFontEffect : PlatformEffect
    {
        const double LINE_HEIGHT = 1.3;
        /// <summary>
        /// Used as the stopping gap of the size search, in pixels: the search ends once its bounds
        /// are within half a pixel.
        /// </summary>
        const double CHAR_WIDTH = 0.5;

        /// <summary>
        /// A scratch copy of the label's paint, so trial sizes never change the paint the label
        /// draws with.
        /// </summary>
        Paint textPaint;

        protected override void OnAttached()
        {
            try
            {
                if (Control == null || Element == null)
                    return;

                if (Control is TextView)
                {
                    (Control as TextView)?.SetLines(1);
                    (Control as TextView)?.SetMaxLines(1);
                    textPaint = new Paint();

                    // Before the first layout Width is 0, so every measurement is >= the available
                    // width. In that case hi falls to lo and the text gets the 16 px floor until
                    // the layout handler runs again.
                    ResizeText();
                    (Control as TextView).LayoutChange += LayoutChangeHandler;
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        void LayoutChangeHandler(object sender, Android.Views.View.LayoutChangeEventArgs e)
        {
            ResizeText();
        }

        void ResizeText()
        {
            if (Control is TextView)
            {
                var hi = 200f;
                var lo = 16f;
                var threshold = CHAR_WIDTH;
                var tv = Control as TextView;
                var text = tv.Text;

                float availableWidth = tv.Width - tv.PaddingLeft - tv.PaddingRight;

                textPaint.Set(tv.Paint);   // setup a Paint object like the one in the label

                // lo always holds a size whose text measured narrower than the space, and hi a
                // size that did not. The gap of 184 halves on each pass: 92, 46, 23, 11.5, 5.75,
                // 2.875, 1.44, 0.72, 0.36, which is nine measurements. If even 16 px is too wide,
                // lo never moves and 16 stays.
                while (hi - lo > threshold)
                {
                    var size = (hi + lo) / 2;
                    textPaint.TextSize = size;
                    if (textPaint.MeasureText(text) >= availableWidth)
                        hi = size;   // then labelwidth is too small
                    else
                        lo = size;  // not too small
                }
                // The unit is Px because Paint.TextSize and MeasureText work in pixels, not scaled
                // sp.
                tv.SetTextSize(Android.Util.ComplexUnitType.Px, lo);   // set the label to fit
                tv.Invalidate();
                tv.PostInvalidate();
            }
        }

        protected override void OnDetached()
        {
            if (Control is TextView)
                (Control as TextView).LayoutChange -= LayoutChangeHandler;
        }
    }
}
