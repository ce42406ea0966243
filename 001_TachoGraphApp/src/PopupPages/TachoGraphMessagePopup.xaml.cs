/*
 * Shows a one-button message dialog whose title and message labels are hidden when their text is
 * blank. A caller can pass a TaskCompletionSource and await it. Pressing OK completes it with
 * true, while closing the popup any other way cancels it.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using TachoGraphApp.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TachoGraphMessagePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Replaced in the constructor by the caller's source, which may be null. Every use below
        /// is null-guarded.
        /// </summary>
        readonly TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();

        public TachoGraphMessagePopup(string message, string title = null, TaskCompletionSource<bool> taskResult = null)
        {
            InitializeComponent();

            task = taskResult;
            lblTitle.Text = title;
            lblMessage.Text = message;
            btnOK.Text = TranslateExtension.ProvideValue("ok");

            // A null, empty or whitespace-only title hides the label, so no blank row takes up
            // space.
            if (string.IsNullOrWhiteSpace(title))
            {
                lblTitle.IsVisible = false;
            }
            else
            {
                lblTitle.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                lblMessage.IsVisible = false;
            }
            else
            {
                lblMessage.IsVisible = true;
            }
        }

        async void BtnOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If the source was already completed, SetResult throws. The catch still closes
                // the popup.
                task?.SetResult(true);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception)
            {
                await Navigation.PopPopupAsync(true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                // Cancels only a still-pending task, so after OK the awaiter keeps its true result
                // and sees cancellation only on other dismissals.
                if (task != null && !task.Task.IsCanceled && !task.Task.IsFaulted && !task.Task.IsCompleted)
                {
                    task.SetCanceled();
                }
            }
            catch (Exception ex)
            {
                // Closes the popup on the main thread before logging the failure.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopPopupAsync(true);
                });

                ConsoleManager.WriteLine($"{ex}");
            }

        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
