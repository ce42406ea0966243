// Stand-in for the Xamarin.Forms.Themes packages (not served here): the light and dark theme
// dictionaries; the app's own AppThemes dictionaries hold the keys its pages use.
using Xamarin.Forms;

namespace Xamarin.Forms.Themes
{
    public class LightThemeResources : ResourceDictionary
    {
    }

    public class DarkThemeResources : ResourceDictionary
    {
    }
}
