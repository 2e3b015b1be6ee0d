namespace PRIRORA.DualDomainRouting
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using PRIRORA.DualDomainRouting.Reporting;
    using PRIRORA.IONet;
    using PRIRORA.NetworkTypes;
    using PRIRORA.RoutingEngine;
    using PRIRORA.StatusBarLib;
    using PRIRORA.UtilsLib;
    using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

    /// <summary>
    /// The inhibits dual domain routing, class, which prevents routes from being created when there is insufficient dual domain bandwidth available on the local host.
    /// </summary>
    [Export(typeof(IInhibitsRouting))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class InhibitsDualDomainRouting : IInhibitsRouting
    {
        /// <summary>
        /// The reporter.
        /// </summary>
        private readonly AggregatedDualDomainRoutesReporter reporter;

        /// <summary>
        /// The usage reporter.
        /// </summary>
        private readonly IReportsDualDomainResourcesUsage usageReporter;

        /// <summary>
        /// The host id.
        /// </summary>
        private readonly HostID hostID = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;

        /// <summary>
        /// The results.
        /// </summary>
        private readonly List<bool> results = new List<bool>();
  
        /// <summary>
        /// The signal flow to be logged in the cleanup method.
        /// </summary>
        private SignalFlows signalFlow;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="reporter">
        /// The reporter.
        /// </param>
        /// <param name="usageReporter">
        /// The usage reporter.
        /// </param>
        [ImportingConstructor]
        private InhibitsDualDomainRouting(AggregatedDualDomainRoutesReporter reporter, AggregatedProjectedResourcesUsageReporter usageReporter)
        {
            this.reporter = reporter;
            this.usageReporter = usageReporter;
        }

        /// <summary>
        /// Resets the instance on a route prepare operation.
        /// </summary>
        public void HandlePrepare()
        {
            // Clears the results of the previous batch. Without this, HandleCleanup would mix in
            // outcomes from earlier prepares.
            this.results.Clear();
        }
        
        /// <summary>
        /// The <paramref name="route"/> is inhibited only when it is a dual domain route and 
        /// there is insufficient dual domain bandwidth available on the local host for a new 
        /// route to be created.
        /// </summary>
        /// <param name="route">
        /// The route.
        /// </param>
        /// <returns>
        /// True if the route is inhibited.
        /// </returns>
        public bool IsRouteInhibited(Route route)
        {
            // Only routes requested by this host are judged here. Routes from other clients are
            // never inhibited and are not recorded.
            if (!route.ClientID.Equals(this.hostID))
            {
                return false;
            }

            if (!route.IsDualDomain(this.hostID))
            {
                return false;
            }

            var resourcesUsage = this.usageReporter.Usage;

            var signalFlow = route.GetSignalFlowWithRespectToHost(this.hostID);

            // Routes with no flow through this host are let through and not recorded, so they
            // never change the cleanup message.
            if (signalFlow == SignalFlows.Neither)
            {
                return false;
            }

            // Only the last recorded direction is kept. In a batch that mixes inputs and outputs,
            // the cleanup message names just that one direction.
            this.signalFlow = signalFlow;

            // A source that is already routed uses no new bandwidth, so it is let through and
            // recorded as not inhibited.
            if (this.reporter.SourceIsAlreadyRouted(route.Source.Address))
            {
                this.results.Add(false);

                return false;
            }

            var bandwidthUsage = resourcesUsage.BandwidthUsageByDanteDirection[signalFlow];

            // The route is blocked only when headroom is exactly zero. Any positive headroom lets
            // it through, and this check does not reserve any bandwidth.
            var routeInhibited = bandwidthUsage.Headroom == 0;

            this.results.Add(routeInhibited);

            return routeInhibited;
        }

        /// <summary>
        /// Overriding implementation writes to status bar.
        /// </summary>
        /// <param name="route">
        /// The route that was inhibited from being created.
        /// </param>
        public void HandleInhibitedRoute(Route route)
        {
            // Both ends use the same flags. For example "Desk.Ch1 M" becomes "Desk Ch1".
            string source = StatusBarFormatter.Format(route.Source.Address.ToDecoratedString(DecoratedStringFlags.NameIfPossible), ConstructFormatFlags());
            string destination = StatusBarFormatter.Format(route.Destination.Address.ToDecoratedString(DecoratedStringFlags.NameIfPossible), ConstructFormatFlags());
            StatusBar.SendMessage(new WarningMsgEventArgs("Route not made: " + source + " to " + destination + ".", MsgAssignerArgs.StatusMessageDuration.ThreePointFiveSeconds));
        }
        
        /// <summary>
        /// Logs a warning if every recorded route was inhibited, and a different warning if only
        /// some were. Nothing is logged when no route was inhibited.
        /// </summary>
        public void HandleCleanup()
        {
            // Nothing was recorded, so nothing is shown. This also protects signalFlow, which may
            // never have been set.
            if (!this.results.Any())
            {
                return;
            }

            // Nothing was blocked, so there is no warning to show.
            if (this.results.All(x => !x))
            {
                return;
            }

            if (this.results.All(x => x))
            {
                // The message stays on screen indefinitely. If the recorded flow was neither
                // Rx nor Tx, DirectionAsString throws.
                StatusBar.SendMessage(new WarningMsgEventArgs("No routes have been made: Insufficient Dante dual-domain " + this.signalFlow.DirectionAsString() + ".", MsgAssignerArgs.StatusMessageDuration.Persistent));
                return;
            }

            StatusBar.SendMessage(new WarningMsgEventArgs("Some routes have not been made: Insufficient Dante dual-domain " + this.signalFlow.DirectionAsString() + ".", MsgAssignerArgs.StatusMessageDuration.Persistent));
        }

        /// <summary>
        /// Constructs format flags for writing to the status bar.
        /// </summary>
        /// <returns>
        /// The <see cref="StatusBarFormatFlags"/>.
        /// </returns>
        private static StatusBarFormatFlags ConstructFormatFlags()
        {
            StatusBarFormatFlags formatFlags = StatusBarFormatFlags.SpaceSeparated | StatusBarFormatFlags.AbbreviateCompensated | StatusBarFormatFlags.RemoveMonoLabel;
            return formatFlags;
        }
    }
}
