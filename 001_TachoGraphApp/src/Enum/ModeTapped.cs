namespace TachoGraphApp
{
    /// <summary>
    /// The dashboard feature the driver tapped, kept while a connection or HMI session is set up so
    /// that the feature opens once it is ready.
    /// </summary>
    public enum ModeTapped
    {
        NULL,
        // RadialGauge reads "no feature tapped" under this name.
        NONE = NULL,
        QUARIREX_COUNTER,
        CHANGE_ACTIVITY,
        DRIVER_ACTIVITY,
        DCD,
        REMOTE_CONTROL,
        VEHICLE_DATA
    }
}
