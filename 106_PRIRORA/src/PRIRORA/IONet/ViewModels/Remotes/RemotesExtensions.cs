/*
 * Extension methods on Imports that look up remote device host domains. Host IDs come from the
 * network query service's "Network IO" host group, become Addresses, and are resolved through the
 * DomainsCache component. The listing method logs its start, any failure and the elapsed time, and
 * falls back to an empty sequence on error. The single-host lookup checks the host's grouping
 * first and returns null when the host is outside that group or when anything throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.RemotingFramework;

namespace PRIRORA.IONet.ViewModels.Remotes
{
    public static class RemotesExtensions
    {
        /// <summary>
        /// The same name is used both to fetch host IDs and to test groupings in
        /// RepresentsRemoteDevice, so changing it affects both.
        /// </summary>
        private const string k85NetworkIoHostGroupKey = "Network IO";

        public static IEnumerable<Host> GetAllRemoteDeviceHostDomains(this Imports imports, TraceSource traceSource)
        {
            var start = DateTime.Now;
            traceSource.TraceEvent(TraceEventType.Information, 0, "GetAllRemoteDeviceHostDomains {0}", start);

            try
            {
                // The addresses come from ResolveTreeNode, so only hosts in the network IO group
                // are requested from the cache.
                return imports.UseComponent<DomainsCache, IEnumerable<Host>>(dc => dc.GetDomains(imports.ResolveTreeNode()).Values.Cast<Host>());
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "GetAllRemoteDeviceHostDomains failed: {0}", ex.Message);

                return Enumerable.Empty<Host>();
            }
            finally
            {
                // Runs on success and failure alike, so the elapsed time is always logged.
                var end = DateTime.Now;
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "GetAllRemoteDeviceHostDomains {0} ({1} elapsed)", end, end - start);
            }
        }

        public static Host GetRemoteDeviceHostDomain(this Imports imports, HostID hostId, TraceSource traceSource)
        {
            try
            {
                // The grouping check comes before the domain lookup, so a host outside the group
                // returns null without touching the cache.
                if (imports.AccessService<INetQueryService, Groups.GroupingID>(nqs => nqs.GetHostGroupingId(hostId)).RepresentsRemoteDevice())
                {
                    return imports.GetHostDomain(hostId);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "GetRemoteDeviceHostDomain failed: {0}", ex.Message);
            }

            // Null covers three cases: a non-remote host, a caught exception, and a domain that is
            // not a Host.
            return null;
        }

        public static Domain GetRemoteDomain(this Imports imports, Address address)
        {
            return imports.UseComponent<DomainsCache, Domain>(dc => dc.GetDomain(address));
        }

        private static Host GetHostDomain(this Imports imports, HostID hostId)
        {
            return imports.GetRemoteDomain(new Address(hostId)) as Host;
        }

        private static IEnumerable<Address> ResolveTreeNode(this Imports imports)
        {
            return imports.GetAllHostIDs().Select(h => new Address(h));
        }

        private static IEnumerable<HostID> GetAllHostIDs(this Imports imports)
        {
            // A null result from the service becomes an empty sequence, so ResolveTreeNode never
            // receives null.
            return imports.AccessService<INetQueryService,
                IEnumerable<HostID>>(nqs => nqs.GetHostIdsInGroup(RemotesExtensions.k85NetworkIoHostGroupKey)) ?? Enumerable.Empty
                    <HostID>();
        }

        public static bool RepresentsRemoteDevice(this PRIRORA.IONet.Groups.GroupingID groupingId)
        {
            // No grouping (a null name) never counts as a remote device.
            return groupingId.Name == RemotesExtensions.k85NetworkIoHostGroupKey;
        }
    }
}
