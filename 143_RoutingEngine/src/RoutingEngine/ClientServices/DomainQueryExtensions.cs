/*
 * Turns a domain, together with the query results already built for its nested domains, into a
 * routing query result. Classification, format and arrangement come from whichever host, IO or
 * sub-domain interfaces the domain implements. Further fields come from the network manager, the
 * allowed-devices database and the route database. Helpers decide whether a domain is collapsible,
 * complete or fully routed, and a static flag can switch collapsing off for every result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Builds routing query results from domains.
    /// </summary>
    internal static class DomainQueryExtensions
    {
        /// <summary> When set, no query result is reported as collapsible. </summary>
        public static bool collapsingDisabled = false;

        /// <summary> Names of domains that are always collapsible. </summary>
        private static readonly HashSet<string> collapsibleDomainNames = new HashSet<string>
        {
            "Audio" ,
            "Gpi" ,
            "Input" ,
            "Output"
        };


        internal static RoutingQueryResult ToQueryResult(
            this Domain domain ,
            List<RoutingQueryResult> nested)
        {
            PriroraAssert.Assert(domain != null , "domain != null") ;
            // Classification is set only for hosts and the format name only for IO domains. Both
            // stay null for other domain types.
            var classification = (domain as Host)?.Classification.Name ;
            var io = domain as Io ;
            var formatName = domain is Io ? io.GetFormatName() : null ;
            var hasSubDomains = domain as IHasSubDomains ;
            var netManager = NetManager.Instance ;
            var result = new RoutingQueryResult
                     {
                         Address              = domain.Address ,
                         Classification       = classification ,
                         FormatName           = formatName ,
                         IoStyle              = domain.Address.IOStyle ,
                         DisplayName          = domain.Name ,
                         IsOnline             = domain.NetStatus == NetworkStatus.Online
                     } ;
            // The static flag overrides the per-domain test. While it is set, even slot-qualified
            // domains are not collapsible.
            result.IsCollapsible = !DomainQueryExtensions.collapsingDisabled && domain.IsCollapsibleDomain() ;
            // Visibility depends only on whether the domain is connected, not on its online
            // status.
            result.IsHidden               = !domain.IsConnected ;
            result.ArrangementOfNested    = hasSubDomains?.ArrangementOfSubDomains ?? default ;
            result.Nested                 = nested ;
            result.IsRecorder             = IsRecorderHost(domain.Address.HostID) ;
            // Local-host membership is compared against LocalId, while completeness is compared
            // against LogicalId.
            result.IsWithinLocalHost      = domain.Address.HostID == netManager.LocalId ;
            // This runs after Nested is assigned; completeness is derived from the same nested
            // list passed in.
            result.IsComplete             = domain.IsDomainComplete(nested) ;
            result.IsRestricted           = netManager.AllowedDevicesDatabase.IsAddressRestricted(domain.Address) ;
            // Called last, after every other field of the result has been set.
            result.UpdateAllRoutesInAreLocal() ;

            return result ;
        }

        internal static bool IsCollapsibleDomain(
            this Domain domain)
        {
            PriroraAssert.Assert(domain != null , "domain != null") ;
            if (domain.Address.QualifiedTo == Qualification.Slot) return true ;
            // The name lookup is exact and case-sensitive, because the set uses the default string
            // comparer.
            if (DomainQueryExtensions.collapsibleDomainNames.Contains(domain.Name)) return true ;
            return false ;
        }


        /// <summary>
        /// Matches any host whose classification name contains "Recorder", with case-sensitive
        /// matching.
        /// </summary>
        private static bool IsRecorderHost(HostID hostId) =>
            NetManager.Instance.Hosts.GetHostById(hostId).Classification.Name.Contains("Recorder") ;


        private static bool IsDomainComplete (this Domain domain , List<RoutingQueryResult> nested)
        {
            PriroraAssert.Assert(domain != null , "domain != null") ;
            // Domains whose host ID differs from the logical ID are always complete.
            if (domain.Address.HostID != NetManager.Instance.LogicalId) return true ;
            if (nested?.Count > 0)
                return nested.AllMatch(queryResult=> queryResult.IsComplete) ;
            // A leaf domain on the logical host is complete only when it has an alias.
            return domain.Aliasing != Domain.NoAlias ;
        }

        internal static bool IsFullyRouted(this Domain domain)
        {
            var summingCount = default(uint);
            if (domain is ISumsSignals summing) summingCount = summing.SummingCount ;
            // A domain that does not sum signals has a required count of 0, so it is always fully
            // routed. A summing domain with SummingCount 2 and one routed address gives 1 >= 2,
            // which is false. A null address array counts as 0.
            return (RouteDatabase.Instance.GetRoutedAddresses(domain.Address)?.Length ?? 0) >= summingCount ;
        }
    }
}
