/*
 * Check point result with explicit PASS 1 and FAIL 2, so the default 0 is neither.
 */
namespace TachoGraphApp.ViewModels.VehicleCheck
{
    public enum VCPointStatus
    {
        PASS = 1, FAIL = 2
    }
}
