// Stands in for Android.OS.Looper: the one UI thread. Callbacks (delayed ones by due time) queue here and run on the
// thread that drives the app; its SynchronizationContext brings await continuations back and counts async-void work.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        private readonly List<(DateTime Due, long Seq, Action Run)> _queue = new List<(DateTime, long, Action)>();
        private readonly LooperContext _context;
        private long _seq;
        private int _pending;
        private Thread _thread;

        private Looper()
        {
            _context = new LooperContext(this);
        }

        public static Looper MainLooper { get; private set; }

        // Hears what a callback threw (on Android the app would crash).
        public static Action<System.Exception> UncaughtException { get; set; }

        // Makes the calling thread the UI thread of a fresh main looper.
        public static void Prepare()
        {
            MainLooper = new Looper();
            MainLooper.Enter();
        }

        internal bool IsCurrentThread => _thread == Thread.CurrentThread;

        internal void Post(Action action, long delayMillis = 0)
        {
            lock (_queue)
            {
                var item = (DateTime.UtcNow.AddMilliseconds(delayMillis), _seq++, action);
                var i = _queue.FindIndex(x => x.Due > item.Item1);
                _queue.Insert(i < 0 ? _queue.Count : i, item);
                Monitor.PulseAll(_queue);
            }
        }

        // Runs queued callbacks until none is due within the limit and no async-void work is pending; false if the
        // limit passed first.
        public bool RunUntilIdle(TimeSpan limit)
        {
            return Run(limit, true);
        }

        // Runs callbacks as they come for the whole time (for work the looper cannot see coming, such as the ticks of
        // a System.Timers.Timer that post to the UI thread).
        public void RunFor(TimeSpan time)
        {
            Run(time, false);
        }

        private bool Run(TimeSpan limit, bool stopWhenIdle)
        {
            Enter();
            var deadline = DateTime.UtcNow + limit;
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    var now = DateTime.UtcNow;
                    if (_queue.Count > 0 && _queue[0].Due <= now)
                    {
                        next = _queue[0].Run;
                        _queue.RemoveAt(0);
                    }
                    else if (stopWhenIdle && _pending == 0 && (_queue.Count == 0 || _queue[0].Due > deadline))
                    {
                        return true;
                    }
                    else if (now >= deadline)
                    {
                        return !stopWhenIdle;
                    }
                    else
                    {
                        var until = _queue.Count > 0 && _queue[0].Due < deadline ? _queue[0].Due : deadline;
                        Monitor.Wait(_queue, until - now);
                        continue;
                    }
                }
                Dispatch(next);
            }
        }

        private static void Dispatch(Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception ex)
            {
                UncaughtException?.Invoke(ex);
            }
        }

        private void Enter()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        private sealed class LooperContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _looper.Post(() => d(state));
            }

            public override void OperationStarted()
            {
                lock (_looper._queue)
                {
                    _looper._pending++;
                }
            }

            public override void OperationCompleted()
            {
                lock (_looper._queue)
                {
                    _looper._pending--;
                    Monitor.PulseAll(_looper._queue);
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
