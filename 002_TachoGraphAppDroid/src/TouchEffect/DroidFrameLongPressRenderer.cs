/*
 * Renders a FrameLongPress frame and raises that element's long-press event when the native view
 * is long-clicked. Generic motion events are also fed to a GestureDetector with long press turned
 * on. Both subscriptions are added when the first element attaches and removed when the element
 * goes away. Every exception in this renderer is caught and dropped without logging.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Frame = Xamarin.Forms.Frame;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.TouchEffect.FrameLongPress), typeof(TachoGraphApp.Droid.TouchEffect.DroidFrameLongPressRenderer))]
namespace TachoGraphApp.Droid.TouchEffect
{
    public class DroidFrameLongPressRenderer : FrameRenderer
    {
        /// <summary>
        /// The listener has only SimpleOnGestureListener's default callbacks. The element's event
        /// is raised by the LongClick handler, not by the detector.
        /// </summary>
        private readonly GestureDetector.SimpleOnGestureListener _listener;
        private readonly GestureDetector _detector;

        // Use these constructors when running on Android with an Activity
        public DroidFrameLongPressRenderer(Context context) : base(context)
        {
            try
            {
                _listener = new GestureDetector.SimpleOnGestureListener();
                _detector = new GestureDetector(context, _listener) { IsLongpressEnabled = true };
            }
            catch (Exception)
            {

            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            try
            {
                // When one element replaces another, neither branch runs, so a single subscription
                // stays in place and is never doubled.
                if (e.NewElement == null)
                {
                    // Disconnect the handler as the Element has changed
                    GenericMotion -= HandleGenericMotion;
                    LongClick -= HandleLongClick;
                }
                if (e.OldElement == null)
                {
                    // subscribe to events
                    GenericMotion += HandleGenericMotion;
                    LongClick += HandleLongClick;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Casts the current Element at event time. If it is not a FrameLongPress, the exception is
        /// dropped and no event is raised.
        /// </summary>
        private void HandleLongClick(object sender, LongClickEventArgs e)
        {
            try
            {
                CustomLayouts.TouchEffect.FrameLongPress frameLongPress = (CustomLayouts.TouchEffect.FrameLongPress)Element;
                frameLongPress.InvokeLongPressedEvent();
            }
            catch (Exception)
            {

            }
        }

        private void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            try
            {

                // _detector is null if construction threw, in which case motion events are
                // ignored.
                if (_detector != null)
                    _detector.OnTouchEvent(e.Event);
            }
            catch (Exception)
            {

            }
        }
    }
}
