/*
 * Receives a command type integer and a command string to send.
 */
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
    public interface ICommandListener
    {
        void OnSendCommand( int iface_command_type, string command_str );
    }
}
