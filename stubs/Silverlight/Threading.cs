// Stand-in for the Silverlight runtime: the one UI thread's queue, its SynchronizationContext and timers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// Runs queued work and due timers on the thread that pumps it. Its SynchronizationContext brings
    /// WebClient completions back onto that thread and counts the downloads still running.
    /// </summary>
    public class Dispatcher
    {
        private readonly object _lock = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<DispatcherTimer> _timers = new List<DispatcherTimer>();
        private readonly DispatcherSynchronizationContext _context;
        private int _pendingOperations;

        internal Dispatcher()
        {
            _context = new DispatcherSynchronizationContext(this);
        }

        /// <summary>Set when the application has ended; nothing more is run.</summary>
        internal bool IsStopped { get; set; }

        /// <summary>Nothing queued and no download waiting for its answer.</summary>
        internal bool IsIdle
        {
            get
            {
                lock (_lock)
                {
                    return _queue.Count == 0 && _pendingOperations == 0;
                }
            }
        }

        /// <summary>
        /// Returns nothing here, while Silverlight's BeginInvoke returns a DispatcherOperation; the
        /// action runs only once some thread calls Pump.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            this.Post(a);
        }

        internal void Post(Action a)
        {
            lock (_lock)
            {
                _queue.Enqueue(a);
                Monitor.PulseAll(_lock);
            }
        }

        internal void OperationStarted()
        {
            lock (_lock)
            {
                _pendingOperations++;
            }
        }

        internal void OperationCompleted()
        {
            lock (_lock)
            {
                _pendingOperations--;
                Monitor.PulseAll(_lock);
            }
        }

        internal void AddTimer(DispatcherTimer timer)
        {
            lock (_lock)
            {
                if (!_timers.Contains(timer))
                {
                    _timers.Add(timer);
                }
                Monitor.PulseAll(_lock);
            }
        }

        internal void RemoveTimer(DispatcherTimer timer)
        {
            lock (_lock)
            {
                _timers.Remove(timer);
            }
        }

        /// <summary>Runs queued work and due timers until the condition holds or the deadline passes.</summary>
        internal void Pump(DateTime deadline, Func<bool> until)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                while (!this.IsStopped && (until == null || !until()))
                {
                    Action next = null;
                    lock (_lock)
                    {
                        var now = DateTime.UtcNow;
                        var due = _timers.Where(t => t.NextTick <= now).OrderBy(t => t.NextTick).FirstOrDefault();
                        if (_queue.Count > 0)
                        {
                            next = _queue.Dequeue();
                        }
                        else if (due != null)
                        {
                            next = due.Fire;
                        }
                        else if (now >= deadline)
                        {
                            return;
                        }
                        else
                        {
                            var wake = _timers.Count == 0 ? deadline : _timers.Min(t => t.NextTick);
                            if (wake > deadline)
                            {
                                wake = deadline;
                            }
                            var wait = wake - now;
                            Monitor.Wait(_lock, wait < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : wait);
                            continue;
                        }
                    }
                    Run(next);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>An exception escaping the work goes to Application.UnhandledException.</summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var app = Application.Current;
                if (app == null || !app.RaiseUnhandledException(ex))
                {
                    Silverlight.Host.Fail(ex);
                }
            }
        }

        private class DispatcherSynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher _dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _dispatcher.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                d(state);
            }

            public override void OperationStarted()
            {
                _dispatcher.OperationStarted();
            }

            public override void OperationCompleted()
            {
                _dispatcher.OperationCompleted();
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherTimer()
        {
            _dispatcher = Deployment.Current.Dispatcher;
        }

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        internal DateTime NextTick { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            this.IsEnabled = true;
            this.NextTick = DateTime.UtcNow + this.Interval;
            _dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            this.IsEnabled = false;
            _dispatcher.RemoveTimer(this);
        }

        internal void Fire()
        {
            this.NextTick = DateTime.UtcNow + this.Interval;
            if (this.Tick != null)
            {
                this.Tick(this, EventArgs.Empty);
            }
        }
    }
}
