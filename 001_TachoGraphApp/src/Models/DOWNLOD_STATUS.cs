/*
 * Download status values: NO_DUE 0, DUE 1, OVER_DUE 2.
 */
namespace TachoGraphApp.Models
{
    public enum DOWNLOD_STATUS
    {
        NO_DUE,
        DUE,
        OVER_DUE
    }
}
