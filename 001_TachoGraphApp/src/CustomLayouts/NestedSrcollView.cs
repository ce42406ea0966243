/*
 * Declares a ScrollView subclass that adds no members or behavior.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    public class NestedSrcollView : ScrollView
    {
        public NestedSrcollView()
        {
        }
    }
}
