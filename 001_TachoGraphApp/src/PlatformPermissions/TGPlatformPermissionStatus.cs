namespace TachoGraphApp.PlatformPermissions
{
    /// <summary>
    /// Denied is 0, so an unset status reads as Denied rather than Unknown. Set it explicitly.
    /// </summary>
    public enum TGPlatformPermissionStatus
    {
        ///<summary>
        /// This permission is denied, we are able to request it again
        ///</summary>
        Denied,

        ///<summary>
        /// This permission is disabled, no way to use it
        ///</summary>
        Disabled,

        ///<summary>
        /// This permission is granted, unable to request it again
        ///</summary>
        Granted,

        ///<summary>
        /// This permission is restricted, no way to use it
        ///</summary>
        Restricted,

        ///<summary>
        /// No request status found
        ///</summary>
        Unknown,
    }
}
