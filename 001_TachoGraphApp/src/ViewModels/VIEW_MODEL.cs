/*
 * View model identifiers; the first six are explicit, 0 to 5, and the rest continue implicitly,
 * from DCD_MODEL 6 to SETTINGS_VIEW_MODEL 10.
 */
namespace TachoGraphApp.ViewModels
{
    public enum VIEW_MODEL
    {
        NULL = 0,
        CONNECT_SMART_LINK_VIEW_MODEL = 1,
        QUARIREX_COUNTER_VIEW_MODEL = 2,
        REMOTE_CONTROL_VIEW_MODEL = 3,
        DRIVER_ACTIVITY_VIEW_MODEL = 4,
        DIAGNOSTIC_VIEW_MODEL = 5,
        DCD_MODEL,
        REMINDER_VIEW_MODEL,
        APP_SUPPORT_VIEW_MODEL,
        VEHICLE_DATA,
        SETTINGS_VIEW_MODEL
    }
}
