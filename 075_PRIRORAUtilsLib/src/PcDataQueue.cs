using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A producer-consumer queue: Enqueue returns at once, and one background thread of its own,
    /// named after the queue, hands each item to the action in the order they were queued. An
    /// exception from the action is traced and the thread goes on with the next item.
    /// </summary>
    public class PcDataQueue<T> : IDisposable
    {
        private readonly Queue<T> m_items = new Queue<T>();
        private readonly string m_name;
        private readonly TraceSource m_trace;
        private readonly Action<T> m_action;
        private readonly Thread m_thread;
        private int m_maximumDepth = int.MaxValue;
        private bool m_disposed;

        public PcDataQueue(string name, TraceSource trace, Action<T> action, ThreadPriority priority = ThreadPriority.Normal)
        {
            m_name = name;
            m_trace = trace;
            m_action = action;
            m_thread = new Thread(Run) { Name = name, IsBackground = true, Priority = priority };
            m_thread.Start();
        }

        /// <summary>
        /// Caps the backlog: an item queued while the queue already holds this many is traced and
        /// dropped.
        /// </summary>
        public void SetMaximumDepth(int maximumDepth)
        {
            lock (m_items)
                m_maximumDepth = maximumDepth;
        }

        public void Enqueue(T item)
        {
            lock (m_items)
            {
                if (m_disposed)
                    return;
                if (m_items.Count >= m_maximumDepth)
                {
                    m_trace?.TraceEvent(TraceEventType.Warning, 0, "{0}: queue full at {1} items, item dropped.", m_name, m_maximumDepth);
                    return;
                }
                m_items.Enqueue(item);
                Monitor.Pulse(m_items);
            }
        }

        /// <summary>Stops the thread once the items already queued have been handled.</summary>
        public void Dispose()
        {
            lock (m_items)
            {
                m_disposed = true;
                Monitor.Pulse(m_items);
            }
        }

        private void Run()
        {
            while (true)
            {
                T item;
                lock (m_items)
                {
                    while (m_items.Count == 0)
                    {
                        if (m_disposed)
                            return;
                        Monitor.Wait(m_items);
                    }
                    item = m_items.Dequeue();
                }
                try
                {
                    m_action(item);
                }
                catch (Exception e)
                {
                    m_trace?.TraceEvent(TraceEventType.Error, 0, "{0}: action threw {1}", m_name, e);
                }
            }
        }
    }
}
