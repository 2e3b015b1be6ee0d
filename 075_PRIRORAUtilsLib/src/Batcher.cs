using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Gathers items given one at a time and hands them on together: the first item of a batch
    /// starts a wait of the given number of milliseconds, and when it ends every item added
    /// meanwhile goes to the action in one array, in the order added, on a pool thread. An
    /// exception from the action is traced and the next batch goes on. (Written for the build:
    /// 050's subscription trackers and 196's menu builders batch their change events with it.)
    /// Once disposed, items still waiting are dropped and no batch is handed on.
    /// </summary>
    public class Batcher<T> : IDisposable
    {
        private readonly string m_name;
        private readonly TraceSource m_trace;
        private readonly Action<T[]> m_action;
        private readonly int m_delayMilliseconds;
        private readonly List<T> m_items = new List<T>();
        private readonly Timer m_timer;
        private bool m_disposed;

        public Batcher(string name, TraceSource trace, Action<T[]> action, int delayMilliseconds)
        {
            m_name = name;
            m_trace = trace;
            m_action = action;
            m_delayMilliseconds = delayMilliseconds;
            m_timer = new Timer(HandOn, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void AddData(T item)
        {
            lock (m_items)
            {
                if (m_disposed)
                    return;
                m_items.Add(item);
                if (m_items.Count == 1)
                    m_timer.Change(m_delayMilliseconds, Timeout.Infinite);
            }
        }

        private void HandOn(object state)
        {
            T[] batch;
            lock (m_items)
            {
                if (m_disposed)
                    return;
                batch = m_items.ToArray();
                m_items.Clear();
            }

            if (batch.Length == 0)
                return;

            try
            {
                m_action(batch);
            }
            catch (Exception ex)
            {
                m_trace?.TraceEvent(TraceEventType.Error, 0, "{0}: handling a batch of {1} items failed: {2}", m_name, batch.Length, ex);
            }
        }

        /// <summary>
        /// Stops the batcher (143's query session maintainer disposes its batchers with the session).
        /// </summary>
        public void Dispose()
        {
            lock (m_items)
            {
                m_disposed = true;
                m_items.Clear();
            }
            m_timer.Dispose();
        }
    }
}
