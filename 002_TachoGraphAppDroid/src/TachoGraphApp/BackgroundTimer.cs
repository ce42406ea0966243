/*
 * Implements a repeating timer on the thread pool. It waits dueTime milliseconds, then runs the
 * callback with its state, waits period milliseconds, and repeats until cancelled. The class is
 * its own CancellationTokenSource, so Dispose stops the loop by cancelling that token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TachoGraphApp;
using TachoGraphApp.Interfaces;

namespace TachoGraphApp
{
    internal sealed class BackgroundTimer : CancellationTokenSource, IBackgroundTimer
    {
        /// <summary>
        /// Shared by all instances: it goes up in each constructor and down in Dispose, and is only
        /// logged.
        /// </summary>
        static int i_count;

        BackgroundTimer()
        {

        }

        public BackgroundTimer(BackgroundTimerCallback callback, object state, int dueTime = 1000, int period = 2000)
        {
            ConsoleManager.WriteLine($"Timer Instance Count {i_count++}");
            // A period of zero or less schedules nothing, so the timer never fires.
            if (period <= 0) return;
            try
            {
                // The first delay uses this instance's Token, so a cancel before dueTime cancels
                // the delay, and OnlyOnRanToCompletion then skips the loop entirely.
                Task.Delay(dueTime, Token).
                    ContinueWith(async (t, s) =>
                    {

                    var tuple = (Tuple<BackgroundTimerCallback, object>)s;
                        while (true)
                        {
                            // Cancellation is checked once per pass. A Dispose during the callback
                            // lets that run finish and one more period elapse before the loop
                            // exits.
                            if (IsCancellationRequested) break;
                            try
                            {
                                // An exception from the callback is logged and the loop keeps
                                // going.
                                await Task.Run(() => tuple.Item1(tuple.Item2));
                            }
                            catch (Exception ex)
                            {
                                ConsoleManager.WriteLine($"Timer Exception(Callback): {ex}");
                            }
                            // The period counts from the end of each callback: with period 2000
                            // and a 500 ms callback, runs start about 2500 ms apart.
                            await Task.Delay(period);
                        }
                    }
                    , Tuple.Create(callback, state),
                    CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"Timer Exception(Constructor): {ex}");
            }
        }

        public void Dispose()
        {
            i_count--;
            try
            {
                // Cancelling ends the loop at its next check and cancels a pending first delay.
                Cancel();
            }catch(Exception ex)
            {
                ConsoleManager.WriteLine($"Timer Exception: {ex}");
            }
        }

    }
}
