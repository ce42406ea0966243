/*
 * Contract for a loading popup: initialise it with an optional PopupPage, then show it, hide it
 * and query whether it is showing.
 */
using Rg.Plugins.Popup.Pages;

namespace TachoGraphApp.DependencyInterfaces
{
    public interface ILodingPageService
    {
        void InitLoadingPage(PopupPage loadingIndicatorPage = null);
        void ShowLoadingPage();        

        void HideLoadingPage();

        bool IsShowing();
    }
}
