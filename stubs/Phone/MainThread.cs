// Stand-in for the phone's one UI thread (Android's main looper): a single thread that runs what
// is posted to it in order, with a SynchronizationContext so that awaits in the app come back to it,
// timers that post their callback to it, and a way to tell when the app has nothing left to do.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Phone
{
    sealed class MainThread : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Thread thread;
        readonly Action drained;
        readonly Action<Exception> crashed;
        bool running;
        bool stopped;
        int operations;

        /// <param name="drained">runs on this thread each time its queue is empty (the screen is drawn then)</param>
        /// <param name="crashed">what an exception thrown by a posted callback becomes</param>
        public MainThread(Action drained, Action<Exception> crashed)
        {
            this.drained = drained;
            this.crashed = crashed;
            thread = new Thread(Loop) { IsBackground = true, Name = "phone main thread" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                if (stopped)
                    return;
                queue.Enqueue((d, state));
                Monitor.PulseAll(gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                }, null);
                while (!done.Wait(100))
                    lock (gate)
                        if (stopped)
                            return;
            }
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        // async void methods tell their context when they start and end
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void Post(Action action) => Post(_ => action(), null);

        /// <summary>Device.StartTimer: the callback runs on this thread after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (gate)
                    {
                        timers.Remove(timer);
                        timer.Dispose();
                    }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (gate)
            {
                if (stopped)
                    return;
                timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Waits until the app is idle: nothing queued or running here and no request in flight, for
        /// a short while (longer while an async void handler is still under way, unless the app waits
        /// for the user). Timers that are merely pending do not count. False after the limit.
        /// </summary>
        public bool WaitIdle(TimeSpan limit, Func<bool> waitsForUser)
        {
            var clock = Stopwatch.StartNew();
            TimeSpan? quietSince = null;
            while (clock.Elapsed < limit)
            {
                bool busy;
                lock (gate)
                    busy = !stopped && (queue.Count > 0 || running);
                if (busy || Network.InFlight > 0)
                    quietSince = null;
                else
                {
                    quietSince = quietSince ?? clock.Elapsed;
                    var needed = Volatile.Read(ref operations) > 0 && !waitsForUser()
                        ? TimeSpan.FromMilliseconds(500) : TimeSpan.FromMilliseconds(30);
                    if (clock.Elapsed - quietSince >= needed)
                        return true;
                }
                Thread.Sleep(2);
            }
            return false;
        }

        public void Stop()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                foreach (var timer in timers)
                    timer.Dispose();
                timers.Clear();
                Monitor.PulseAll(gate);
            }
            if (!IsCurrent)
                thread.Join(TimeSpan.FromSeconds(5));
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback callback, object state) item;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopped)
                        Monitor.Wait(gate);
                    if (stopped)
                        return;
                    item = queue.Dequeue();
                    running = true;
                }
                Run(() => item.callback(item.state));
                bool empty;
                lock (gate)
                    empty = queue.Count == 0;
                if (empty)
                    Run(drained);
                lock (gate)
                    running = false;
            }
        }

        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                crashed(e);
            }
        }
    }
}
