/*
 * Shows a popup page with a loading indicator and an optional title and message. The constructor
 * hides each label when its text is null, empty or whitespace, and shows it with that text
 * otherwise.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LoadingIndicatorPopup(string loadingText = null, string loadingTitle = null)
        {
            // The XAML labels only exist after InitializeComponent runs, so this call has to come
            // before the title and text are set.
            InitializeComponent();
            if (string.IsNullOrWhiteSpace(loadingTitle))
            {
                // Clearing the text as well as hiding the label means no leftover text appears if
                // the label is shown again later.
                lblLoadingTitle.Text = string.Empty;
                lblLoadingTitle.IsVisible = false;
            }
            else
            {
                lblLoadingTitle.IsVisible = true;
                lblLoadingTitle.Text = loadingTitle;
            }

            if (string.IsNullOrWhiteSpace(loadingText))
            {
                lblLoadingText.Text = string.Empty;
                lblLoadingText.IsVisible = false;
            }
            else
            {
                lblLoadingText.IsVisible = true;
                lblLoadingText.Text = loadingText;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
