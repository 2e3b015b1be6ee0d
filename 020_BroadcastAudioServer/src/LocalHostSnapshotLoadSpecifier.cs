/*
 * Chooses which of a host's sub-hosts to load from a snapshot: the Gpi, ExternalGpi and
 * VirtualGpio sub-hosts, wherever the host has them. The host's sub-host map is wrapped so that
 * each wanted ID resolves to its sub-host or to null, and the missing ones are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    internal sealed class LocalHostSnapshotLoadSpecifier : ISpecifiesSnapshotLoadOfLocalHost
    {
        private static readonly HashSet<SubHostID> ValuesToLoadWhenRebooted = new HashSet<SubHostID>
        {
            SubHostID.Gpi,
            SubHostID.ExternalGpi,
            SubHostID.VirtualGpio
        };

        HashSet<Domain> ISpecifiesSnapshotLoadOfLocalHost.GetSubDomainsToLoadFromSnapshot(Host host)
        {
            var fileHelper = new ConsoleSubHostsMap
            {
                ConsoleSubHostsById = host.BuildMapOfConsoleSubHostsToIds()
            };

            var subHosts = ValuesToLoadWhenRebooted.Select(fileHelper.SplitFunction).WhereNotNull().ToArray();
            // When none of the three sub-hosts exist this returns null, not an empty set.
            return subHosts.Any() ? new HashSet<Domain>(subHosts) : null;
        }

        private sealed class ConsoleSubHostsMap
        {
            public Dictionary<SubHostID, SubHost> ConsoleSubHostsById;

            internal SubHost SplitFunction(SubHostID subHostId)
            {
                return ConsoleSubHostsById.TryGetValueOrDefault(subHostId, null);
            }
        }
    }
}
