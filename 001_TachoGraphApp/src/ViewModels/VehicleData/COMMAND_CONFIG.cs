/*
 * Command lookup progress: NOT_FOUND 0 as the default, FOUND 1, EXECUTED 2.
 */
namespace TachoGraphApp.ViewModels.VehicleData
{
    public enum COMMAND_CONFIG
    {
        NOT_FOUND,
        FOUND,
        EXECUTED
    }
}
