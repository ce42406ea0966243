namespace TachoGraphApp.DTCOZensaVioLib.Listener
{
    // Remarks:
    //     Interface definition for receiving updates about the connection to the ZensaVio
    //     server as well as updates on incoming messages.
    using TachoGraphApp.DTCOZensaVioLib.SLException;
    using TachoGraphApp.DTCOZensaVioLib.SLUtil;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Expected order for one connection: ConnectionEstablished, then SessionOpened with its id,
    /// then any number of Receive calls, then SessionClosed or ConnectionLost. ConnectionFailed
    /// comes in place of ConnectionEstablished when the link cannot be set up, including when
    /// exclusive download mode is on and a connection already exists. A session id must not be used
    /// after SessionClosed; the next SessionOpened brings a new one. Receive is meant to run off
    /// the UI thread, so it must not block, and any view update it makes has to be marshalled to
    /// the main thread. Busy reports a message the manager was not ready for, for example an open
    /// request sent before the previous disconnect finished. Every callback passes the
    /// ZensaVioClient that raised it, so one listener can serve several clients if it checks that
    /// argument.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ZensaVioListener
    {
        // Summary:
        //     ConnectionEstablished() is automatically invoked once the connection to ZensaVios
        //     Host was successfully established. Everything works fine and the connection
        //     is active. The connectionEstablished() method will not be triggered again
        //     until the connection was terminated in the first place. In case of an established
        //     connection nothing else should happen than waiting for bytes to receive by
        //     the receiveMessage() method.
        void ConnectionEstablished(ZensaVioClient client);
        //
        // Summary:
        //     ConnectionFailed() is automatically invoked once the connection to the ZensaVio device
        //     could not be connected or the Exclusive Download Mode is activated and a Zensavio
        //     Connection was already established between TachoGraph App and Zensavio, in this case the TachoGraph App will now know about
        //     the running connection it was unable to connect to tacho graph device.
        void ConnectionFailed(ZensaVioClient client);
        //
        // Summary:
        //     ConnectionLost() is automatically invoked once the connection to the digital
        //     tachograph is lost. This may occur due to ignition off while downloading or
        //     too big connection latency.
        void ConnectionLost(ZensaVioClient client);
        //
        // Summary:
        //     Remarks:
        //     SessionOpened() is called automatically and after establishing a socket connection
        //     between DTC0 and ZensaVio using the openSessionListener and delivers the unique
        //     session Id. This method will only be triggered once after the connection
        //     is established. Every session open request after the connection is up and
        //     running will fail. The session Id will invalidate after the connection was
        //     closed by the digital tachograph due to ignition off or interrupted communication.
        void SessionOpened(ZensaVioClient client,int id);
        //
        // Summary:
        //     sessionClosed() will be triggered automatically by the DTC0 device once the
        //     connection was terminated or closed due to regular operation (tacho communication
        //     done or interrupt by disconnect of driver card, ignition off). After a connection
        //     was closed the next session open will fail having the Busy method being triggered.
        //     However, the connection once is established will no longer be closed by connectionFailed
        //     but sessionClosed. The session Id invalids after this method is called. The
        //     next session open will establish a new session with a new Id.
        void SessionClosed(ZensaVioClient client);
        //
        // Summary:
        //     Remarks:
        //     receiveMessage() will be triggered every time the digital tachograph device
        //     calls out to the client application with the provided message or status. This
        //     method should run off the main thread (UI thread) of the application in order
        //     to keep the system performant and prevent ANR (application not responding).
        //     The given message or status will be converted to a ZensaVioMessage for easy
        //     consumption. Byte content can easiliy read out by applying getter or setter
        //     methods.
        void Receive(ZensaVioClient client, ZensaVioMessage msg);
        //
        // Summary:
        //     error() method will be called to inform the application about any source of
        //     error within the ZensaVio manager and the connected device. The appearance
        //     of ZensaVioErrors is a strong sign for implementation or management failure
        //     as well as for definition errors of the ZensaVio protocoll software packages
        //     between the device and the client application.
        void Error(ZensaVioClient client, ZensaVioError ex);
        //
        // Summary:
        //     Remarks:
        //     busy() notifies the application interface about trying to interact while the
        //     SLManager wasn't ready to accept or send the sent messages. This can happen
        //     for instance while the ZensaVio functionality was instable while a disconnect
        //     wasn't finished but a new session Open request was sent. OpenSession will
        //     fail due to the connection was supposed to be closed first.
        void Busy(ZensaVioClient client, ZensaVioMessage msg);

    }
}
