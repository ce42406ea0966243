/*
 * Entry subclass with no added members, marked so its members are preserved.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.CustomLayouts
{
    [Preserve(AllMembers = true)]
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
