/*
 * Lets the user choose online or offline mode by tapping one of two options. Each handler stores
 * the choice in PreferencesUtil.AppConnectionType and then replaces the application's root page,
 * disabling this page while it does so.
 */
using System;
using TachoGraphApp.Enum;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSelectionView : ContentPage
    {
        public AppSelectionView()
        {
            InitializeComponent();
        }

        void OnlineOptionTapped(object sender, EventArgs e)
        {
            try
            {
                // Disabling the page blocks further taps while the root page is being swapped.
                IsEnabled = false;
                // The online path stores ConnectionType.NA and makes the login page the root,
                // without a navigation stack.
                PreferencesUtil.AppConnectionType = ConnectionType.NA;
                Application.Current.MainPage = new LoginView();
            }
            catch (Exception ex)
            {
                IsEnabled = true;
                ConsoleManager.WriteLine($"{ex}");
            }
            finally
            {
                // Runs whether the swap succeeded or threw, so the page never stays disabled.
                IsEnabled = true;
            }

        }


        void OfflineOptionTapped(object sender, EventArgs e)
        {
            try
            {
                IsEnabled = false;
                PreferencesUtil.AppConnectionType = ConnectionType.OFFLINE;
                // Unlike the online path, MainPage is wrapped in a NavigationPage, so it starts
                // with a navigation stack.
                Application.Current.MainPage = new NavigationPage(new MainPage());
            }
            catch (Exception ex)
            {
                IsEnabled = true;
                ConsoleManager.WriteLine($"{ex}");
            }
            finally
            {
                IsEnabled = true;
            }

        }
    }
}
