/*
 * Shows an error or status popup built from a title, a message, a code and a button caption. Each
 * text element whose value is null or whitespace is hidden, and an empty caption falls back to the
 * translated "ok". Pressing the button only closes the popup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using TachoGraphApp.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DTCOMessagePopup : PopupPage
    {

        public DTCOMessagePopup(string ErrorMessage, string ErrorCode, string Action, string ErrorTitle = "")
        {
            // Any exception during setup is swallowed, so a failure part way leaves a popup with
            // only some fields filled or hidden.
            try
            {
                InitializeComponent();

                lblErrorTitle.Text = ErrorTitle;
                lblErrorMessage.Text = ErrorMessage;
                lblErrorCode.Text = ErrorCode;
                btnAction.Text = Action;

                // ErrorTitle defaults to an empty string, so callers that leave it out get no
                // title row.
                if (string.IsNullOrWhiteSpace(ErrorTitle))
                {
                    lblErrorTitle.IsVisible = false;

                }
                else
                {
                    lblErrorTitle.IsVisible = true;
                }


                if (string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    lblErrorMessage.IsVisible = false;

                }
                else
                {
                    lblErrorMessage.IsVisible = true;
                }


                if (string.IsNullOrWhiteSpace(ErrorCode))
                {
                    lblErrorCode.IsVisible = false;

                }
                else
                {
                    lblErrorCode.IsVisible = true;
                }


                if (string.IsNullOrWhiteSpace(Action))
                {
                    // Here the caption comes from the translation lookup, replacing the blank
                    // value set above.
                    btnAction.Text = TranslateExtension.ProvideValue("ok");
                }
            }
            catch (Exception)
            {
            }

        }

        private async void ActionButtonClicked(object sender, EventArgs e)
        {
            // Returns nothing to the caller; the button only dismisses the popup.
            await Navigation.PopPopupAsync();
        }

        protected override bool OnBackButtonPressed() => base.OnBackButtonPressed();
    }

}
