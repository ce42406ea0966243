namespace TachoGraphApp.Utilities
{
    /// <summary>
    /// The markers of a message exchanged with the dispatcher over the broker:
    /// TO to FROM from ACCOUNT_ID token TYPE type PRIORITY priority BODY text. MessagingViewModel
    /// cuts the fields at fixed offsets after each marker, which fixes their lengths: TO 4,
    /// FROM 6, ACCOUNT_ID 11, TYPE 6, PRIORITY 10 (followed by a one-character value) and BODY 6.
    /// </summary>
    public static class TGConstants
    {
        public const string TO = "#TO#";
        public const string FROM = "#FROM#";
        public const string ACCOUNT_ID = "#ACCOUNTID#";
        public const string TYPE = "#TYPE#";
        public const string PRIORITY = "#PRIORITY#";
        public const string BODY = "#BODY#";

        /// <summary>A driver's message.</summary>
        public const string TYPE_VALUE_U = "U";
        /// <summary>A status message of the app (heartbeat, log-off).</summary>
        public const string TYPE_VALUE_S = "S";
        /// <summary>A counter report.</summary>
        public const string TYPE_VALUE_QUARIREX = "Q";
        public const string PRIORITY_VALUE = "1";

        public const string BODY_ALIVE = "ALIVE ";
        public const string BODY_LOGOFF = "LOGOFF ";
    }
}
