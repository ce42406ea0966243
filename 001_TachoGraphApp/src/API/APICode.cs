namespace TachoGraphApp.API
{
    /// <summary>
    /// The Result of the back office's VRN search and add (VRNParameter).
    /// </summary>
    public enum APICode
    {
        VRN_NOT_PRESENT = 2,
        EXPIRED_VRN = 3,
        NEW_VRN = 4,
        EXPIRED_VRN_CONTRACT = 5
    }

    /// <summary>
    /// The Type of a VRNParameter request: look the vehicle up, or add it to the account.
    /// </summary>
    public enum NotificationAction
    {
        Search = 1,
        Add = 2
    }

    /// <summary>
    /// The flag of the login answer; any other flag is a refused login with the server's message.
    /// </summary>
    public static class LOGIN_STATUS_CODE
    {
        public const int SUCCESS = 1;
    }
}
