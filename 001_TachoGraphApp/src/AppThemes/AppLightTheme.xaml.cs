/*
 * Code-behind for a XAML-compiled resource dictionary, filled when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.AppThemes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApplicationLightTheme : ResourceDictionary
	{
		public ApplicationLightTheme()
		{
			// Loads the entries declared in the XAML; without this, the dictionary stays empty.
			InitializeComponent();
		}
	}
}
