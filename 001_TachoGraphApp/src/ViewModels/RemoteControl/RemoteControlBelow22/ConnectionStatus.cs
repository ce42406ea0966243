/*
 * Connection states with explicit values 0 to 5; NONE is the default, and WRONG_PIN and
 * OLD_SESSION are distinct outcomes.
 */
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{

    public enum ConnectionStatus
    {
        NONE = 0,
        CONNECTING = 1,
        CONNECTED = 2,
        DISCONNECTED = 3,
        WRONG_PIN = 4,
        OLD_SESSION = 5


    }
}
