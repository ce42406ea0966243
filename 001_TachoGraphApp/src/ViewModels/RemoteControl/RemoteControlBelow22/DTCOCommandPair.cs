/*
 * Holds a command string, the reply expected for it and the listener to notify about its status;
 * all three are set by the constructor and stay publicly settable.
 */
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
    public class DTCOCommandPair
    {
        public string Command { get; set; }
        public string ExpectedCommand { get; set; }
		public IDTCOCommandSatus Listener { get; set; }
		public DTCOCommandPair(string _Command, string _ExpectedCommand,IDTCOCommandSatus _Listener)
        {
			Command = _Command;
			ExpectedCommand = _ExpectedCommand;
			Listener = _Listener;

		}

	}
}
