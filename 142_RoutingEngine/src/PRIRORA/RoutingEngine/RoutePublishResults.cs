/*
 * Collects external routes left uninitialised during a snapshot load and reports them as status
 * bar warnings. SnapshottedRouteMaker calls TrackRoute once per loaded route. TrackRoute files
 * each uninitialised route under every non-local host domain that is not online, and separately
 * records any domain the route manager's waiting queue reports for it. PublishResults then warns
 * once per filed route and once per offline domain, warns about queued routes not filed under any
 * domain, and clears both maps.
 */
using System.Collections.Generic;
using RoutingEngine;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    internal class RoutePublishResults
    {
        /// <summary>
        /// Domains and routes that are waiting to be initialised.
        /// </summary>
        private readonly Dictionary<string, HashSet<RouteRecord>> routesByDomain = new Dictionary<string, HashSet<RouteRecord>>();
        /// <summary>
        /// Holds the offline domain the waiting queue reported for each route. An entry is removed
        /// once printed, so the second loop in PublishResults reports only routes not already
        /// listed under a domain.
        /// </summary>
        private readonly Dictionary<RouteRecord, string> offlineDomainByRoute = new Dictionary<RouteRecord, string>();

        /// <summary>
        /// Tracks the route.
        /// </summary>
        /// <param name="route">The route to check</param>
        /// <param name="routeData">The route data.</param>
        internal void TrackRoute(Route route, RouteData routeData)
        {
            Address source = routeData.AddressedRoutesSpecifier.Sources.FirstOrDefault();
            Address destination = routeData.AddressedRoutesSpecifier.Destinations.FirstOrDefault();

            // Skips specifiers with no source or no destination, since a RouteRecord needs both.
            if (source == default(Address) || destination == default(Address))
            {
                return;
            }

            if (RouteDatabase.Instance.GetRoute(source, destination) == null)
            {
                return;
            }

            if (!RouteHelpers.IsExternalRoute(route))
            {
                return;
            }

            switch (route.ActivityStatus)
            {
                case Route.Activity.Uninitialised:
                    // A route from a local host to a host in offline domain D is filed under D
                    // only, because local hosts are skipped. If both ends sit in different offline
                    // domains, the route is filed under each.
                    foreach (string key in GetOfflineDomainNames(source, destination).WhereNotNull())
                    {
                        if (!routesByDomain.ContainsKey(key))
                        {
                            routesByDomain[key] = new HashSet<RouteRecord>();
                        }

                        // A new record is built on each call, so matching it later in
                        // offlineDomainByRoute relies on RouteRecord's equality.
                        routesByDomain[key].Add(new RouteRecord(source, destination));
                    }

                    string offDomain;
                    if (Singleton<RouteManagerMonitor>.Instance.IsRouteInWaitingQueue(routeData.AddressedRoutesSpecifier, out offDomain))
                    {
                        offlineDomainByRoute[new RouteRecord(source, destination)] = offDomain;
                    }
                    break;

                // Active routes owned by another console only raise an ownership warning and are
                // not kept for PublishResults.
                case Route.Activity.Active:
                    if (!RouteHelpers.IsLocallyOwned(route))
                    {
                        StatusBar.SendMessage(new WarningMsgEventArgs("Route " + route.ToDecoratedString() + " is not owned by this console"));
                    }
                    break;
            }
        }

        public void PublishResults()
        {
            foreach (string capturedDomain in routesByDomain.Keys)
            {
                foreach (RouteRecord route in routesByDomain[capturedDomain])
                {
                    string offlineDomain;
                    // Example: a route filed under D with queue domain X prints "Route offline
                    // (X): ..." and is removed. If it is also filed under E, the lookup there
                    // fails and the plain "Route offline" form is printed.
                    if (offlineDomainByRoute.TryGetValue(route, out offlineDomain))
                    {
                        PublishOfflineRoute(route, offlineDomain);
                        offlineDomainByRoute.Remove(route);
                    }
                    else
                    {
                        StatusBar.SendMessage(
                            new WarningMsgEventArgs(string.Format("Route offline: {0}", route)));
                    }
                }

                StatusBar.SendMessage(
                    new WarningMsgEventArgs("Some routes were not initialised because " + capturedDomain + " is offline"));
            }

            // Routes whose domain cannot have been offline
            foreach (KeyValuePair<RouteRecord, string> capturedRoute in offlineDomainByRoute)
            {
                PublishOfflineRoute(capturedRoute.Key, capturedRoute.Value);
            }

            // Clearing matters because the owning SnapshottedRouteMaker is a shared part, so this
            // instance is reused across loads.
            routesByDomain.Clear();
            offlineDomainByRoute.Clear();
        }

        private static void PublishOfflineRoute(RouteRecord route, string offlineDomain)
        {
            StatusBar.SendMessage(
                new WarningMsgEventArgs(string.Format("Route offline ({0}): {1}", offlineDomain, route)));
        }

        private static IEnumerable<string> GetOfflineDomainNames(params Address[] addresses)
        {
            foreach (Address address in addresses)
            {
                if (address.HostID.Equals(RouteHelpers.GetLocalHostId()))
                {
                    continue;
                }

                string domainName;
                if (IsHostDomainOnline(address.HostID, out domainName))
                {
                    continue;
                }

                yield return domainName;
            }
        }

        /// <summary>
        /// A domain that cannot be found counts as offline. domainName is filled from the lookup
        /// whether or not the domain is online.
        /// </summary>
        private static bool IsHostDomainOnline(HostID hostID, out string domainName)
        {
            Address address = new Address(hostID);
            DomainName name = NetManager.Instance.Domains.Lookup(address);
            domainName = name.ToString();
            Domain domain = NetManager.Instance.Domains.GetDomain(address);
            return domain != null && domain.NetStatus == NetworkStatus.Online;
        }
    }
}
