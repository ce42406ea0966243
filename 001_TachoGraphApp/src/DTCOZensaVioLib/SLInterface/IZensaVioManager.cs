namespace TachoGraphApp.DTCOZensaVioLib.SLInterface
{
    using System;
    using TachoGraphApp.DTCOZensaVioLib.SLUtil;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Interface to control and interact with a single ZensaVio device. Once a connection is established the connection can be used to send messages. Be aware that the ZensaVio connection will be established without user permissions and will be
    /// possible to connect to from every app as soon as it got enabled.
    /// Version 3.3 brought improvements in regards of connection establishment
    /// in order to prevent multi connection from different applications or application instances
    /// of the same application. In addition sessionClosed(),
    /// sessionOpened(), isConnected(), isReady() began to work properly.
    /// Since version 3.10, the interface brings a backwards compatibility to ZensaVio version 2.3.5.
    /// Old but commonly used feature as disconnect (onlyDisconnect()) have been reimplemented to comply with
    /// the new protocol specification of ZensaVio v3.00 in order to keep software compatible between
    /// new ZensaVio and legacy Download applications.
    /// Be aware that the ZensaVio SDK should never be used in its original implementation as Android applications.
    /// Instead, always use DTCOZensavio instead in order to ensure independency of the framework used the enhance
    /// the stability of the ZensaVio SDK
    /// Following specification must be considered during implementations using this interface
    /// <list type="">
    /// <item><description>ZensaVio can only communicate with one application at a time</description></item>
    /// <item><description>During a ZensaVio session no message will be expected from the core</description></item>
    /// <item><description>Keep in mind, that ZensaVio automatically clears buffers in the beginning of each connection, in addition, it is recommended to close existing sessions before initiating a new session. </description></item>
    /// <item><description>Keep in mind that after an connection is closed, it normally needs some seconds for the ZensaVio core to be ready for a next connection. There is protection already included in the ZensaVio SDK which delays a new connection by 5 seconds after the last one. </description></item>
    /// <item><description>Download applications communicating to ZensaVio needs to be capable to communicate legacy ZensaVio commands in order to enable interoperability. </description></item>
    /// <item><description>ZensaVio decides based on the connection port if a legacy or SL3.00 command is sent. In case the application connects with port 9090 a legacy ZensaVio command set is expected. Every attempt to connect will result in an error connection being closed. These ports can&#39;t be opened in parallel. </description></item>
    /// </list>
    /// 
    /// </summary>
    /// <remarks>
    /// Due to Android Platform limitations the ZensaVioManager needs to listening socket aka server socket and a sending (client) socket.
    /// This implementation gives the developer the ability to influence the number of threads waiting for the server response or clients messages (e.g. HTTP Requests).
    /// This design enabling faster communication and web server thread queue handling will result in a better time behaviour and responsibility.
    /// However, while implementing and integrating the ZensaVioManager it is required to consider the basic implementation which might set a maximum clients to
    /// to three concurrent client at once. The mentioned thread management is implemented in accordance to decoupling thread implementations know in web server development
    /// to ensure performance even for smaller client devices smartphone and tablets.
    /// </remarks>
    [Preserve(AllMembers = true)]
    public interface IZensaVioManager : IEquatable<IZensaVioManager>
    {
        /// <summary>
        /// State is a plain int with a public setter. This contract neither limits its range nor
        /// names its valid values, so callers and implementations must agree on them. The listener
        /// comments imply a usage order: OpenSession once the connection is up, Send only while the
        /// session is open, then CloseSession, then Disconnect or Shutdown. Close any existing
        /// session before opening a new one, because only one session at a time is accepted and a
        /// second open fails.
        /// </summary>
        int State { get; set; }

        /// <summary>
        /// This is read-only and comes from the tachograph when a session opens. It stops being
        /// valid after SessionClosed, or when the tachograph drops the connection after ignition
        /// off or a communication break. Don't cache it across connections; read it again after
        /// each SessionOpened. A new connection made soon after the last one closed is delayed by
        /// about five seconds, so a fresh id is not available at once.
        /// </summary>
        int SessionId { get; }

        /// <summary>
        /// When this is true and a ZensaVio connection is already established, a further
        /// connection attempt is reported through the listener's ConnectionFailed instead of
        /// opening a second link. Toggling it while connected leaves the existing connection in
        /// place. The change affects later attempts, because only one application can talk to
        /// ZensaVio at a time.
        /// </summary>
        bool ExclusiveDownload { get; set; }

        /// <summary>
        /// This identifies the single device this manager controls. A manager is bound to one
        /// ZensaVio device, so a second device needs its own manager instance. The Send priority
        /// argument is a plain int and should be one of LOW, NORMAL, HIGH or THROUGH. Plain Send
        /// uses NORMAL. A LOW message can be interrupted by a HIGH one, while THROUGH is not
        /// interrupted by the sender thread.
        /// </summary>
        string Device { get; }

        // Remarks:
        //     Keep in mind that sending data with ZensaVio during a session attempts to
        //     keep the heartbeat working as well. Further Information can be accessed within
        //     the ZensaVio documentation as provided with the ZensaVio SDK. Most important,
        //     ZensaVio expects a heartbeat during all connects. As soon as the connection
        //     is established a ZensaVio application needs to immediately send in regular
        //     intervals following commands. 04(ZENSAVIO_HEARTBEAT). All responses
        //     by the digital tachograph device as well as every command sent using the send
        //     method will cause the digital tachograph device to ignore the heartbeat message once.
        void Send(ZensaVioMessage msg);
        //
        // Summary:
        //     Overwritten send method to to set sending priority for a message send over
        //     the socket. The provided integer should be one of the predefined priorities:
        //     LOW, NORMAL (default), HIGH, THROUGH. Each priority has different behaviour
        //     of sending. The LOW priority may be interrupted by a HIGH priority, the THROUGH
        //     does not interrupt the Sender thread itself has to run through until Value
        //     is delivered. The send method without declaration of priority sends its messages
        //     as Normal.
        void Send(ZensaVioMessage msg, int priority);
        //
        // Summary:
        //     Remarks:
        //     openSession() should be called automatically once the ZensaVio connection
        //     is established. It initiates a session and triggers the zensaVioManagers sessionOpen()
        //     method. The initial session grants a session Id which will be confirmed by
        //     the digital tachograph device. There are two reasons for a session open message
        //     to fail: Either the digital tachograph device is not ready to accept a session
        //     open yet because its not connected, or because a session is already active.
        //     Only one session a time is supported by the communication protocol but in
        //     case the CoreClient crashed earlier and the existing session was not closed
        //     the ZensaVio SDK delivers a feature called closeSession() which can be executed
        //     before to clear the socket.
        void OpenSession();
        //
        // Summary:
        //     Remarks:
        //     closeSession() will gracefully terminate the session and close the socket.
        //     The client can now initiate a new connection and open session. The core will
        //     update the client application that the session is not any more open anymore
        //     by closing the socket eventually.
        void CloseSession();
        //
        // Summary:
        //     Terminates the connection immediately, notifies the core about discarding the
        //     socket and fails all pending sockets. Use this method carefully.
        void ForceCloseSession();
        //
        // Summary:
        //     Way to gracefully disconnect the ZensaVio client from the DTCO Core. This
        //     method is a preferred way to disconnect/close the upcoming ZensaVioSocket.
        void Disconnect();
        //
        // Summary:
        //     Allows an orderly shutdown of the network infrastructure around the ZensaVio
        //     implementation. Can be used after the close of a session to shutdown ported to
        //     discard associated receiver threads and close the particular sockets if they
        //     refuse to proceed as expected, do not close the communication orderly, etc.
        void Shutdown();
        //
        // Summary:
        //     Can be used to enable or disable the Sender or Receiver manually for debugging
        //     purposes.
        void Sender(bool running);
        //
        // Summary:
        //     Enables to disable the Receiver and the heartbeat mechanism.
        void Receiver(bool running, bool mKeepAlive);

    }
}
