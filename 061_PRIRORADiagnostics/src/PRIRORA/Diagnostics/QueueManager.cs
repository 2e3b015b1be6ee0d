using System.Collections.Generic;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// A queue whose depth the "QueueList" commands show: the thread that serves it, how deep it is
    /// now and has ever been, its limit (null for none) and whether its thread is running.
    /// </summary>
    public interface IManagedQueue
    {
        string ThreadName { get; }

        int CurrentDepth { get; }

        int DeepestDepth { get; }

        int? MaxDepth { get; }

        bool Running { get; }
    }

    /// <summary>
    /// Registry of the process's queues, listed by the "QueueList" commands and the export report.
    /// </summary>
    public static class QueueManager
    {
        private static readonly List<QueueInfo> s_queues = new List<QueueInfo>();

        /// <summary>
        /// A registered queue with the index it was given when it was added.
        /// </summary>
        public class QueueInfo
        {
            public QueueInfo(int queueIndex, IManagedQueue queue)
            {
                QueueIndex = queueIndex;
                Queue = queue;
            }

            public int QueueIndex { get; }

            public IManagedQueue Queue { get; }
        }

        /// <summary>
        /// Register a queue; indices follow the order of registration.
        /// </summary>
        public static void Add(IManagedQueue queue)
        {
            lock (s_queues)
            {
                s_queues.Add(new QueueInfo(s_queues.Count, queue));
            }
        }

        /// <summary>
        /// A copy of the registered queues in registration order.
        /// </summary>
        public static List<QueueInfo> GetQueues()
        {
            lock (s_queues)
            {
                return new List<QueueInfo>(s_queues);
            }
        }
    }
}
