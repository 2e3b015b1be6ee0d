using System;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib.Timing
{
    /// <summary>
    /// Calls an action once for a batch of requests: the first request starts a wait of the
    /// given interval, further requests during the wait join it, and the action then runs once
    /// on a pool thread. A request made while the action runs starts a new batch.
    /// </summary>
    public sealed class NoArgumentsBatcher : IDisposable
    {
        private readonly string name;
        private readonly TraceSource trace;
        private readonly Action action;
        private readonly Timer timer;
        private readonly object sync = new object();
        private bool pending;
        private bool disposed;

        public NoArgumentsBatcher(string name, TraceSource trace, Action action, int intervalMilliseconds)
        {
            this.name = name;
            this.trace = trace;
            this.action = action ?? throw new ArgumentNullException(nameof(action));
            Interval = intervalMilliseconds;
            timer = new Timer(OnElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        public int Interval { get; }

        public void RequestToCallAction()
        {
            lock (sync)
            {
                if (disposed || pending) { return; }
                pending = true;
                timer.Change(Interval, Timeout.Infinite);
            }
        }

        private void OnElapsed(object state)
        {
            lock (sync)
            {
                if (disposed) { return; }
                pending = false;
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                trace?.TraceEvent(TraceEventType.Error, 0, "{0}: the batched action failed: {1}", name, ex);
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (disposed) { return; }
                disposed = true;
            }
            timer.Dispose();
        }
    }
}
