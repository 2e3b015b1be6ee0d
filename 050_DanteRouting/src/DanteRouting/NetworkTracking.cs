using System.Diagnostics;

using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;

namespace DanteRouting
{
    /// <summary>
    /// Router extensions that mirror Dante subscriptions as shadow routes. CanMakeSubscriptionRoute
    /// permits a route only when both addresses lie in network-layer domains and are not already
    /// routed to each other. MakeSubscriptionShadowRoute records a Dante-signal shadow route whose
    /// client ID is the destination's host, logs according to the outcome, and returns the result
    /// unchanged.
    /// </summary>
    internal static class NetworkTracking
    {
        private const ReplaceMode SubscriptionReplaceMode = ReplaceMode.All;

        /// <summary>
        /// Shared by every subscription route: ReversionRouteTransitory failure policy,
        /// ReplaceMode.All, and false for the final flag.
        /// </summary>
        private static readonly RoutingBehaviour SubscriptionRouteBehaviour = new RoutingBehaviour(FailurePolicy.ReversionRouteTransitory, SubscriptionReplaceMode, false);

        /// <summary>
        /// Checks run in order: source network, destination network, existing route. The first
        /// failure returns false, so an existing route is only looked up for network addresses.
        /// </summary>
        public static bool CanMakeSubscriptionRoute(this Router router, Address source, Address dest)
        {
            if (!IsNetworkAddress(source))
            {
                return false;
            }
            if (!IsNetworkAddress(dest))
            {
                return false;
            }
            if (RouteDatabase.Instance.AreRoutedToEachOther(source, dest))
            {
                return false;
            }

            return true;
        }

        public static bool IsNetworkAddress(Address address)
        {
            // An address whose domain is unknown counts as non-network.
            Domain domain = NetManager.Instance.Domains.GetDomain(address);
            if (domain == null)
            {
                return false;
            }
            if (!domain.Layers.HasBitFlag(Layers.Network))
            {
                return false;
            }

            return true;
        }

        public static HostID GetClientHostId(Address address)
        {
            return address.HostID;
        }

        public static Result MakeSubscriptionShadowRoute(this Router router, Address source, Address dest, out Route route)
        {
            var traceSource = DanteRoutingTraceSource.Trace;
            // The client ID is the destination's host, the same ID SubscriptionRouteMatcher uses
            // when it drops routes or reports activity.
            HostID hostId = GetClientHostId(dest);
            var routesSpecifier = new AddressedRoutesSpecifier(source, dest)
            {
                ClientId = hostId,
                Behaviour = SubscriptionRouteBehaviour
            };
            var makeResult = router.RoutingServer.RecordShadowRoute(routesSpecifier, Signals.Dante, out route);
            // DuplicateRoute and RouteAlreadyMadeClientUpdateFailed are logged only at Information
            // level. Every other non-Ok result is logged as an Error. In all cases the caller
            // receives the raw result.
            switch (makeResult)
            {
                case Result.DuplicateRoute:
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "{0} Router already has route from {1} to {2}.", "DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", source, dest);
                    break;
                }

                case Result.RouteAlreadyMadeClientUpdateFailed:
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "{0} made equivalent Route {1} to {2} but Client could not be notified.", "DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", source, dest);
                    break;
                }

                case Result.Ok:
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "{0} routed {1} to {2} OK.", "DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", source, dest);
                    break;
                }

                default:
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "{0} failed routing {1} to {2}: {3}.", "DanteRouting.NetworkTracking.MakeSubscriptionShadowRoute:", source, dest, makeResult);
                    break;
                }
            }

            return makeResult;
        }
    }
}
