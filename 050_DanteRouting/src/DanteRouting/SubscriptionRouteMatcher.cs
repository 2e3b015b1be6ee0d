/*
 * Brings the router's shadow routes into line with the current subscriptions of Dante
 * destinations. RefreshAllRoutesFromSources finds the destinations subscribed to the given
 * sources, updates each one and logs how many updates ended with each result. For each
 * destination, UpdateRouterUsingCurrentSubscription resolves the subscription into a source and
 * destination address. A valid subscription gets a shadow route unless one is not allowed. An
 * invalid address on an unsubscribed destination drops the shadow routes in that destination's
 * domain.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace DanteRouting
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class SubscriptionRouteMatcher
    {
        private readonly Router router;
        /// <summary>
        /// Imported with AllowDefault, so it may be null, and every use guards against that.
        /// </summary>
        private readonly IHandlesDanteNetworkRoutingActivity activityHandler;
        private readonly DanteIoRegistry danteIoRegistry = DanteIoRegistry.Instance;

        [ImportingConstructor]
        private SubscriptionRouteMatcher(Router router, [Import(AllowDefault = true)] IHandlesDanteNetworkRoutingActivity activityHandler)
        {
            this.router = router;
            this.activityHandler = activityHandler;
        }

        private static TraceSource Log
        {
            get { return DanteRoutingTraceSource.Trace; }
        }

        public void RefreshAllRoutesFromSources(IDanteAudioSource[] audioSources)
        {
            PriroraAssert.Assert(audioSources != null, "audioSources != null");

            Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionRouteMatcher.RefreshAllRoutesFromSources.");
            // ToArray forces every update to run now. Select is lazy, so without it nothing would
            // happen when tracing is off.
            var matchingResults = audioSources.GetSubscribedDests(danteIoRegistry).Select(UpdateRouterUsingCurrentSubscription).ToArray();
            if (matchingResults.Length == 0)
            {
                return;
            }

            // The grouped summary is only built when Information tracing is enabled.
            if (Log.Switch.ShouldTrace(TraceEventType.Information))
            {
                // Summarises the outcomes as counts per result value, e.g. "3 result: Ok".
                var s = matchingResults.GroupBy(result => result).Select(group => string.Format("{0} result: {1}", group.Count(), group.Key)).AsString(false, true, " ");
                Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionRouteMatcher.RefreshAllRoutesFromSources {0}.", s);
            }
        }

        public Result UpdateRouterUsingCurrentSubscription(IDanteAudioDest danteAudioDest)
        {
            PriroraAssert.Assert(danteAudioDest != null, "danteAudioDest != null");

            // Reporting the missing subscription does not end the method; address resolution still
            // follows.
            if (!danteAudioDest.IsSubscribed())
            {
                activityHandler?.HandleNoSubscription(danteAudioDest);
            }

            Address subscriptionSourceAddress;
            Address subscriptionDestAddress;
            var result = danteAudioDest.GetAddressesEquivalentToSubscription(Log, out subscriptionSourceAddress, out subscriptionDestAddress);

            if (result != Result.Ok)
            {
                // Routes are dropped only for InvalidAddress on an unmasked destination address
                // that has no subscription. Any other failure is returned as is.
                if (result == Result.InvalidAddress && !subscriptionDestAddress.IsFullyMasked && !danteAudioDest.IsSubscribed())
                {
                    // A destination outside a network-layer domain has no shadow routes to drop,
                    // so this counts as success.
                    if (!NetworkTracking.IsNetworkAddress(subscriptionDestAddress))
                    {
                        return Result.Ok;
                    }

                    var hostId = NetworkTracking.GetClientHostId(subscriptionDestAddress);
                    var droppedRoutes = router.RoutingServer.DropAllShadowRoutesWithinDomain(subscriptionDestAddress, hostId, "UpdateRouterUsingCurrentSubscription");

                    if (droppedRoutes.Count == 0)
                    {
                        return Result.Ok;
                    }

                    activityHandler?.HandleRoutesUnmade(droppedRoutes, hostId);
                    // The result stored for the first dropped entry stands in for the whole drop.
                    return droppedRoutes.First().Value;
                }

                return result;
            }

            // Returning Ok when the route is already present keeps repeated refreshes from
            // reporting errors.
            if (!router.CanMakeSubscriptionRoute(subscriptionSourceAddress, subscriptionDestAddress))
            {
                Log.TraceEvent(TraceEventType.Verbose, 0, "{0} not making a new route ({1} to {2}) to match subscription.", "SubscriptionRouteMatcher.UpdateRouterUsingCurrentSubscription:", subscriptionSourceAddress, subscriptionDestAddress);
                return Result.Ok;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0, "{0} making Route ({1} to {2}) to match valid subscription.", "SubscriptionRouteMatcher.UpdateRouterUsingCurrentSubscription:", subscriptionSourceAddress, subscriptionDestAddress);
            Route makeRoute;
            var routingResult = router.MakeSubscriptionShadowRoute(subscriptionSourceAddress, subscriptionDestAddress, out makeRoute);
            // Notification depends on a route being returned, not on routingResult being Ok.
            if (makeRoute != null && activityHandler != null)
            {
                var hostId = NetworkTracking.GetClientHostId(subscriptionDestAddress);
                activityHandler.HandleRouteReplaced(makeRoute, hostId);
            }

            return routingResult;
        }
    }
}
