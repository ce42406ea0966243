/*
 * Lets a scroll view inside another scrolling parent keep or release touch gestures. On touch down
 * it asks the parent not to intercept, so the drag starts here. On each move it may hand the
 * gesture back, depending on the drag's direction. On touch up it always releases. Every event
 * still reaches the base scroll handling.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.Core.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.NestedSrcollView), typeof(TachoGraphApp.Droid.Renderers.NestedScrollViewRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    public class NestedScrollViewRenderer : ScrollViewRenderer
    {
        float StartX;
        float StartY;

        /// <summary>
        /// Multiplying both sides by -1 reverses the comparison. Example: with dx 30 and dy 10, -30
        /// &lt; -10 is true, so a mostly horizontal drag is handed to the parent and a mostly
        /// vertical one stays here. With 1, the reverse would apply.
        /// </summary>
        int IsHorizontal = -1;

        public NestedScrollViewRenderer(Context context) : base(context)
        {
        }


        public override bool DispatchTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    {
                        // Raw coordinates are screen-based, so they do not move as this view
                        // scrolls.
                        StartX = e.RawX;
                        StartY = e.RawY;
                        Parent.RequestDisallowInterceptTouchEvent(true);
                        break;
                    }

                case MotionEventActions.Move:
                    {
                        if (IsHorizontal * Math.Abs(StartX - e.RawX) < IsHorizontal * Math.Abs(StartY - e.RawY))
                        {
                            Parent.RequestDisallowInterceptTouchEvent(false);
                        }
                        break;
                    }

                // Releases the parent on lift so that the next gesture starts without the block.
                case MotionEventActions.Up:
                    {
                        Parent.RequestDisallowInterceptTouchEvent(false);
                        break;
                    }
            }
            return base.DispatchTouchEvent(e);
        }
    }
}
