/*
 * Shows a driver card's planned and mandatory download dates, binding to the app-wide user info
 * and rebinding on the main thread whenever the app raises a "UserInfo" event.
 */
using System;
using TachoGraphApp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.UserControls {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardDownloadDriverCard : ContentView {
		public DashboardDownloadDriverCard() {
			InitializeComponent ();

            if (App.UserInfo == null)
                App.GetUserInfo();

            // This may still be null; the handler below rebinds once user info is reported.
            BindingContext = App.UserInfo;

            App.GenericEventHandler += (s, e) => {
                if (s is string && (s as string).Equals("UserInfo") && App.UserInfo != null) {
                    Device.BeginInvokeOnMainThread(() => {
                        BindingContext = App.UserInfo;
                        // "dd-MMM" gives day and short month, such as "05-Mar".
                        lblNextDownloadDate.Text = App.UserInfo.DCPlannedDownloadDate.ToString("dd-MMM");
                        lblMandatoryDownloadDate.Text = App.UserInfo.DCMandatoryDownloadDate.ToString("dd-MMM");
                    });
                }
            };
        }
	}
}
