// Frame that raises SwipeTop when it is swiped upwards (the reminder popup is dismissed that way).
using System;
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts.TouchEffect
{
    public class GestureFrame : Frame
    {
        public event EventHandler SwipeTop;

        public GestureFrame()
        {
            var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
            swipe.Swiped += (sender, e) => SwipeTop?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(swipe);
        }
    }
}
