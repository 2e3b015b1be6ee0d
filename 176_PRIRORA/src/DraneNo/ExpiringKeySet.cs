/*
 * Records when each key was added and lets callers collect the ones older than a timeout. Reading
 * ExpiredKeys returns stale keys and removes them, so each expired key is reported once unless it
 * is added again. Every access locks the dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace DraneNo
{
    internal sealed class ExpiringKeySet<T>
    {
        private int timeoutMs;
        private readonly Dictionary<T, int> timestamps = new Dictionary<T, int>();

        public System.TimeSpan Timeout
        {
            get => System.TimeSpan.FromMilliseconds(timeoutMs);
            // Fractional milliseconds are dropped by the cast.
            set => timeoutMs = (int)value.TotalMilliseconds;
        }

        public T[] ExpiredKeys
        {
            get
            {
                var now = System.Environment.TickCount;   // not to worry about ms overflow
                T[] res;
                lock(this.timestamps)
                {
                    // Example: with a key added at tick 1000, a timeout of 500 and now at 1600,
                    // 600 > 500, so the key expires.
                    var l = this.timestamps
                                .Where(t => now - t.Value > timeoutMs)
                                .Select(t => t.Key)
                                .ToArray();
                    res = l;
                    // Removal comes after ToArray because a dictionary cannot be changed while it
                    // is being enumerated.
                    foreach(var t in l)
                        this.timestamps.Remove(t);
                    res = l;
                }
                return res;
            }
        }

        // Returns true if added and false if already present
        public bool TryAdd(T key)
        {
            lock(this.timestamps)
            {
                // A duplicate key keeps its original timestamp, so adding it again does not extend
                // its lifetime.
                if(this.timestamps.ContainsKey(key))
                    return false;
                else
                {
                    this.timestamps[key] = System.Environment.TickCount;
                    return true;
                }
            }
        }

        public bool Remove(T key) // true if removed
        {
            lock(this.timestamps)
                return this.timestamps.Remove(key);
        }
    }
}
