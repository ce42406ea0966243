namespace TachoGraphApp
{
    /// <summary>
    /// Opens the platform's location settings so the driver can switch GPS on.
    /// </summary>
    public interface ILocationSettings
    {
        void OpenLocationSetting();
    }
}
