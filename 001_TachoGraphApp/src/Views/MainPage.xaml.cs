/*
 * Runs the app's main master-detail shell. The constructor puts a dashboard inside a navigation
 * page as the detail. Each time the menu pane opens or closes, or the page appears, the header
 * labels for driver name, vehicle registration and driver card are refreshed from the signed-in
 * user record or from stored preferences, depending on the connection type. Menu taps toggle the
 * device connection through the dashboard, open an external page or popup, or push a page built
 * from the entry's target type. Logout stops the heartbeat timer, clears the stored online user,
 * disconnects any client and replaces the application's main page with a login view.
 */
using DLToolkit.Forms.Controls;
using Rg.Plugins.Popup.Extensions;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Models;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Services;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.Messaging;
using TachoGraphApp.Views.AppSupport;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DLToolkit.Forms.Controls.FlowListView;
using SLUtil = TachoGraphApp.DTCOZensaVioLib.SLUtil;

namespace TachoGraphApp.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class MainPage : MasterDetailPage
    {
       
        /// <summary>
        /// Stays null until the page first appears, because it is created in OnAppearing rather
        /// than the constructor; the presented-changed handler checks for null for this reason.
        /// </summary>
        private MainPageViewModel viewModel;

        public MainPage()
        {
            this.InitializeComponent();
            MasterBehavior = MasterBehavior.SplitOnPortrait;
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            // Detail is built before the presented-changed subscription, so the handler never runs
            // while Detail is unset, unless building the dashboard threw.
            InitMe();
            IsPresentedChanged += MainPageIsPresentedChanged;
        }

        void MainPageIsPresentedChanged(object sender, EventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.UpdateMenuConnectMenuTitle();
            }

            // The label refresh is queued on the main thread and runs after the menu title update
            // above.
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateDetails();
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
             
        }

        protected override void OnAppearing()
        {
            // A new view model is created and bound on every appearance, so returning from a
            // pushed page rebinds the menu to fresh state.
            viewModel = new MainPageViewModel();

            BindingContext = viewModel;

            UpdateDetails();

            base.OnAppearing();
        }

        private void InitMe()
        {
            try
            {
                // The menu and logout handlers cast Detail's root page back to DashboardPage to
                // call ConnectFromMenu or DisconnectFromMenu, so the root must stay a
                // DashboardPage.
                Detail = new NavigationPage(
                    new DashboardPage()
                    {
                    })
                { BarBackgroundColor = UIConstants.DashbaordStatusBarColor };
            }
            catch (Exception ex)
            {
                // A failure is only logged, and Detail is then left unset.
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }
        }

        private void UpdateDetails()
        {
            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
            {
                if (App.UserInfo == null)
                {
                    // User info gets one load attempt; if it is still null, all three labels are
                    // blanked and nothing else is set.
                    App.GetUserInfo();
                }

                if (App.UserInfo == null)
                {
                    lblDriverName.Text = lblVRN.Text = lblDriverCardNumber.Text = string.Empty;

                    return;
                }

                lblDriverName.Text = App.UserInfo.DriverName;
                lblVRN.Text = PreferencesUtil.VRN;

                // When ValidateUserCard passes, the card number stored in preferences is shown;
                // otherwise the user's first card is shown instead.
                if (App.UserInfo.ValidateUserCard())
                {
                    lblDriverCardNumber.Text = PreferencesUtil.DriverCardNumber;
                }
                else
                {
                    lblDriverCardNumber.Text = App.UserInfo.GetFirstCard();
                }
            }
            else
            {
                lblDriverCardNumber.Text = PreferencesUtil.DriverCardNumber;
                lblDriverName.Text = PreferencesUtil.DriverName;
                lblVRN.Text = PreferencesUtil.VRN;

                // In offline mode the labels are visible only while a device client exists; the
                // online branch never changes visibility, so it keeps whatever was last set here.
                if (App.SlClient != null)
                {
                    lblDriverName.IsVisible = lblVRN.IsVisible = lblDriverCardNumber.IsVisible = true;
                }
                else
                {
                    lblDriverName.IsVisible = lblVRN.IsVisible = lblDriverCardNumber.IsVisible = false;
                }
            }
        }

        private async void LoginLogoutButtonClickHandler(object sender, EventArgs e)
        {
            try
            {
                IsPresented = false;

                // Setting the connection type to NA first makes any later UpdateDetails call take
                // the non-online branch.
                PreferencesUtil.AppConnectionType = ConnectionType.NA;

                // The awaits resume on the UI thread; the page swap below still goes through
                // InvokeOnMainThreadAsync.
                await HeartBeatViewModel.Instance.StopTimer(true);

                if (App.UserInfo != null)
                {
                    App.UserInfo = null;
                    // The user is cleared in memory, in the stored JSON preference and in the
                    // offline database, in that order.
                    PreferencesUtil.OnlineUserJsonStr = string.Empty;
                    await OnlineUserInfoDB.DeleteAllRecordsAsync();
                }
                 
                if (App.SlClient != null)
                { 
                    (((Detail as NavigationPage).RootPage) as DashboardPage).DisconnectFromMenu();
                } 
                 
                // Both status view models are reset to empty text with a false flag before the
                // page swap.
                MessagingViewModel.Instance.OnUpdate(string.Empty, false);
                HeartBeatViewModel.Instance.OnUpdate(string.Empty, false);

                // ConfigureAwait(false) is harmless here because nothing after the swap touches
                // the UI.
                await Device.InvokeOnMainThreadAsync(() =>
                { 
                    return Application.Current.MainPage = new NavigationPage(new LoginView()); 
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        private async void lstViewMenu_ItemTapped(object sender, EventArgs e)
        {
            try
            {
                // Only taps raised by the touch-effect stack layout are handled; its
                // BindingContext must be a MasterPageItem, and any other type makes the cast
                // throw, which the catch turns into just closing the menu.
                if (sender is CustomLayouts.TouchEffect.TouchEffectStackLayout)
                {
                    if ((sender as CustomLayouts.TouchEffect.TouchEffectStackLayout).BindingContext == null)
                        return;

                    var item = (MasterPageItem)(sender as CustomLayouts.TouchEffect.TouchEffectStackLayout).BindingContext;

                    if (item == null) return;

                    switch (item.PageId)
                    {
                        case Models.MasterPages.ConnectZensavioView:
                            // With a client present, the background service is stopped and the
                            // dashboard disconnects. Otherwise the listener and connection flags
                            // are reset before any connect attempt.
                            if (App.SlClient != null)
                            {
                                BackgroundAggregatorService.StopBackgroundService();
                                (((Detail as NavigationPage).RootPage) as DashboardPage).DisconnectFromMenu();
                                IsPresented = false;
                            }
                            else
                            {
                                App.IsBglistner = false;
                                SLUtil.ZensaVioClient.mListener = null;
                                App.IsFirstConnect = false;
                                App.IsDisconnectFromMenu = false;
                                App.IsSequenceRunning = false;

                                // A non-empty decrypted stored address lets the dashboard connect
                                // directly; with no address, the connect page is pushed instead.
                                if (!string.IsNullOrEmpty(EncryptionUtility.Decrypt(PreferencesUtil.ZensaVioAddress)))
                                {
                                    (((Detail as NavigationPage).RootPage) as DashboardPage).ConnectFromMenu();
                                    IsPresented = false;
                                }
                                else
                                {
                                    App.RMode = ViewModels.ReplyMode.SEQMODE;
                                    App.LastMode = ViewModels.ReplyMode.NULL;
                                    await Application.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(false, false), true);
                                }
                            }
                            IsPresented = false;
                            break;

                        case Models.MasterPages.LicenseAgreementview:
                            // Opens the licence agreement in the platform's external browser
                            // rather than in-app.
                            await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://www.vendor.example/fleetservices/mobility/lga/DriverAppLicense.html"));
                            break;

                        case Models.MasterPages.ThemePopup:
                            await Application.Current.MainPage.Navigation.PushPopupAsync(new PopupPages.ThemeSelectionPopup(), true);
                            break;

                        default:
                            // The menu stays disabled while the page is pushed and for 2000 ms
                            // afterwards. For example, a second tap 1 s after the push finishes is
                            // ignored, so it cannot push a duplicate page.
                            lstViewMenu.IsEnabled = false;
                            // TargetType must be a Page type with a public parameterless
                            // constructor, because Activator.CreateInstance calls that
                            // constructor.
                            Page target = (Page)Activator.CreateInstance(item.TargetType);

                            await Application.Current.MainPage.Navigation.PushAsync(target, true);
                            IsPresented = false;
                            lstViewMenu.SelectedItem = null;

                            await Task.Delay(2000);

                            lstViewMenu.IsEnabled = true;
                            break;
                    }

                    IsPresented = false;
                    lstViewMenu.SelectedItem = null;
                }
            }
            catch (Exception)
            {
                IsPresented = false;
            }
            finally
            {
                // The finally block closes the menu on every path, including early returns and
                // caught exceptions.
                IsPresented = false;
            }
        }
    }
}
