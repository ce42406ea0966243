/*
 * Adds a LongPressed event to Frame, raised only when a caller invokes InvokeLongPressedEvent,
 * with the frame as sender.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts.TouchEffect
{
    public class FrameLongPress : Frame
    {
        public delegate void LongPress(object sender);
        public event LongPress LongPressed;

        public void InvokeLongPressedEvent()
        {           
            LongPressed?.Invoke(this);
        }
    }
}
