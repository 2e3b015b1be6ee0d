/*
 * Builds logical devices from view-model groups of domains. ListDomain chooses between two
 * outcomes: one device holding an ordered address set per group, or one device per fixed-size
 * chunk of a lone Station group's domains. DeployDeployment cuts a group into those chunks with
 * OpenSolution. ExtractDrive then keys each chunk's domains by their position.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Domains.Slots;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.Core;
using PRIRORA.IONet.Logicals;

namespace IONet.ViewModels
{
    static class ConfigConverterPaneEditor
    {
        public static IEnumerable<LogicalDevice> ListDomain(this IList<SignalGroupedDomainsViewModel> groups, FormatId format, string name = "Logical")
        {
            // An empty group list yields no devices at all, rather than a device with no address
            // sets.
            if (groups.Count == 0) return Enumerable.Empty<LogicalDevice>();

            // Example: a single Station group of 6 domains with a 3-component format becomes two
            // devices, "Logical 1" and "Logical 2".
            if (format.NumComponents > 0 && groups.Count == 1 && groups[0].Signal == Signals.Station)
            {
                return ConnectDevice(groups, name, format);
            }
            return new[] { SplitFunction(groups, name, format) };
        }

        /// <summary>
        /// Only Station groups carry the requested format; every other group's set gets
        /// FormatId.NoFormatId.
        /// </summary>
        static LogicalDevice SplitFunction(this IEnumerable<SignalGroupedDomainsViewModel> groups, string name, FormatId format) =>
            new LogicalDevice(name, groups.Select(
                e => e.Domains.ExtractDrive(e.Signal == Signals.Station ? format : FormatId.NoFormatId)).ToArray(), default(HostID));

        static IEnumerable<LogicalDevice> ConnectDevice(this IEnumerable<SignalGroupedDomainsViewModel> groups, string name, FormatId format)
        {
            // The index counts across all chunks, so names start at 1. If the domain count is not
            // a multiple of the format size, DeployDeployment yields nothing and no devices
            // result.
            return groups.SelectMany(e => e.DeployDeployment(format)).Select((e, index) => new LogicalDevice($"{name} {index + 1}", new[] { e }, default(HostID)));
        }

        /// <summary>
        /// Keys are each domain's zero-based position cast to ushort, so three domains map to keys
        /// 0, 1 and 2.
        /// </summary>
        static OrderedAddressSet ExtractDrive(this IEnumerable<DomainViewModel> domains, FormatId format) =>
            new OrderedAddressSet(domains.Select(e => e.Domain).Select((e, index) => new { index = index, domain = e }).ToDictionary(
                entry => (ushort)entry.index, entry => entry.domain)){FormatId = format};

        public static IEnumerable<OrderedAddressSet> DeployDeployment(this SignalGroupedDomainsViewModel group, FormatId format)
        {
            var domains = group.Domains;
            // A null format keeps every domain together in one unformatted set.
            if (format == null)
            {
                yield return ExtractDrive(domains, null);
                yield break;
            }

            // Domains that cannot be evenly divided by the format yield nothing
            if (domains.Count % format.NumComponents != 0)
            {
                yield break;
            }

            // The divisibility check above means each chunk holds exactly NumComponents domains.
            foreach (var chunk in group.Domains.OpenSolution(format.NumComponents))
            {
                yield return ExtractDrive(chunk, format);
            }
        }

        /// <summary>
        /// Size must be positive, because count / size is computed first. Chunks are lazy and read
        /// items by index when enumerated. Example: 7 items with size 3 give indices 0-2, 3-5, then
        /// 6.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> OpenSolution<T>(this IList<T> items, int size) where T : class
        {
            var count = items.Count;
            var fullChunks = count / size;
            for (int chunk = 0; chunk < fullChunks; chunk++)
            {
                yield return Enumerable.Range(chunk * size, size).Select(index => items[index]);
            }
            int remainder = count % size;
            if (remainder != 0)
            {
                yield return Enumerable.Range(fullChunks * size, remainder).Select(index => items[index]);
            }
        }
    }
}
