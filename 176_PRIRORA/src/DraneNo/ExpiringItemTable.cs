using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneNo
{
    /// <summary>
    /// Records the tick count at which each item was added so expired items can be collected. All
    /// access locks the dictionary.
    /// </summary>
    internal sealed class ExpiringItemTable<T>
    {
        private int timeoutMilliseconds;
        /// <summary>
        /// Table of tracked items with the tick count (in milliseconds)
        /// when each was added.
        /// </summary>
        private readonly Dictionary<T, int> entries = new Dictionary<T, int>();

        /// <summary>
        /// A TimeSpan object representing the default timeout time.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return TimeSpan.FromMilliseconds(timeoutMilliseconds); }
            // Fractional milliseconds are truncated, so 1.9 ms becomes 1 ms.
            set { timeoutMilliseconds = (int)value.TotalMilliseconds; }
        }

        /// <summary>
        /// The items that have timed out.  They are removed from the table
        /// when this list is read.
        /// </summary>
        public T[] TimedOutItems
        {
            get
            {
                lock (entries)
                {
                    // TickCount wraps about every 24.9 days. Unchecked int subtraction still gives
                    // the right age for ages below that span.
                    int presentTimeUtc = Environment.TickCount;
                    // An item exactly at the timeout is not yet expired. Reading removes the
                    // expired items, so a second read returns only items that have expired since.
                    T[] activeT0s = entries.Where(kvp => presentTimeUtc - kvp.Value > timeoutMilliseconds).Select(kvp => kvp.Key).ToArray();

                    foreach (var t in activeT0s)
                    {
                        entries.Remove(t);
                    }

                    return activeT0s;
                }
            }
        }
        public bool Add(T item)
        {
            lock (this.entries)
            {
                // A duplicate is rejected and keeps its first timestamp, so adding it again does
                // not extend its life.
                if (this.entries.ContainsKey(item))
                {
                    return false;
                }

                this.entries[item] = Environment.TickCount;

                return true;
            }
        }

        public bool Remove(T item)
        {
            lock (this.entries)
            {
                return this.entries.Remove(item);
            }
        }
    }
}
