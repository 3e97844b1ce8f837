// Stand-in for Android's main looper (Android.OS.Looper with the main thread's message queue):
// the one thread that runs the app's UI work. The host runs Loop on its main thread; the Forms
// platform (Forms.Init) posts BeginInvokeOnMainThread, timers and animation ticks to it, and the
// thread's SynchronizationContext posts here too, so awaits in UI code resume on the main thread.
// An exception thrown by posted work is not caught: it ends the loop and the process, as an
// uncaught exception on Android's main thread ends the app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        private static readonly Looper _mainLooper = new Looper();

        private readonly object _lock = new object();
        private readonly PriorityQueue<Action, (long, long)> _queue = new PriorityQueue<Action, (long, long)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _lSequence;
        private Thread _thread;
        private bool _bQuit;

        private Looper()
        {
        }

        /// <summary>
        /// The main thread's looper.
        /// </summary>
        public static Looper MainLooper
        {
            get { return _mainLooper; }
        }

        /// <summary>
        /// Whether the calling thread is the one running the loop.
        /// </summary>
        public bool IsCurrentThread
        {
            get { return _thread == Thread.CurrentThread; }
        }

        /// <summary>
        /// Queues action to run on the loop's thread after the work already queued.
        /// </summary>
        public void Post(Action action)
        {
            PostDelayed(action, TimeSpan.Zero);
        }

        /// <summary>
        /// Queues action to run on the loop's thread once delay has passed.
        /// </summary>
        public void PostDelayed(Action action, TimeSpan delay)
        {
            lock (_lock)
            {
                long lDue = _clock.ElapsedMilliseconds + (long)Math.Max(0, delay.TotalMilliseconds);
                _queue.Enqueue(action, (lDue, _lSequence++));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Host hook: runs the queued work on the calling thread, which becomes the main thread,
        /// until Quit is called.
        /// </summary>
        public void Loop()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));

            while (true)
            {
                Action action;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_bQuit)
                            return;
                        if (_queue.TryPeek(out action, out (long Due, long) next))
                        {
                            long lWait = next.Due - _clock.ElapsedMilliseconds;
                            if (lWait <= 0)
                            {
                                _queue.Dequeue();
                                break;
                            }
                            Monitor.Wait(_lock, (int)Math.Min(lWait, int.MaxValue));
                        }
                        else
                        {
                            Monitor.Wait(_lock);
                        }
                    }
                }
                action();
            }
        }

        /// <summary>
        /// Host hook: ends Loop once the work now running returns; work still queued is dropped.
        /// </summary>
        public void Quit()
        {
            lock (_lock)
            {
                _bQuit = true;
                Monitor.PulseAll(_lock);
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
