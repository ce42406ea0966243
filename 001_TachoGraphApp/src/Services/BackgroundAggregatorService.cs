/*
 * Keeps a registry of periodic-task factories keyed by task type, and on Start runs one new
 * instance of each on the thread pool until Stop. Start and Stop share the running token source
 * under the same lock as the registry. Each loop waits Interval, then runs StartJob, and ends on
 * false, on cancellation or on an exception, which is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Messages;
using Xamarin.Forms;

namespace TachoGraphApp.Services
{
    /// <summary>
    /// Runs the registered periodic tasks while the platform's background service runs: each task
    /// is created when the service starts and its StartJob runs every Interval until it returns
    /// false or the service stops.
    /// </summary>
    public class BackgroundAggregatorService
    {
        static readonly Dictionary<Type, Func<IPeriodicTask>> schedules = new Dictionary<Type, Func<IPeriodicTask>>();

        public static BackgroundAggregatorService Instance { get; } = new BackgroundAggregatorService();

        CancellationTokenSource running;

        BackgroundAggregatorService()
        {
        }

        public static void Add<T>(Func<T> schedule) where T : IPeriodicTask
        {
            lock (schedules)
            {
                // Adding the same type again replaces its factory; a task added after Start runs
                // only from the next Start.
                schedules[typeof(T)] = () => schedule();
            }
        }

        /// <summary>
        /// Asks the platform to start its background service, which starts this aggregator.
        /// </summary>
        public static void StartBackgroundService()
        {
            MessagingCenter.Send(new StartLongRunningTask(), "StartLongRunningTask");
        }

        public static void StopBackgroundService()
        {
            MessagingCenter.Send(new StopLongRunningTask(), "StopLongRunningTask");
        }

        public void Start()
        {
            List<Func<IPeriodicTask>> factories;
            CancellationToken token;
            lock (schedules)
            {
                // A second Start while tasks run does nothing, so no task runs twice.
                if (running != null)
                {
                    return;
                }
                running = new CancellationTokenSource();
                token = running.Token;
                // The factories are copied under the lock so that the instances are created
                // outside it.
                factories = schedules.Values.ToList();
            }
            foreach (var factory in factories)
            {
                Task.Run(() => Run(factory(), token));
            }
        }

        public void Stop()
        {
            lock (schedules)
            {
                // Cancelling ends every pending delay at once; clearing the field lets a later
                // Start begin fresh instances.
                running?.Cancel();
                running = null;
            }
        }

        static async Task Run(IPeriodicTask task, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // The first job runs one Interval after Start, not at once; on Stop the delay
                    // throws TaskCanceledException, which ends the loop silently.
                    await Task.Delay(task.Interval, token);
                    if (token.IsCancellationRequested || !await task.StartJob())
                    {
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }
    }
}
