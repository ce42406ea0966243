/*
 * Menu entries numbered 0 to 8 in declared order, RemoteControl first and TPMS last, preserved
 * from linker stripping.
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public enum MenuType
    {
        RemoteControl,
        QUARIREXCounter,
        VehicleData,
        DriverActivity,
        Reminder,
        DriverCardDownload,
        VehicleCheck,
        VehicleLoad,
        TPMS
    }

}
