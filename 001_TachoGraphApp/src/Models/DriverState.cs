namespace TachoGraphApp.Models
{
    /// <summary>
    /// The driver status codes of DTCOHelper.ReturnDriverStatus.
    /// </summary>
    public enum DriverState
    {
        DriverStateDriving = 1,
        DriverStateRest = 2,
        DriverStateAvailable = 4
    }
}
