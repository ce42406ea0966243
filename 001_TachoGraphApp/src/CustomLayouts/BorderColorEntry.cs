/*
 * Entry subclass that adds nothing. Only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    public class BorderColorEntry : Entry
    {

        public BorderColorEntry()
        {
        }
    }
}
