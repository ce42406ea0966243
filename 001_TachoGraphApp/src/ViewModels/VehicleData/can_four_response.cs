namespace TachoGraphApp.ViewModels.VehicleData
{
    /// <summary>
    /// State of the CAN 4 read of a vehicle data group; a group starts with it not run.
    /// </summary>
    public enum can_four_response
    {
        NOT_EXECUTE
    }
}
