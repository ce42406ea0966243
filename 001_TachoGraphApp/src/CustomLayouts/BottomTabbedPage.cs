/*
 * TabbedPage subclass that adds nothing. Only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    public class BottomTabbedPage : TabbedPage
    {
        public BottomTabbedPage()
        { }
    }
}
