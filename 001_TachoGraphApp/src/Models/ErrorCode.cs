namespace TachoGraphApp.Models
{
    /// <summary>
    /// Codes of the TGError a back-office call returns: 0 is success, any other code a failure.
    /// </summary>
    public static class ErrorCode
    {
        public const int SUCCESS = 0;
        public const int ERROR = 1;
        public const int INVALID_RESPONSE = 2;
        public const int NO_INTERNET = 3;
        public const int EMPTY_PARAMETER = 4;
    }
}
