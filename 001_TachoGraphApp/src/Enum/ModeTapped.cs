namespace TachoGraphApp
{
    /// <summary>
    /// The dashboard feature the driver tapped, kept while a connection or HMI session is set up so
    /// that the feature opens once it is ready.
    /// </summary>
    public enum ModeTapped
    {
        NULL,
        NONE,
        QUARIREX_COUNTER,
        CHANGE_ACTIVITY,
        DRIVER_ACTIVITY,
        DCD,
        REMOTE_CONTROL,
        VEHICLE_DATA
    }
}
