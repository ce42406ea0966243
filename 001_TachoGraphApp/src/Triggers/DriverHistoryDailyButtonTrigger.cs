/*
 * Toggles two application-wide styles, DailyButtonStyle and WeeklyButtonStyle, between the
 * selected and deselected counter button styles each time the attached button's trigger fires, so
 * every control using these resources restyles at once.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Triggers
{
    public class DriverHistoryDailyButtonTrigger : TriggerAction<Button>
    {
        protected override void Invoke(Button sender)
        {
            // Compared by reference to the stored style object; any value other than the selected
            // style is switched to selected.
            if (Application.Current.Resources["DailyButtonStyle"] == Application.Current.Resources["QUARIREXCounterSelectedButton"])
            {
                Application.Current.Resources["DailyButtonStyle"] = Application.Current.Resources["QUARIREXCounterDeselectedButton"];
            }
            else
            {
                Application.Current.Resources["DailyButtonStyle"] = Application.Current.Resources["QUARIREXCounterSelectedButton"];
            }

            // Weekly is checked on its own, so two styles that start opposite stay opposite.
            if (Application.Current.Resources["WeeklyButtonStyle"] == Application.Current.Resources["QUARIREXCounterSelectedButton"])
            {
                Application.Current.Resources["WeeklyButtonStyle"] = Application.Current.Resources["QUARIREXCounterDeselectedButton"];
            }
            else
            {
                Application.Current.Resources["WeeklyButtonStyle"] = Application.Current.Resources["QUARIREXCounterSelectedButton"];
            }
        }
    }
}
