using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// A stopwatch registered under a name, so the "PROFiling" commands can list and show it.
    /// A later stopwatch with the same name replaces the earlier one in the list.
    /// </summary>
    public class ProfilingStopwatch : Stopwatch
    {
        private static readonly Dictionary<string, ProfilingStopwatch> s_stopwatches = new Dictionary<string, ProfilingStopwatch>();

        public ProfilingStopwatch(string name)
        {
            Name = name;
            lock (s_stopwatches)
            {
                s_stopwatches[name] = this;
            }
        }

        public string Name { get; }

        public static void ListAll()
        {
            List<string> names;
            lock (s_stopwatches)
            {
                names = s_stopwatches.Keys.OrderBy(name => name).ToList();
            }

            if (names.Count == 0)
            {
                Console.WriteLine("No profiling stopwatches registered.");
            }

            foreach (string name in names)
            {
                Console.WriteLine(name);
            }
        }

        public static void ShowByName(string name)
        {
            ProfilingStopwatch stopwatch;
            lock (s_stopwatches)
            {
                s_stopwatches.TryGetValue(name, out stopwatch);
            }

            Console.WriteLine(stopwatch == null
                ? $"No profiling stopwatch named \"{name}\"."
                : $"{stopwatch.Name}: elapsed {stopwatch.Elapsed.TotalMilliseconds:N3}ms, {(stopwatch.IsRunning ? "running" : "stopped")}");
        }
    }
}
