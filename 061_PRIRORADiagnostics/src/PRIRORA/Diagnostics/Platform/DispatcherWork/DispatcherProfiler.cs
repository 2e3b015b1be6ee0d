using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace PRIRORA.Diagnostics.Platform.DispatcherWork
{
    /// <summary>
    /// Profiles the work of a WPF dispatcher through its hooks: for each priority, how many operations ran, how
    /// long they waited in the queue and how long they ran, and how deep the queue has been.
    /// </summary>
    public class DispatcherProfiler
    {
        /// <summary>
        /// The figures kept for one priority. Times are in milliseconds.
        /// </summary>
        public class PriorityStatistics
        {
            public int Completed { get; internal set; }
            public int Aborted { get; internal set; }
            public double TotalWaitMs { get; internal set; }
            public double MaxWaitMs { get; internal set; }
            public double TotalRunMs { get; internal set; }
            public double MaxRunMs { get; internal set; }
        }

        private readonly object lockObj = new object();
        private readonly Dispatcher dispatcher;
        private readonly Dictionary<DispatcherOperation, long> postedAt = new Dictionary<DispatcherOperation, long>();
        private readonly Dictionary<DispatcherOperation, long> startedAt = new Dictionary<DispatcherOperation, long>();
        private readonly Dictionary<DispatcherPriority, PriorityStatistics> statistics = new Dictionary<DispatcherPriority, PriorityStatistics>();
        private int deepestQueue;
        private bool running;

        /// <summary>
        /// Profiles the dispatcher of the calling thread (the application's dispatcher when called at start-up),
        /// starting at once.
        /// </summary>
        public DispatcherProfiler()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            Start();
        }

        /// <summary>The dispatcher's thread name, for the reports.</summary>
        public string DispatcherName => dispatcher.Thread.Name ?? dispatcher.Thread.ManagedThreadId.ToString();

        public bool Running
        {
            get { lock (lockObj) { return running; } }
        }

        /// <summary>Operations posted and not yet completed or aborted.</summary>
        public int QueueDepth
        {
            get { lock (lockObj) { return postedAt.Count; } }
        }

        public int DeepestQueue
        {
            get { lock (lockObj) { return deepestQueue; } }
        }

        public void Start()
        {
            lock (lockObj)
            {
                if (running)
                {
                    return;
                }
                running = true;
            }
            dispatcher.Hooks.OperationPosted += OnOperationPosted;
            dispatcher.Hooks.OperationStarted += OnOperationStarted;
            dispatcher.Hooks.OperationCompleted += OnOperationCompleted;
            dispatcher.Hooks.OperationAborted += OnOperationAborted;
        }

        /// <summary>
        /// Stops profiling; the figures so far are kept. Operations still queued are forgotten.
        /// </summary>
        public void Stop()
        {
            lock (lockObj)
            {
                if (!running)
                {
                    return;
                }
                running = false;
                postedAt.Clear();
                startedAt.Clear();
            }
            dispatcher.Hooks.OperationPosted -= OnOperationPosted;
            dispatcher.Hooks.OperationStarted -= OnOperationStarted;
            dispatcher.Hooks.OperationCompleted -= OnOperationCompleted;
            dispatcher.Hooks.OperationAborted -= OnOperationAborted;
        }

        public void Reset()
        {
            lock (lockObj)
            {
                statistics.Clear();
                deepestQueue = postedAt.Count;
            }
        }

        /// <summary>A copy of the figures, by priority, highest priority first.</summary>
        public List<KeyValuePair<DispatcherPriority, PriorityStatistics>> GetStatistics()
        {
            lock (lockObj)
            {
                return statistics.OrderByDescending(s => s.Key).Select(s => new KeyValuePair<DispatcherPriority, PriorityStatistics>(s.Key, new PriorityStatistics
                {
                    Completed = s.Value.Completed,
                    Aborted = s.Value.Aborted,
                    TotalWaitMs = s.Value.TotalWaitMs,
                    MaxWaitMs = s.Value.MaxWaitMs,
                    TotalRunMs = s.Value.TotalRunMs,
                    MaxRunMs = s.Value.MaxRunMs
                })).ToList();
            }
        }

        private void OnOperationPosted(object sender, DispatcherHookEventArgs e)
        {
            lock (lockObj)
            {
                postedAt[e.Operation] = Stopwatch.GetTimestamp();
                deepestQueue = Math.Max(deepestQueue, postedAt.Count);
            }
        }

        private void OnOperationStarted(object sender, DispatcherHookEventArgs e)
        {
            lock (lockObj)
            {
                long posted;
                var now = Stopwatch.GetTimestamp();
                startedAt[e.Operation] = now;
                // An operation posted before profiling started has no wait time.
                if (postedAt.TryGetValue(e.Operation, out posted))
                {
                    var waitMs = ToMs(now - posted);
                    var stats = StatisticsFor(e.Operation.Priority);
                    stats.TotalWaitMs += waitMs;
                    stats.MaxWaitMs = Math.Max(stats.MaxWaitMs, waitMs);
                }
            }
        }

        private void OnOperationCompleted(object sender, DispatcherHookEventArgs e)
        {
            lock (lockObj)
            {
                long started;
                var stats = StatisticsFor(e.Operation.Priority);
                stats.Completed++;
                if (startedAt.TryGetValue(e.Operation, out started))
                {
                    var runMs = ToMs(Stopwatch.GetTimestamp() - started);
                    stats.TotalRunMs += runMs;
                    stats.MaxRunMs = Math.Max(stats.MaxRunMs, runMs);
                    startedAt.Remove(e.Operation);
                }
                postedAt.Remove(e.Operation);
            }
        }

        private void OnOperationAborted(object sender, DispatcherHookEventArgs e)
        {
            lock (lockObj)
            {
                StatisticsFor(e.Operation.Priority).Aborted++;
                startedAt.Remove(e.Operation);
                postedAt.Remove(e.Operation);
            }
        }

        private PriorityStatistics StatisticsFor(DispatcherPriority priority)
        {
            PriorityStatistics stats;
            if (!statistics.TryGetValue(priority, out stats))
            {
                stats = new PriorityStatistics();
                statistics.Add(priority, stats);
            }
            return stats;
        }

        private static double ToMs(long ticks)
        {
            return ticks * 1000.0 / Stopwatch.Frequency;
        }
    }
}
