/*
 * Adds a LongPressed event to Grid, raised only when a caller invokes InvokeLongPressedEvent, with
 * the grid as sender.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts.TouchEffect
{
    public class GridLongPress : Grid
    {
        public delegate void LongPress(object sender);
        public event LongPress LongPressed;

        public void InvokeLongPressedEvent()
        {           
            LongPressed?.Invoke(this);
        }
    }
}
