/*
 * Renders a GridLongPress as a plain view and raises the element's long-press event when the
 * renderer's native view is long-clicked. The event handlers are added on the first attach and
 * removed on detach. Generic motion events are passed to a GestureDetector with long press
 * enabled. Exceptions in the constructor and handlers are swallowed without logging.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Grid = Xamarin.Forms.Grid;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.TouchEffect.GridLongPress), typeof(TachoGraphApp.Droid.TouchEffect.DroidGridLongPress))]
namespace TachoGraphApp.Droid.TouchEffect
{
    public class DroidGridLongPress : ViewRenderer
    {
        /// <summary>
        /// The listener has only the default SimpleOnGestureListener behaviour, so the detector
        /// raises nothing on the element.
        /// </summary>
        private readonly GestureDetector.SimpleOnGestureListener _listener;
        private readonly GestureDetector _detector;

        // Use these constructors when running on Android with an Activity
        public DroidGridLongPress(Context context) : base(context)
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

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            try
            {
                // Detach and first attach are handled separately. When one element replaces
                // another, neither branch runs, so the single subscription is kept.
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

        private void HandleLongClick(object sender, LongClickEventArgs e)
        {
            try
            {
                // Reads the element at the moment of the long click. A failed cast is swallowed,
                // and then no event fires.
                var gridLongPress = (CustomLayouts.TouchEffect.GridLongPress)Element;
                gridLongPress.InvokeLongPressedEvent();
            }
            catch (Exception)
            {

            }
        }

        private void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            try
            {
                // Skipped when the detector could not be built in the constructor.
                if (_detector != null)
                    _detector.OnTouchEvent(e.Event);
            }
            catch (Exception)
            {

            }
        }
    }
}
