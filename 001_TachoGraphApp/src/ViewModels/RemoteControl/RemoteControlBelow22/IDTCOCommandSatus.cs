/*
 * Reports a command's success or error along with the command name, and delivers LCD data strings.
 */
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
    public interface IDTCOCommandSatus
    {
        void OnCommandSuccess( string command,string data );

        void OnCommandError( string command,string error );

        void OnLcdDataReady(string lcdData);
    }
}
