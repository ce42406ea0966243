/*
 * Delivers a finished command string to a caller-supplied DeliverCommand callback through the
 * shared Instance; HMIUtility.FormCommand builds its commands and sends them this way.
 */
namespace TachoGraphApp.Utilities
{
    public class CommandCreator
    {
        public CommandCreator() { }

        /// <summary>
        /// The nested holder makes the runtime create the shared instance the first time Instance
        /// is read.
        /// </summary>
        private class InstanceHolder
        {
            internal static readonly CommandCreator INSTANCE = new CommandCreator();
        }

        public static CommandCreator Instance
        {
            get
            {
                return InstanceHolder.INSTANCE;
            }
        }

        public virtual void NotifyCommandCreated(DeliverCommand notify, string finalCommand)
        {
            // A null callback is skipped silently, so the command is dropped.
            if (notify != null )
                notify.CommandCreated(finalCommand);
        }



        public interface DeliverCommand
        {
            //call back implentation
            void CommandCreated(string finalCommand);
        }
    }
}
