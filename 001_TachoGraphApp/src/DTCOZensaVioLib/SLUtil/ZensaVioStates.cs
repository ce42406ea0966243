namespace TachoGraphApp.DTCOZensaVioLib.SLUtil
{
    /// <summary>
    /// The interfaces of a ZensaVio frame (header byte 0), as ZensaVioMessage numbers them.
    /// </summary>
    public enum InterfaceTypes
    {
        Kwp = ZensaVioMessage.IFACE_KLINE,
        Download = ZensaVioMessage.IFACE_DOWNLOAD,
        Command = ZensaVioMessage.IFACE_CONFIGURATION,
        CommandDtco = ZensaVioMessage.IFACE_UPGRADE,
        Session = ZensaVioMessage.IFACE_SESSION_HANDLING,
        Dtco = ZensaVioMessage.IFACE_ERROR
    }

    /// <summary>
    /// The answers on the session interface (payload byte 0): the session-token request is
    /// answered with the opened session, close and force close are echoed.
    /// </summary>
    public enum Commands
    {
        SESSION_OPENED = ZensaVioMessage.SESSION_GET_TOKEN,
        SESSION_CLOSED = ZensaVioMessage.SESSION_CLOSE,
        SESSION_CLOSED_FORCED = ZensaVioMessage.SESSION_FORCE_CLOSE
    }

    /// <summary>
    /// The state of the link to the adapter: none, waiting for the socket, connected without a
    /// session, connected with an open session.
    /// </summary>
    public enum States
    {
        None = 0,
        WaitForConnection = 1,
        Connecting = 2,
        Connected = 3
    }

    /// <summary>
    /// The configuration item asked for as keep-alive while nothing else is sent.
    /// </summary>
    public enum Devices
    {
        Devicearray = ZensaVioMessage.CONFIG_DEBUG_INFO
    }
}
