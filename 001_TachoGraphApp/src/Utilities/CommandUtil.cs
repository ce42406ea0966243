using TachoGraphApp.DTCOZensaVioLib.SLUtil;

namespace TachoGraphApp.Utilities
{
    /// <summary>
    /// Requests of the remote control go out with high priority.
    /// </summary>
    public static class CommandUtil
    {
        public const int PRIORITY_REQUEST = ZensaVioMessage.PRIORITY_HIGH;
    }
}
