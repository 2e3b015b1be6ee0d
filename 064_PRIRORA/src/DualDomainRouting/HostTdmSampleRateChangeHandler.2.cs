/*
 * Drops every reported dual-domain route just before the host's TDM sample rate changes. The
 * constructor subscribes to the environment's SampleRateChanging event, and the handler reads the
 * sender's current rate as the old rate and the event's rate as the new one. Nothing is dropped
 * when there was no previous rate or no reported route. Otherwise all routes from the routes
 * reporter go to the routing server in one DropRoutes call, traced before and after.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DualDomainRouting
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class HostTdmSampleRateChangeHandler : ServerBootstrapComponent
    {
        /// <summary>
        /// Trace source named after the namespace and class, emitting messages at Information level
        /// and above.
        /// </summary>
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource(nameof(DualDomainRouting) + "." +
                                    nameof(HostTdmSampleRateChangeHandler),
                                    SourceLevels.Information);

        private readonly Router router;
        private readonly AggregatedDualDomainRoutesReporter routesReporter;

        [ImportingConstructor]
        private HostTdmSampleRateChangeHandler(ISpecifiesLocalHostEnvironment localHostEnvironment, Router router,
                                               AggregatedDualDomainRoutesReporter routesReporter)
        {
            this.routesReporter = routesReporter;
            this.router = router;
            // The subscription is made in the constructor, so handling starts as soon as this
            // component is created.
            localHostEnvironment.SampleRateStatus.SampleRateChanging += OnSampleRateChanging;
        }

        private void HandleTdmSampleRateChanging(SampleRate? oldSampleRate, SampleRate newSampleRate)
        {
            // With no previous rate there is nothing to change from, so existing routes are kept.
            if (!oldSampleRate.HasValue)
            {
                return;
            }

            HashSet<Route> routes = routesReporter.Routes;
            // The count is read before dropping so the starting trace reports how many routes were
            // requested.
            int routeCount = routes.Count;

            if (routeCount == 0)
            {
                return;
            }

            traceSource.TraceInformation(
                $@"Starting to drop {routeCount} dual-domain route(s) in advance of TDM sample rate changing from {oldSampleRate} to {newSampleRate}.");

            // The method name is passed as the reason for the drop.
            router.RoutingServer.DropRoutes(routes, nameof(HandleTdmSampleRateChanging));

            traceSource.TraceInformation(
                $@"Finished dropping dual-domain route(s) in advance of TDM sample rate changing from {oldSampleRate} to {newSampleRate}.");
        }

        private void OnSampleRateChanging(object sender, SampleRateEventArgs e)
        {
            // Casting the sender throws InvalidCastException if the event is raised by anything
            // other than a SampleRateStatus.
            HandleTdmSampleRateChanging(((SampleRateStatus)sender).SampleRate, e.SampleRate);
        }
    }
}
