/*
 * Reacts to Dante network changes made by other controllers, raising status-bar warnings and trace
 * entries when routes owned by the local host are affected. Routes-unmade and route-replaced
 * notifications are filtered to routes whose client is the local host, and are ignored when the
 * local host itself controlled the change. A lost Dante subscription triggers a sequence on the
 * routing server: unmake the affected dual-domain routes, unmake the local client's initialised
 * routes in that domain, then remake the routes collected at the start. Each reported change goes
 * through ReportRoutingChange, which sends the same text to the status bar and the trace source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.DualDomainRouting.Reporting;

using PRIRORA.Severity;

using PRIRORA.DanteRouting;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

using PRIRORA.NetworkTypes;

using PRIRORA.RoutingEngine;

using PRIRORA.StatusBarLib;

using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.DualDomainRouting
{
    /// <summary>
    ///     Actions to perform when one or more lower level routing components effect Dante network changes.
    /// </summary>
    [Export]
    [Export(typeof(IHandlesDanteNetworkRoutingActivity))
  ]
    public class DanteNetworkRoutingActivityHandler : IHandlesDanteNetworkRoutingActivity
    {
        #region  Trace

        /// <summary>
        /// Only warnings and above are traced; every routing-change report is traced at Warning
        /// level.
        /// </summary>
        static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteNetworkRoutingActivityHandler", SourceLevels.Warning);

        #endregion

        #region Fields

        private readonly AggregatedDualDomainRoutesReporter aggregatedDualDomainRoutesReporter;
        private readonly RoutingServer               routingServer;
        /// <summary>
        /// Captured once at construction and compared against controlling hosts and route clients
        /// to tell local routes from remote ones.
        /// </summary>
        private readonly HostID       localHostId;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public DanteNetworkRoutingActivityHandler(AggregatedDualDomainRoutesReporter aggregatedDualDomainRoutesReporter)
        {
            localHostId = NetManager.Instance.LocalId;
            this.aggregatedDualDomainRoutesReporter = aggregatedDualDomainRoutesReporter;
            routingServer   = Router.Instance.RoutingServer;
        }

        #endregion

        #region IHandlesDanteNetworkRoutingActivity Implementation

        void IHandlesDanteNetworkRoutingActivity.HandleRoutesUnmade(Dictionary<Route, Result> danteUnmadeRoutes, HostID routingControllingHostId)
        {
            if(danteUnmadeRoutes == null)
                return;

            // A change made by the local host is not reported back to it.
            if(routingControllingHostId == localHostId)
                return;

            // The Result values are not inspected; any unmade route whose ClientID is the local
            // host counts, and ToArray fixes the set so it is counted and enumerated only once.
            var localRoutesUnmade = danteUnmadeRoutes.Where(danteUnmadeRoute => IsLocalRoute(danteUnmadeRoute)).ToArray();
            var routesCount       = localRoutesUnmade.Length;

            if(routesCount == 0)
                return;

            // One local route gives the single-route message; two or more give one combined
            // message listing every route, rather than one warning per route.
            ReportRoutingChange(routesCount == 1
                        ? GetRouteUnmadeMessage(localRoutesUnmade.First().Key)
                        : GetRoutesUnmadeMessage(localRoutesUnmade.Select(danteUnmadeRoute => danteUnmadeRoute.Key)));
        }

        void IHandlesDanteNetworkRoutingActivity.HandleRouteReplaced(Route replacedRoute, HostID controlHostId)
        {
            if(replacedRoute is null)
                return;

            if(controlHostId == localHostId)
                return;

            // Only routes whose client is the local host are reported.
            if(replacedRoute.ClientID != localHostId)
                return;

            ReportRoutingChange(GetRouteReplacedMessage(replacedRoute));
        }

        void IHandlesDanteNetworkRoutingActivity.HandleNoSubscription(IDanteAudioDest danteAudioDest)
        {
            // Nothing is done while the destination still reports a subscription.
            if(danteAudioDest.IsSubscribed())
                return;

            danteAudioDest.GetAddressesEquivalentToSubscription(traceSource, out var _, out var subscriptionAddress);

            // A fully masked address means no subscription address could be resolved, so there is
            // nothing to unmake or restore.
            if(subscriptionAddress.Equals(Address.FullyMasked))
                return;

            // Each reported route is re-fetched from RouteDatabase by its source and destination
            // addresses, and only routes that use the lost address and are dual-domain across that
            // address's host are kept; ToArray takes this snapshot before any route is changed.
            var localRoutesToCheck = aggregatedDualDomainRoutesReporter.Routes
                                     .Select(route => RouteDatabase.Instance.GetRoute(route.Source.Address, route.Destination.Address))
                                     .Where(route => route.UsesAddress(subscriptionAddress) && route.IsDualDomainAcrossDevice(subscriptionAddress.HostID))
                                     .ToArray();

            // These routes are unmade first so the later MakeRoutes calls rebuild them from
            // scratch.
            localRoutesToCheck.ForEach(route => routingServer.UnmakeRoutes(route.Source.Address, route.Destination.Address, "Dante network activity"));

            // Failures are traced as warnings; the removal is reported once if at least one unmake
            // returned Ok.
            if(routingServer.UnmakeInitialisedRoutesOfClientWithinDomain(Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID, subscriptionAddress, message => traceSource.TraceEvent(TraceEventType.Warning, 0, message), "HandleNoSubscription")
                            .Any(result => result == Result.Ok))
            {
                ReportRoutingChange(GetRouteRemovedMessage(subscriptionAddress));
            }

            // Each snapshot route is remade separately, and a reinstatement message is reported
            // for every route where any result is Ok.
            foreach(var makeRouteToCheck in localRoutesToCheck)
            {
                if(routingServer.MakeRoutes(new AddressedRoutesSpecifier(makeRouteToCheck.Source.Address, makeRouteToCheck.Destination.Address))
                                .Any(result => result == Result.Ok))
                {
                    ReportRoutingChange(GetConnectionReinstatedMessage(makeRouteToCheck.Source.Address));
                }
            }
        }

        #endregion

        #region Reporting

        private string GetRouteUnmadeMessage(Route unmadeDanteRoute)
            => $"One route belonging to the local host has been unmade due to Dante network activity: {unmadeDanteRoute.ToDecoratedString(DecoratedStringFlags.InertForTb)}";

        private string GetRoutesUnmadeMessage(IEnumerable<Route> unmadeDanteRoutes)
            => $"Several routes belonging to the local host have been unmade due to Dante network activity:\n{unmadeDanteRoutes.Select(unmadeDanteRoute => unmadeDanteRoute.ToDecoratedString(DecoratedStringFlags.InertForTb)).AsString(true, false, " ")}";

        private string GetRouteReplacedMessage(Route madeRerouteRoute)
            => $"One route belonging to the local host has been replaced due to Dante network activity: {madeRerouteRoute.ToDecoratedString(DecoratedStringFlags.InertForTb)}";

        private string GetRouteRemovedMessage(Address removedSubscriptionAddress)
        {
            // The host found for the address is shown by its ToString text in the message.
            var removedSubscriptionHostId = NetManager.Instance.Domains.Lookup(removedSubscriptionAddress);
            var removedSubscriptionName   = removedSubscriptionHostId.ToString();

            return $"The owned route to '{removedSubscriptionName}' was removed by another controller";
        }

        private string GetConnectionReinstatedMessage(Address removedSubscriptionAddress)
        {
            var removedSubscriptionHostId = NetManager.Instance.Domains.Lookup(removedSubscriptionAddress);
            var removedSubscriptionName   = removedSubscriptionHostId.ToString();

            return $"Console Rx connection from '{removedSubscriptionName}' removed by another controller automatically reinstated";
        }

        /// <summary>
        /// The status message uses automatic duration and a default value for the remaining
        /// argument.
        /// </summary>
        private static void ReportRoutingChange(string routingChangingMessage)
        {
            StatusBar.SendMessage(new
                                  WarningMsgEventArgs(routingChangingMessage, MsgAssignerArgs.StatusMessageDuration.Auto, default));
            traceSource.TraceEvent(TraceEventType.Warning, 0, routingChangingMessage);
        }
        #endregion

        private bool IsLocalRoute(KeyValuePair<Route, Result> localRoutesUnmade) => localRoutesUnmade.Key.ClientID == localHostId;
    }
}
