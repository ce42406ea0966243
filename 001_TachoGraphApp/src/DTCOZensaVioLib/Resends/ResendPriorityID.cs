using TachoGraphApp.DTCOZensaVioLib.SLUtil;

namespace TachoGraphApp.DTCOZensaVioLib.Resends
{
    /// <summary>
    /// The priority a K-line request is sent (and sent again) with.
    /// </summary>
    public enum ResendPriorityID
    {
        HIGH = ZensaVioMessage.PRIORITY_HIGH
    }
}
