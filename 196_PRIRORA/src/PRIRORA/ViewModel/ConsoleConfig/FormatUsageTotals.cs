/*
 * Keeps path counts for each format name, split by counter type, in a nested table that maps
 * format name to counter type to count. The constructor gives every name in
 * FormatUtilities.FormatNamesList a PathCounts, and each PathCounts starts every CounterType value
 * at 0. After that, increments and lookups never create entries, and a format name outside the
 * list throws InvalidOperationException. The grand total reads only the Total counter of each
 * format.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ConfigImportExport;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class FormatUsageTotals
    {
        /// <summary>
        /// Holds one PathCounts per format name; the set of keys is fixed once the constructor
        /// finishes.
        /// </summary>
        private readonly Dictionary<FormatName, PathCounts> pathCounts = new Dictionary<FormatName, PathCounts>();

        public FormatUsageTotals()
        {
            foreach (FormatName formatName in FormatUtilities.FormatNamesList)
            {
                pathCounts.Add(formatName, new PathCounts());
            }
        }

        public void IncrementPathCountForCounterType(FormatName name, ConsoleConfigurationUtils.CounterType type)
        {
            if (pathCounts.ContainsKey(name))
            {
                pathCounts[name].IncrementCountForCounterType(type);
                return;
            }
            throw new System.InvalidOperationException("Unknown FormatName");
        }

        public FormatUsageTotals.PathCounts GetPathCounts(FormatName name)
        {
            if (pathCounts.ContainsKey(name))
            {
                return pathCounts[name];
            }
            throw new System.InvalidOperationException("Unknown FormatName");
        }

        /// <summary>
        /// Adds up the Total counter of every format; Total is not derived from the other counters,
        /// so it counts only increments made with CounterType.Total. For example, Total counts of 3
        /// and 2 on two formats give 5.
        /// </summary>
        public int GetPathCountsForAllFormats()
        {
            return pathCounts.Values.Sum(a => a.GetCountsForCounterType(ConsoleConfigurationUtils.CounterType.Total));
        }

        public class PathCounts
        {

            private Dictionary<ConsoleConfigurationUtils.CounterType, int> counts;

            public PathCounts()
            {
                Counts = new Dictionary<ConsoleConfigurationUtils.CounterType, int>();
                foreach (ConsoleConfigurationUtils.CounterType type in System.Enum.GetValues(typeof(ConsoleConfigurationUtils.CounterType)))
                {
                    Counts.Add(type, 0);
                }
            }

            /// <summary>
            /// Returns the live dictionary rather than a copy, so a caller that edits it changes
            /// these counts directly.
            /// </summary>
            public Dictionary<ConsoleConfigurationUtils.CounterType, int> Counts
            {
                get { return counts; }
                private set { counts = value; }
            }

            /// <summary>
            /// Returns 0 for a counter type with no entry, where IncrementCountForCounterType
            /// throws instead.
            /// </summary>
            public int GetCountsForCounterType(ConsoleConfigurationUtils.CounterType type)
            {
                if (Counts.ContainsKey(type))
                {
                    return Counts[type];
                }
                else
                {
                    return 0;
                }
            }

            public void IncrementCountForCounterType(ConsoleConfigurationUtils.CounterType type)
            {
                if (Counts.ContainsKey(type))
                {
                    Counts[type]++;
                    return;
                }
                throw new System.InvalidOperationException("Unknown ConsoleConfigurationUtils.CounterType");
            }
        }
    }
}
