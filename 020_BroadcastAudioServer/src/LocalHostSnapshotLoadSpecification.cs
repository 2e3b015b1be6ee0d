/*
 * Chooses which parts of the local host are restored from a snapshot: the host's console sub-hosts
 * whose IDs are in a fixed set of three GPIO IDs.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    internal sealed class LocalHostSnapshotLoadSpecification : ISpecifiesSnapshotLoadOfLocalHost
    {
        public LocalHostSnapshotLoadSpecification()
        {
        }

        private static readonly HashSet<SubHostID> SubHostIdsToLoad =
            new HashSet<SubHostID> {SubHostID.GpiEu4, SubHostID.GpioMultiIo1, SubHostID.GpioMultiIo2};

        HashSet<Domain> ISpecifiesSnapshotLoadOfLocalHost.GetSubDomainsToLoadFromSnapshot(Host host)
        {
            var subHostsById = host.BuildMapOfConsoleSubHostsToIds();
            // IDs the host lacks map to null and are dropped, so a host with only GpiEu4 yields a
            // one-element set.
            var subHosts = SubHostIdsToLoad.Select(id => subHostsById.TryGetValueOrDefault(id, null)).WhereNotNull()
                .ToArray();
            // When no sub-host matches, the result is null rather than an empty set.
            if (!subHosts.Any())
            {
                return null;
            }

            return new HashSet<Domain>(subHosts);
        }
    }
}
