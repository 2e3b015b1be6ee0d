using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// A count registered under a name, so the "PROFiling" commands can list and show it.
    /// A later counter with the same name replaces the earlier one in the list.
    /// </summary>
    public class ProfilingCounter
    {
        private static readonly Dictionary<string, ProfilingCounter> s_counters = new Dictionary<string, ProfilingCounter>();
        private long _count;

        public ProfilingCounter(string name)
        {
            Name = name;
            lock (s_counters)
            {
                s_counters[name] = this;
            }
        }

        public string Name { get; }

        public long Count => Interlocked.Read(ref _count);

        public void Increment()
        {
            Interlocked.Increment(ref _count);
        }

        public static void ListAll()
        {
            foreach (ProfilingCounter counter in Sorted())
            {
                Console.WriteLine(counter.Name);
            }
        }

        public static void ShowAll()
        {
            foreach (ProfilingCounter counter in Sorted())
            {
                Console.WriteLine($"{counter.Name}: {counter.Count}");
            }
        }

        private static List<ProfilingCounter> Sorted()
        {
            List<ProfilingCounter> counters;
            lock (s_counters)
            {
                counters = s_counters.Values.OrderBy(counter => counter.Name).ToList();
            }

            if (counters.Count == 0)
            {
                Console.WriteLine("No profiling counters registered.");
            }

            return counters;
        }
    }
}
