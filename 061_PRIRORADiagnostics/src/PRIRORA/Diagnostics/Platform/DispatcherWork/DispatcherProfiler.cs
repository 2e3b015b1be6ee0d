using System;
using System.Windows.Threading;

namespace PRIRORA.Diagnostics.Platform.DispatcherWork
{
    /// <summary>
    /// Profiles the work of a WPF dispatcher through its hooks: how many operations are queued and have been at most,
    /// and how many completed.
    /// </summary>
    public class DispatcherProfiler
    {
        private readonly object lockObj = new object();
        private readonly Dispatcher dispatcher;
        private int queueDepth;
        private int deepestQueue;
        private int completed;

        /// <summary>
        /// Profiles the dispatcher of the calling thread (the application's dispatcher when called at start-up).
        /// </summary>
        public DispatcherProfiler()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            dispatcher.Hooks.OperationPosted += (s, e) => { lock (lockObj) { deepestQueue = Math.Max(deepestQueue, ++queueDepth); } };
            dispatcher.Hooks.OperationCompleted += (s, e) => { lock (lockObj) { queueDepth--; completed++; } };
            dispatcher.Hooks.OperationAborted += (s, e) => { lock (lockObj) { queueDepth--; } };
        }

        /// <summary>The dispatcher's thread name, its queue now and at its deepest, and the operations completed.</summary>
        public override string ToString()
        {
            lock (lockObj)
            {
                return string.Format("Dispatcher {0}: queue {1}, deepest {2}, completed {3}",
                    dispatcher.Thread.Name ?? dispatcher.Thread.ManagedThreadId.ToString(), queueDepth, deepestQueue, completed);
            }
        }
    }
}
