/*
 * Asks the user to accept or reject with two captioned buttons and reports the answer through a
 * caller-supplied TaskCompletionSource. Accept completes it with true and reject with false. Any
 * other dismissal is treated as a reject in OnDisappearing. The taskClicked flag ensures the
 * button handlers and OnDisappearing complete the source at most once.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserActionPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        readonly TaskCompletionSource<bool> task;
        bool taskClicked = false;

        [Preserve(AllMembers = true)]
        public UserActionPopup(string Title, string Message, string Accept, string Reject, TaskCompletionSource<bool> taskCompletion)
        {
            InitializeComponent();

            task = taskCompletion;
            lblTitle.Text = Title;
            lblMessage.Text = Message;
            btnAccept.Text = Accept;
            btnReject.Text = Reject;
        }

        async void BtnReject_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Set before SetResult, so OnDisappearing skips its own completion even if
                // SetResult throws.
                taskClicked = true;
                task?.SetResult(false);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception)
            {
                await Navigation.PopPopupAsync(true);
            }
        }

        async void BtnAccept_Clicked(object sender, EventArgs e)
        {
            try
            {
                taskClicked = true;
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
                // Closing without a button, such as with back or a background tap, resolves the
                // awaiter with false.
                if (!taskClicked)
                {
                    task?.SetResult(false);
                }

                // A non-null source has already been completed by this point, so this branch is
                // skipped.
                if (task != null && !task.Task.IsCanceled && !task.Task.IsFaulted && !task.Task.IsCompleted)
                {
                    task.SetCanceled();
                }
            }
            catch (Exception ex)
            {
                // Starts closing without awaiting and logs the exception straight away.
                Navigation.PopPopupAsync(true);
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
