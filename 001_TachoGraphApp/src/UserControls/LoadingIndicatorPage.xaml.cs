/*
 * Shows a loading page whose label reads the caller's text, or a default message when no text is
 * given.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPage : ContentPage
    {
        public LoadingIndicatorPage(string loadingText = null)
        {
            InitializeComponent();

            // Null and empty strings both fall back to the default text.
            if (string.IsNullOrEmpty(loadingText) == false)
            {
                lblLoadingText.Text = loadingText;
            }
            else
            {
                lblLoadingText.Text = "loading...";
            }

        }
    }
}
