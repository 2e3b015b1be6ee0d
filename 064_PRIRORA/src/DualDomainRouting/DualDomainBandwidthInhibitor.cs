/*
 * Shared routing inhibitor that blocks locally requested dual-domain Dante routes when the
 * bandwidth for their direction has no headroom left. HandlePrepare clears the per-batch record,
 * IsRouteInhibited decides each route and records the decision, HandleInhibitedRoute posts a
 * warning naming the blocked route, and HandleCleanup posts one summary of the batch. Routes whose
 * source is already routed are always allowed. The summary names the direction of the last route
 * evaluated.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DualDomainRouting;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using StatusMessageDuration = PRIRORA.NetworkTypes.MsgAssignerArgs.StatusMessageDuration;

namespace DualDomainRouting
{
    /// <summary>
    /// CreationPolicy.Shared makes every importer receive this single instance, so the recorded
    /// decisions are shared by all callers.
    /// </summary>
    [Export(typeof(IInhibitsRouting))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DualDomainBandwidthInhibitor : IInhibitsRouting
    {
        /// <summary>
        /// One entry per route that reached a decision, true when inhibited; routes rejected by the
        /// early checks add nothing.
        /// </summary>
        private readonly List<bool> routeInhibitions = new List<bool>();
        private readonly AggregatedDualDomainRoutesReporter routesReporter;
        private readonly IReportsDualDomainResourcesUsage resourcesUsageReporter;
        private readonly HostID localHostId;
        /// <summary>
        /// Direction of the most recently evaluated route; summary messages use it even when a
        /// batch held routes going both ways.
        /// </summary>
        private SignalFlows lastSignalFlow;

        [ImportingConstructor]
        private DualDomainBandwidthInhibitor(AggregatedDualDomainRoutesReporter routesReporter,
                                             AggregatedProjectedResourcesUsageReporter resourcesUsageReporter)
        {
            this.routesReporter = routesReporter;
            this.resourcesUsageReporter = resourcesUsageReporter;
            // Resolved once at construction, so later changes to the local host are not picked up.
            localHostId = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;
        }

        public void HandlePrepare()
        {
            routeInhibitions.Clear();
        }

        public bool IsRouteInhibited(Route route)
        {
            // Routes requested by other hosts are never inhibited and are not recorded.
            if (!route.ClientID.Equals(localHostId))
            {
                return false;
            }

            if (!route.IsDualDomain(localHostId))
            {
                return false;
            }

            ResourcesUsage usage = resourcesUsageReporter.Usage;
            SignalFlows signalFlow = route.GetSignalFlowWithRespectToHost(localHostId);

            if (signalFlow == SignalFlows.Neither)
            {
                return false;
            }

            lastSignalFlow = signalFlow;

            // A source that already has a dual-domain route is allowed and recorded as not
            // inhibited without checking headroom.
            if (routesReporter.SourceIsAlreadyRouted(route.Source.Address))
            {
                routeInhibitions.Add(false);

                return false;
            }

            var bandwidthUsage = usage.BandwidthUsageByDanteDirection[signalFlow];
            // Only exactly zero headroom blocks; any positive headroom lets the route through.
            bool inhibited = bandwidthUsage.Headroom == 0;
            routeInhibitions.Add(inhibited);

            return inhibited;
        }

        public void HandleInhibitedRoute(Route route)
        {
            // Both ends are shown with their IP addresses, using the same format flags.
            string source = StatusBarFormatter.Format(route.Source.Address.ToDecoratedString(DecoratedStringFlags.IncludeIpAddress),
                                                      GetStatusBarFormatFlags());

            string destination =
                StatusBarFormatter.Format(route.Destination.Address.ToDecoratedString(DecoratedStringFlags.IncludeIpAddress),
                                          GetStatusBarFormatFlags());

            StatusBar.SendMessage(new WarningMsgEventArgs("Route not made: " + source + " to " + destination + ".",
                                                          StatusMessageDuration.Normal));
        }

        public void HandleCleanup()
        {
            // Nothing is posted when no route was recorded, for example when every route failed
            // the early checks.
            if (!routeInhibitions.Any())
            {
                return;
            }

            // Example: [false, false] posts success; [true, true] posts "No routes"; [false, true]
            // falls through to the "Some routes" warning.
            if (routeInhibitions.All(g => !g))
            {
                StatusBar.SendMessage(new StatusMsgEventArgs("All Dante dual-domain routes have been made.",
                                                             StatusMessageDuration.Normal));

                return;
            }

            if (routeInhibitions.All(g => g))
            {
                StatusBar.SendMessage(
                    new WarningMsgEventArgs("No routes have been made: Insufficient Dante dual-domain " +
                                            lastSignalFlow.DirectionAsString() + ".",
                    StatusMessageDuration.Short));

                return;
            }

            StatusBar.SendMessage(new WarningMsgEventArgs("Some routes have not been made: Insufficient Dante dual-domain " +
                                                          lastSignalFlow.DirectionAsString() + ".",
                                                          StatusMessageDuration.Short));
        }

        private static StatusBarFormatFlags GetStatusBarFormatFlags()
        {
            return StatusBarFormatFlags.SpaceSeparated | StatusBarFormatFlags.AbbreviateCompensated |
                   StatusBarFormatFlags.RemoveMonoLabel;
        }
    }
}
