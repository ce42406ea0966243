/*
 * Platform contract that sets the status bar colour from a Xamarin.Forms Color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DependencyInterfaces
{
    [Preserve(AllMembers = true)]
    public interface IStatusBarStyleManager
    {
        void SetStatusBarColor(Color statusBarColor);
    }
    
}
