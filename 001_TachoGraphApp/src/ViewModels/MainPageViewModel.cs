/*
 * View model for the main page; its constructor builds the menus through CreateMenus, and both
 * fetch hooks do nothing.
 */
using Xamarin.Forms.Internals;
namespace TachoGraphApp.ViewModels
{
    [Preserve(AllMembers = true)]
    public class MainPageViewModel : BaseViewModel
    {
        public MainPageViewModel()
        {
            CreateMenus();
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
