/*
 * Runs a reminder list page where a single time picker serves both for adding a reminder and for
 * changing an existing one's time, while title edits go through a popup. Tap handlers record which
 * reminder the picker is editing in a shared field, or clear it for a new one, then refocus the
 * picker. When the picker loses focus after its time changed, the property-change handler either
 * inserts or updates through the view model's commands. Message subscriptions are renewed on each
 * appearance and dropped on disappearance, and a converter formats reminder times in 12- or
 * 24-hour style.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Rg.Plugins.Popup.Services;
using TachoGraphApp.CustomLayouts.TouchEffect;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Enum;
using TachoGraphApp.Messages;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.PopupPages;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.Reminder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.Reminder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderView : ContentPage, IReminderHandler
    {
        /// <summary>
        /// Reminder whose time the picker is editing; null means the next confirmed time creates a
        /// new reminder instead of updating one.
        /// </summary>
        private QUARIREXCounterReminder model;
        readonly ReminderViewModel viewModel;
        /// <summary>
        /// Set when the picker's Time changes and cleared when focus is lost, so a focus loss with
        /// no time change saves nothing.
        /// </summary>
        private bool is_date_set;
        public ReminderView()
        {
            // The view model gets this page as its IReminderHandler, which is how OnSuccess gets
            // called back.
            viewModel = new ReminderViewModel(this);
            InitializeComponent();
            BindingContext = viewModel;            
            picker.Unfocused += (s, e) => { ConsoleManager.WriteLine("Unfocused"); };
        }

        /// <summary>
        /// Enables adding only while fewer than five reminders exist: with 4 reminders IsEnabled
        /// stays true, and with 5 or more it becomes false.
        /// </summary>
        private void DisableAddReminder()
        {
           try {
                viewModel.IsEnabled = true;
                if (viewModel.Reminders != null && viewModel.Reminders.Count >= 5)
                    viewModel.IsEnabled = false;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }

        }

        public void RTimeLabelTapped(object sender, EventArgs args)
        {
            try
            {
               
                if (!(sender is Label slayout))
                    return;

                // Storing the tapped reminder in the shared field switches the later picker
                // handling from insert to update.
                model = slayout.BindingContext as QUARIREXCounterReminder;
                if (model != null)
                {
                    // The seconds value of 1 marks a time that was only preset here and never
                    // picked; OnPickerPropertyChanged checks for it on Android.
                    picker.Time = new TimeSpan(model.RTime.Hours, model.RTime.Minutes, 1);
                    // Unfocusing first makes the following Focus open the picker again even when
                    // it is already focused.
                    if (picker.IsFocused)
                        picker.Unfocus();
                    picker.Focus();
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }
        }

        public async void RTitleLabelTapped(object sender, EventArgs args)
        {
            try
            {
                if (!(sender is Label slayout))
                    return;

                QUARIREXCounterReminder ReminderModel = slayout.BindingContext as QUARIREXCounterReminder;
                if (ReminderModel != null)
                {

                    // When the topmost popup is already a title-change popup, all popups are
                    // popped before the new one is pushed, so two such popups are never stacked;
                    // any other popup on top is left in place and covered.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {

                        if (PopupNavigation.Instance.PopupStack[
                                PopupNavigation.Instance.PopupStack.Count - 1].GetType() !=
                            typeof(ReminderChangeActivityPopup))
                        {
                            await PopupNavigation.Instance
                                .PushAsync(new ReminderChangeActivityPopup(ReminderModel)).ConfigureAwait(false);
                        }
                        else
                        {
                            if (PopupNavigation.Instance.PopupStack.Count > 0)
                                await PopupNavigation.Instance.PopAllAsync().ConfigureAwait(false);

                            await PopupNavigation.Instance
                                .PushAsync(new ReminderChangeActivityPopup(ReminderModel)).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new ReminderChangeActivityPopup(ReminderModel))
                            .ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }
        }

        /// <summary>
        /// The down arrow expands the reminder's details and the up arrow below collapses them.
        /// </summary>
        public void DownArrowTapped(object sender, EventArgs args)
        {
            try
            {
                if (sender is TouchEffectImage image)
                {
                    if (image.BindingContext == null)
                        return;

                    // A direct cast throws if the context is not a QUARIREXCounterReminder; the catch
                    // below logs it.
                    QUARIREXCounterReminder reminderParam = (QUARIREXCounterReminder)image.BindingContext;
                    if (reminderParam == null)
                        return;

                    ToggleDownAndUp(reminderParam, true);
                }

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }
        }

        public void UpArrowTapped(object sender, EventArgs args)
        {
            try
            {
                if (sender is TouchEffectImage image)
                {
                    if (image.BindingContext == null)
                        return;

                    QUARIREXCounterReminder reminderParam = (QUARIREXCounterReminder)image.BindingContext;
                    if (reminderParam == null)
                        return;

                    ToggleDownAndUp(reminderParam, false);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }
        }

        private void ToggleDownAndUp(QUARIREXCounterReminder currentReminder, bool isExpand)
        {
            try
            {
                if (viewModel == null)
                    return;

                if (viewModel.Reminders == null)
                    return;

                if (currentReminder == null)
                    return;

                // Looks the reminder up by ID in the view model's collection and sets visibility
                // on the instance found there, not on the tapped object; an ID not in the list
                // changes nothing.
                QUARIREXCounterReminder reminderObj = viewModel.Reminders.FirstOrDefault(p => p.ID == currentReminder.ID);
                if (reminderObj != null)
                    reminderObj.IsVisible = isExpand;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }
        }

        public void AddReminderButtonClicked(object sender, EventArgs args)
        {
            // Clearing the field puts the picker into insert mode, and the preset time is the
            // current hour and minute with seconds set to 1, like in RTimeLabelTapped.
            model = null;
            DateTime daTime = DateTime.Now;
            picker.Time = new TimeSpan(daTime.TimeOfDay.Hours, daTime.TimeOfDay.Minutes, 1);
            if (picker.IsFocused)
                picker.Unfocus();
            picker.Focus();

        }

        public void DeleteImageTapped(object sender, EventArgs args)
        {
            try
            {
                if (!(sender is Image image))
                    return;

                if (!(image.BindingContext is QUARIREXCounterReminder rmdObj))
                    return;

                // Deletion runs only when the command's CanExecute accepts the reminder.
                if (viewModel.DeleteReminder.CanExecute(rmdObj))
                    viewModel.DeleteReminder.Execute(rmdObj);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Exception: {ex}");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindAndSubscribeMe();
            // Portrait is locked only on Android phones, but OnDisappearing unlocks on every
            // device.
            if (Device.Idiom == TargetIdiom.Phone && Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get <IOrientationHandler>().LockOrientation(TGDeviceOrientation.Portrait);
            }
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                viewModel.UpdateOldRemainders();
                viewModel.UpdateZensavioIcon(true);
            }

            // Each Subscribe is preceded by an Unsubscribe, so repeated appearances of the page
            // never register the same handler twice.
            MessagingCenter.Unsubscribe<ReminderChangeActivityPopup, QUARIREXCounterReminder>(this, "TITLE_CHANGED");
            MessagingCenter.Subscribe<ReminderChangeActivityPopup, QUARIREXCounterReminder>(this, "TITLE_CHANGED",
                (s, reminder) =>
                {
                    if (reminder == null)
                        return;

                    if (viewModel.UpdateReminder.CanExecute(reminder))
                    {
                        // Marking the change as title-only lets UpdateReminder tell it apart from
                        // time edits, which set this flag to false.
                        reminder.IsOnlyTitleChange = true;
                        viewModel.UpdateReminder.Execute(reminder);
                    }
                });
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                    viewModel.UpdateZensavioIcon(true);
            });
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModel != null)
                {
                    // A stop response both hides the loading indicator and switches the icon off,
                    // whereas a connect response only switches it on.
                    viewModel.HideLoading();
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IOrientationHandler>().UnlockOrientation();
            // Leaving the page resets the app-wide reply mode and removes all three message
            // subscriptions made in BindAndSubscribeMe.
            App.LastMode = ReplyMode.NULL;
            MessagingCenter.Unsubscribe<ReminderChangeActivityPopup, QUARIREXCounterReminder>(this, "TITLE_CHANGED");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        /// <summary>
        /// IReminderHandler callback; it recomputes whether adding is allowed, so the add limit
        /// follows the current reminder count.
        /// </summary>
        public void OnSuccess()
        {
            DisableAddReminder();
        }

        private void OnPickerPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            // Any Time change sets the flag, including the presets written by the tap handlers.
            if (e.PropertyName == "Time")
                is_date_set = true;
            if (e.PropertyName == "IsFocused" && !picker.IsFocused && is_date_set)
            {
                is_date_set = false;
                // On Android, a time whose seconds are still 1 is the unchanged preset, so the
                // method returns without saving.
                if (picker.Time.Seconds == 1 && Device.RuntimePlatform == Device.Android)
                {
                    return;
                }

                viewModel.IsEnabled = true;
                // At the five-reminder limit adding is disabled and a new insert is dropped.
                // Editing an existing reminder still goes through: with 5 reminders and a non-null
                // model, the update below runs.
                if (viewModel.Reminders != null && viewModel.Reminders.Count >= 5)
                {
                    viewModel.IsEnabled = false;
                    if (model == null)
                        return;
                }

                if (model == null)
                {
                    if (viewModel.InsertReminder.CanExecute(picker.Time))
                        viewModel.InsertReminder.Execute(picker.Time);
                }
                else
                {
                    // A time edit re-enables the reminder and replaces its time before the full
                    // update, which is flagged as not title-only.
                    model.IsEnabled = true;
                    model.RTime = picker.Time;
                    if (viewModel.UpdateReminder.CanExecute(model))
                    {
                        model.IsOnlyTitleChange = false;
                        viewModel.UpdateReminder.Execute(model);
                    }
                }
            }
        }
    }

    public class ReminderTimeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing a value that is not a TimeSpan throws, and the catch then returns the
                // value unchanged for display.
                TimeSpan timespanValue = (TimeSpan)value;
                // Adding the span to today's date lets DateTime formatting produce the clock text;
                // for example 14:05 gives "14:05" in 24-hour mode and "02:05 PM" in 12-hour mode
                // under an English culture.
                DateTime dt = DateTime.Today.Add(timespanValue);
                var toLocalize = DependencyService.Resolve<ILocalize>();
                if(toLocalize != null)
                {
                    return toLocalize.Is24HourFormat() ? dt.ToString("HH:mm", CultureInfo.CurrentCulture) : dt.ToString("hh:mm tt", CultureInfo.CurrentCulture);
                }
                else
                {
                    // With no ILocalize service registered, the 12-hour form is used.
                    return dt.ToString("hh:mm tt", CultureInfo.CurrentCulture);
                }
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// The conversion is one-way, so the binding never writes text back to a TimeSpan.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

}
