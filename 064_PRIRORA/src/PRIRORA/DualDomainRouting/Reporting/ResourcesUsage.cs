using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Reporting
{
    /// <summary>
    /// Bandwidth usage for each signal direction. Every instance holds exactly the Tx (TDM to Dante)
    /// and Rx (Dante to TDM) keys, which Equals and the printers rely on.
    /// </summary>
    public sealed class ResourcesUsage : IEquatable<ResourcesUsage>
    {
        private static readonly HashSet<SignalFlows> directions = new HashSet<SignalFlows>
        {
            SignalFlows.Tx,
            SignalFlows.Rx
        };

        /// <summary>
        /// Template for None, with default BandwidthUsage in both directions. This dictionary is
        /// shared and must never be mutated.
        /// </summary>
        private static readonly Dictionary<SignalFlows, BandwidthUsage> defaultBandwidthUsageByDirection =
            directions.ToDictionary(direction => direction,
                direction => default(BandwidthUsage));

        // ReSharper disable once MemberCanBePrivate.Global
        public Dictionary<SignalFlows, BandwidthUsage> BandwidthUsageByDanteDirection =>
            new Dictionary<SignalFlows, BandwidthUsage>(this.bandwidthUsageByDanteDirection);

        private readonly Dictionary<SignalFlows, BandwidthUsage> bandwidthUsageByDanteDirection;
        /// <summary>
        /// Declared after the static dictionaries because static initializers run in textual order;
        /// moved above them, the constructor would see null.
        /// </summary>
        public static readonly ResourcesUsage None = new ResourcesUsage();

        /// <summary>
        /// Only None uses this constructor. It shares the default dictionary, and the public
        /// property hands out copies.
        /// </summary>
        private ResourcesUsage()
        {
            this.bandwidthUsageByDanteDirection = defaultBandwidthUsageByDirection;
        }

        /// <summary>
        /// Copies the input and fills any missing direction with its default. For example, a map
        /// holding only Tx gets Rx set to default, so both keys are always present.
        /// </summary>
        internal ResourcesUsage(Dictionary<SignalFlows, BandwidthUsage> bandwidthUsageByDirection)
        {
            var bandwidthUsageReferencesByDanteDirection =
                new Dictionary<SignalFlows, BandwidthUsage>(bandwidthUsageByDirection);
            foreach (SignalFlows direction in ResourcesUsage.directions)
            {
                if (bandwidthUsageReferencesByDanteDirection.ContainsKey(direction))
                {
                    continue;
                }

                bandwidthUsageReferencesByDanteDirection[direction] = default(BandwidthUsage);
            }

            this.bandwidthUsageByDanteDirection = bandwidthUsageReferencesByDanteDirection;
        }

        internal static ResourcesUsage Aggregate(IEnumerable<ResourcesUsage> resourcesUsages)
        {
            PriroraAssert.Assert(resourcesUsages != null, "resourcesUsages is null");
            // Groups the entries from all inputs by direction and combines each group with
            // GetTotalBandwidthUsage. An empty input gives an empty map, which the constructor fills with
            // defaults.
            return new ResourcesUsage(
                resourcesUsages.SelectMany(resourcesUsage => resourcesUsage.BandwidthUsageByDanteDirection)
                    .GroupBy(kvp => kvp.Key).ToDictionary(group => group.Key,
                        group => group.Select(kvp => kvp.Value).GetTotalBandwidthUsage()));
        }

        public bool Equals(ResourcesUsage other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Compares the other instance's entries with this one's; the indexer relies on both
            // always having the same two keys.
            return other.bandwidthUsageByDanteDirection.All(HasSameValue);
        }

        public override string ToString()
        {
            return this.bandwidthUsageByDanteDirection.Select(kvp => kvp.Key + ": " + kvp.Value).AsString(false, false, ",");
        }

        private bool HasSameValue(KeyValuePair<SignalFlows, BandwidthUsage> kvp)
        {
            return this.bandwidthUsageByDanteDirection[kvp.Key].Equals(kvp.Value);
        }
    }
}
