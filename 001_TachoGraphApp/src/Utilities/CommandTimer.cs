/*
 * Wraps Device.StartTimer in a timer that runs an action every interval until Stop is called. Stop
 * cancels the token captured by earlier Start calls and installs a fresh one, so a later Start
 * begins a new, independent timer.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities
{
    public class CommandTimer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;
        private CancellationTokenSource cancellation;

        public CommandTimer(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
            this.cancellation = new CancellationTokenSource();
        }

        public void Start()
        {
            CancellationTokenSource cts = this.cancellation; // safe copy
            Device.StartTimer(this.timespan,
                () =>
                {
                    // Cancellation is only noticed at the next tick, so one more interval can pass
                    // after Stop; the timer then ends without running the callback.
                    if (cts.IsCancellationRequested) return false;
                    this.callback();
                    // return true to repeat counting, false to stop timer
                    return true;
                });
        }

        public void Stop()
        {
            Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
        }
    }
}
