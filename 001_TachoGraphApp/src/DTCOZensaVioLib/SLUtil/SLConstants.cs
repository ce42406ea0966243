using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLUtil
{
    /// <summary>
    /// Link connection states, ordered from not connected to session upgraded.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SLConstants
    {

        // not connected
        public const int STATE_NOT_CONNECTED = 0x0;

        // connecting to peer
        public const int STATE_CONNECTING = 0x1;

        // connected to peer, but no session opened
        public const int STATE_CONNECTED = 0x2;

        // connected with peer and session is opened
        public const int STATE_CONNECTED_SESSION = 0x3;

        // connected with peer and session is opened,
        // internal precedence to handle sessionless
        public const int STATE_CONNECTED_UPGRADE = 0x4;

    }
}
