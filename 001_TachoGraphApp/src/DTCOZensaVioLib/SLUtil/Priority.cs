namespace TachoGraphApp.DTCOZensaVioLib.SLUtil
{
    /// <summary>
    /// The send priorities of ZensaVioMessage, by name.
    /// </summary>
    public static class Priority
    {
        public const int HIGH = ZensaVioMessage.PRIORITY_HIGH;
    }

    /// <summary>
    /// The periodic card check requests are control requests and go out with high priority.
    /// </summary>
    public static class ZensaVioSubtype
    {
        public const int Control = ZensaVioMessage.PRIORITY_HIGH;
    }
}
