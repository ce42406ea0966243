/*
 * Code-behind for a XAML-compiled resource dictionary whose entries come from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.AppThemes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationDarkTheme : ResourceDictionary
    {
        public ApplicationDarkTheme()
        {
            // Loads the XAML-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
