// Frame that keeps its height equal to its width (the dashboard menu tiles).
using Xamarin.Forms;

namespace TachoGraphApp.Utilities
{
    public class SquareFrame : Frame
    {
        public SquareFrame()
        {
            SizeChanged += (sender, e) =>
            {
                if (Width > 0 && HeightRequest != Width)
                    HeightRequest = Width;
            };
        }
    }
}
