using System;
using System.Collections.Generic;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Forms;

namespace TachoGraphApp.Views
{
    public partial class MainPageDriver : MasterDetailPage


    {
        public List<MasterPageItem> menuList { get; set; }
        DashboardPage Dashboard;
        public MainPageDriver()
        {
            InitializeComponent();
            // The menu and the detail are shown side by side in portrait orientation, while
            // landscape shows the menu as a popover.
            this.MasterBehavior = MasterBehavior.SplitOnPortrait;
            InitMe();
        }

        void InitMe()
        {
            // A plain List raises no change notifications, so only the items menuList holds at
            // this point are shown.
            ListViewMenu.ItemsSource = menuList;
            ListViewMenu.ItemSelected += OnMenuItemSelected;

            // Wrapping the dashboard in a NavigationPage gives the detail area a navigation bar
            // and stack.
            Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(DashboardPage)))
            {
                BarBackgroundColor = UIConstants.DashbaordStatusBarColor//color of the status bar as per the theme
            };
        }



        async void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as MasterPageItem;
                if (item == null)
                    return;

                // TargetType needs a public parameterless constructor, or this throws and the
                // empty catch ignores it.
                var page = (Page)Activator.CreateInstance(item.TargetType);// Caling relevant page based on selected item

                page.Title = item.Title;

                await Application.Current.MainPage.Navigation.PushAsync(page);
                // Hides the menu once the page has been pushed.
                IsPresented = false;
            }
            catch (Exception)
            {
            }
        }
    }
}
