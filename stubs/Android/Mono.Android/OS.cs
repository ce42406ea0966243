// Stand-in for Android.OS: the main Looper with its message queue (run by AndroidHost on the main
// thread, with a SynchronizationContext so awaits come back to it), Handler, Bundle, Binder, Build
// and AsyncTask (background work on a pool thread, results on the main thread).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public static class SystemClock
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Counts from the first use of this class, not from boot as Android's SystemClock does.
        /// </summary>
        public static long UptimeMillis() => clock.ElapsedMilliseconds;
    }

    public sealed class Looper : Java.Lang.Object
    {
        static Looper main;
        [ThreadStatic] static Looper current;

        Looper() { Thread = Thread.CurrentThread; Queue = new MessageQueue(); }

        public static Looper MainLooper => main;
        public Thread Thread { get; }
        public MessageQueue Queue { get; }
        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static Looper MyLooper() => current;

        public static void Prepare()
        {
            if (current != null) throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            current = new Looper();
        }

        public static void PrepareMainLooper()
        {
            // Unlike Android, which throws when the main looper is already prepared, a call from
            // another thread replaces it.
            Prepare();
            main = current;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(new Handler(main)));
        }

        /// <summary>Runs this thread's queue until Quit; an exception thrown by a message ends the process, as on a phone.</summary>
        public static void Loop() => (current ?? throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.")).Queue.Run();

        public void Quit() => Queue.Quit();
    }

    public sealed class MessageQueue : Java.Lang.Object
    {
        public interface IIdleHandler { bool QueueIdle(); }

        sealed class Message { public long When, Seq; public Action Callback; }

        readonly List<Message> messages = new List<Message>();
        readonly List<IIdleHandler> idleHandlers = new List<IIdleHandler>();
        long seq;
        bool quitting;

        internal MessageQueue() { }

        public void AddIdleHandler(IIdleHandler handler) { lock (messages) idleHandlers.Add(handler); }
        public void RemoveIdleHandler(IIdleHandler handler) { lock (messages) idleHandlers.Remove(handler); }

        internal bool Enqueue(Handler target, Action callback, long delayMillis)
        {
            var m = new Message { When = SystemClock.UptimeMillis() + Math.Max(0, delayMillis), Callback = callback };
            lock (messages)
            {
                if (quitting) return false;
                m.Seq = seq++;
                int i = messages.Count;
                while (i > 0 && messages[i - 1].When > m.When) i--;
                messages.Insert(i, m);
                Monitor.PulseAll(messages);
            }
            return true;
        }

        internal void Quit()
        {
            lock (messages) { quitting = true; messages.Clear(); Monitor.PulseAll(messages); }
        }

        internal void Run()
        {
            bool idleDone = false;
            while (true)
            {
                Message next = null;
                IIdleHandler[] idle = null;
                lock (messages)
                {
                    while (next == null && idle == null)
                    {
                        if (quitting) return;
                        long now = SystemClock.UptimeMillis();
                        if (messages.Count > 0 && messages[0].When <= now)
                        {
                            next = messages[0];
                            messages.RemoveAt(0);
                        }
                        else if (!idleDone && idleHandlers.Count > 0)
                        {
                            idle = idleHandlers.ToArray();
                            idleDone = true;
                        }
                        else
                            Monitor.Wait(messages, messages.Count > 0 ? (int)Math.Max(1, messages[0].When - now) : Timeout.Infinite);
                    }
                }
                if (next != null)
                {
                    idleDone = false;
                    next.Callback();
                    continue;
                }
                foreach (var h in idle)
                    if (!h.QueueIdle()) RemoveIdleHandler(h);
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()")) { }
        public Handler(Looper looper) { Looper = looper; }

        public Looper Looper { get; }

        public bool Post(Action action) => Looper.Queue.Enqueue(this, action, 0);
        public bool PostDelayed(Action action, long delayMillis) => Looper.Queue.Enqueue(this, action, delayMillis);
    }

    /// <summary>Posts continuations of awaits made on the main thread back to its looper, as Android's UI context does.</summary>
    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Handler handler;

        public LooperSynchronizationContext(Handler handler) { this.handler = handler; }

        public override SynchronizationContext CreateCopy() => this;
        public override void Post(SendOrPostCallback d, object state) => handler.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (handler.Looper.IsCurrentThread) { d(state); return; }
            System.Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                handler.Post(() => { try { d(state); } catch (System.Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw error;
        }
    }

    public interface IParcelable { }

    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
    }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        int executed;
        volatile bool cancelled;

        public bool IsCancelled => cancelled;

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPreExecute() { }
        protected virtual void OnPostExecute(Java.Lang.Object result) { }
        protected virtual void OnCancelled() { }

        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            if (Interlocked.Exchange(ref executed, 1) != 0)
                throw new Java.Lang.IllegalStateException("Cannot execute task: the task has already been executed (a task can be executed only once)");
            OnPreExecute();
            // Tasks run in parallel on the pool here; Android's Execute runs them one at a time.
            Task.Run(() =>
            {
                var result = DoInBackground(@params);
                Content.MainThread.Post(() => { if (cancelled) OnCancelled(); else OnPostExecute(result); });
            });
            return this;
        }

        public bool Cancel(bool mayInterruptIfRunning)
        {
            // mayInterruptIfRunning is ignored, and a task that has already finished still returns
            // true, unlike Android.
            if (cancelled) return false;
            cancelled = true;
            return true;
        }
    }
}
