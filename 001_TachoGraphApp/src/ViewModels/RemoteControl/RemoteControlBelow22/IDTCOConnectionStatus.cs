/*
 * Reports ConnectionStatus changes, and connection failures with an error message.
 */
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
    public interface IDTCOConnectionStatus
    {
        void OnConnectionStatusChanged( ConnectionStatus status );

        void OnConnectionFailure( string error );
    }
}
