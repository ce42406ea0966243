namespace TachoGraphApp.PlatformPermissions
{
    /// <summary>
    /// Values are implicit, running from Storage at 0 to Unknown at 15. Storage, not Unknown, is
    /// therefore the default of an unset field, and inserting a member shifts every later value.
    /// </summary>
    public enum TGPlatformPermissionEnum
    {
        /// <summary>
        /// Storage Request
        /// </summary>
        Storage,

        /// <summary>
        /// Required Speech Recognizer Request
        /// </summary>
        Speech,

        /// <summary>
        /// SMS Permission Request
        /// </summary>
        Sms,

        /// <summary>
        /// Used for the body sensors request
        /// </summary>
        Sensors,

        /// <summary>
        /// Reminder request
        /// </summary>
        Reminders,

        /// <summary>
        /// Photo Picker Request
        /// </summary>
        Photos,

        /// <summary>
        /// Phone Permission Request
        /// </summary>
        Phone,

        /// <summary>
        /// Microphone Permission Request
        /// </summary>
        Microphone,

        /// <summary>
        /// Calendar Permission Request
        /// </summary>
        Calendar,

        /// <summary>
        /// Camera Permission Request
        /// </summary>
        Camera,

        /// <summary>
        /// Contacts Permission Request
        /// </summary>
        Contacts,

        /// <summary>
        /// Music and media libray request 
        /// </summary>
        MediaLibrary,

        /// <summary>
        /// Location request
        /// </summary>
        Location,
        /// <summary>
        /// LocationAlways and LocationWhenInUse are distinct members from Location, so a check
        /// against Location does not match them.
        /// </summary>
        LocationAlways,
        LocationWhenInUse,

        /// <summary>
        /// When Request Status not found
        /// </summary>
        Unknown,
    }
}
