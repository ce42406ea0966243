namespace TachoGraphApp.OfflineDatabase
{
    /// <summary>
    /// Overall result of a vehicle check: a point marked as warning (status 2) gives Warnings.
    /// </summary>
    public enum VehicleCheckStatus
    {
        NoWarnings,
        Warnings
    }
}
