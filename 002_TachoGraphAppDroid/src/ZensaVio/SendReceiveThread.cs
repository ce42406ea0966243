/*
 * The constructor starts a named thread that makes one call into an IZensaVioManager. A thread
 * named exactly "Sender" calls Sender(true), and any other name calls Receiver(true, false). If
 * the matching blocked flag is set, a console message takes the place of that call.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TachoGraphApp.DTCOZensaVioLib.SLInterface;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;

namespace TachoGraphApp.Droid.ZensaVio
{
    /// <summary>
    /// Runs one ZensaVio loop on its own thread, and the thread name chooses which loop.
    /// </summary>
    [Preserve(AllMembers = true)] 
    public class SendReceiveThread
    {
        public Thread thread;
        private IZensaVioManager slm;
        
        public bool is_sender_blocked;
        public bool is_reciver_blocked;

        public SendReceiveThread(string name, IZensaVioManager sm)
        {
            // Run reads these flags once, after Start. A caller that sets them after construction
            // affects Run only if Run has not yet reached its check.
            is_sender_blocked = is_reciver_blocked = false;
           
            // The thread field and its name are set before Start because Run reads both to choose
            // its branch.
            thread = new Thread(new ThreadStart(this.Run));
            slm = sm;
            thread.Name = name;
            thread.Start();
        }

        private void Run()
        {
            try
            {
                if (thread.Name == "Sender")
                {
                    if (!is_sender_blocked)
                        slm.Sender(true);
                    else
                        ConsoleManager.WriteLine("-------------Sender Blocked----------------");

                }
                else
                {
                    if (!is_reciver_blocked)
                    {
                        slm.Receiver(true, false);
                    }
                    else
                        ConsoleManager.WriteLine("-------------Receiver Blocked----------------");

                }
            }
            catch (ThreadAbortException e)
            {
                // Only ThreadAbortException is caught here, and other exceptions from Sender or
                // Receiver are not handled.
                ConsoleManager.WriteLine("Thread is aborted and the code is " + e.ExceptionState);
            }


        }
    }
}
