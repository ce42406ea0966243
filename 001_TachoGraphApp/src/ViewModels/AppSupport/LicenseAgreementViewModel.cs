/*
 * Handles the license screen's accept button, which flips the stored licence-agreed flag, forces
 * the connection type to offline and opens the main screen.
 */
using System.Windows.Input;
using TachoGraphApp.Enum;
using TachoGraphApp.Utilities;
using TachoGraphApp.Views;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.AppSupport
{
    public class LicenseAgreementViewModel : BaseViewModel
    {
        public ICommand AcceptContinueCommand { get; set; }

        public LicenseAgreementViewModel()
        {
            this.AcceptContinueCommand = new Command(delegate ()
            {
                PreferencesUtil.IsLicenceAgreed = !PreferencesUtil.IsLicenceAgreed;
                PreferencesUtil.AppConnectionType = ConnectionType.OFFLINE;
                // Replacing MainPage with a new NavigationPage drops the license page from the
                // stack, so back navigation cannot return to it.
                Application.Current.MainPage = new NavigationPage(new MainPage());
            });
        }

        public override void StartFetching()
        {
        }

        public override void StopFetching()
        {
        }
    }
}
