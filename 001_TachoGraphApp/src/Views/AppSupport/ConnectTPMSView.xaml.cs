/*
 * Content page that builds its XAML layout and, whenever it leaves the screen, resets the app-wide
 * last reply mode to NULL.
 */
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.AppSupport
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConnectTPMSView : ContentPage
	{
		public ConnectTPMSView()
		{
			InitializeComponent();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Reset on every disappearance, so the shared reply mode set while this page was open
			// does not stay in effect afterwards.
			App.LastMode = ReplyMode.NULL;
		}
	}
}
