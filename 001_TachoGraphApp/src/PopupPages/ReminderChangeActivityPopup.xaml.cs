/*
 * Lets the user edit a reminder's title in a popup. The constructor reloads the reminder from the
 * offline database on the main thread and binds the page to the loaded record. Cancel puts back
 * the title as it was loaded. OK sends a TITLE_CHANGED message with the bound reminder and leaves
 * saving it to whoever subscribes.
 */
using System;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.OfflineDatabase;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderChangeActivityPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private QUARIREXCounterReminder reminderModel;

        /// <summary>
        /// This holds the title as it was loaded and is what Cancel restores. It stays null if the
        /// record could not be loaded.
        /// </summary>
        private string old_text;
        public ReminderChangeActivityPopup(QUARIREXCounterReminder _reminderModel)
        {
            InitializeComponent();

            reminderModel = _reminderModel;
            if (reminderModel != null)
            {
                // Loading is queued on the main thread, so BindingContext is set on the UI thread.
                // Until that finishes, the page has no binding context.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    reminderModel = await QUARIREXCounterReminderDB.GetRecordAsync(reminderModel.ID);
                    if (reminderModel!=null)
                    {
                        // A stored title equal to "Label" counts as no title, so cancelling sets
                        // the title to empty.
                        if ("Label".Equals(reminderModel.RTitle))
                            old_text = string.Empty;
                        else
                            old_text = reminderModel.RTitle;
                        
                    }
                    // This runs even when the lookup returned null, which leaves the page bound to
                    // null.
                    this.BindingContext = reminderModel;                    
                });
            }
        }

        public async void Cancel_Clicked(object sender, EventArgs args)
        {
            if (sender is Label label)
            {
                if (label.BindingContext is QUARIREXCounterReminder reminderModel)
                {
                    // Writing old_text back into the bound model undoes any title edits made
                    // before the popup was dismissed.
                    reminderModel.RTitle = old_text;
                }
                await Navigation.PopPopupAsync(true);
            }
        }

        public async void Ok_Clicked(object sender, EventArgs args)
        {
            if (sender is Label label)
            {
                // The reminder is taken from the label's binding context, not from the field, and
                // it replaces the field.
                reminderModel = label.BindingContext as QUARIREXCounterReminder;

                if (reminderModel == null)
                {
                    // With no bound reminder, the popup stays open and no message is sent.
                    return;
                }
                MessagingCenter.Send(this, "TITLE_CHANGED", reminderModel);
                await Navigation.PopPopupAsync(true);
            }

        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
