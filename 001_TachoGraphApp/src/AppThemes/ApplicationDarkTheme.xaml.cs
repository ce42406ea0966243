using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.AppThemes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationDarkTheme : ResourceDictionary
    {

    }
}
