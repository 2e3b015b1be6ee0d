/*
 * Drops every dual-domain route before the host's TDM sample rate changes. The constructor
 * subscribes to the local host's SampleRateChanging event. Each notification takes the rate being
 * left from the sender and the new rate from the event args. When a previous rate exists and the
 * aggregated reporter holds routes, it hands a snapshot of them to the routing server to drop,
 * tracing before and after.
 */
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
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class HostTdmSampleRateChangeHandler : ServerBootstrapComponent
    {
        private readonly Router router;
        private static readonly SeverityTraceSource tracer = new SeverityTraceSource("DualDomainRouting.HostTdmSampleRateChangeHandler", SourceLevels.Information);
        private readonly AggregatedDualDomainRoutesReporter routesReporter;

        [ImportingConstructor]
        private HostTdmSampleRateChangeHandler(ISpecifiesLocalHostEnvironment localHostEnvironment, Router router, AggregatedDualDomainRoutesReporter routesReporter)
        {
            this.routesReporter = routesReporter;
            this.router = router;
            localHostEnvironment.SampleRateStatus.SampleRateChanging += HandleSampleRateChanging;
        }

        /// <summary>
        /// Returns early when the previous rate is unknown or there are no dual-domain routes, so
        /// no trace lines are written in those cases.
        /// </summary>
        private void ProcessSampleRateChange(SampleRate? fromSampleRate, SampleRate toSampleRate)
        {
            if (!fromSampleRate.HasValue)
            {
                return;
            }

            // Routes returns a copy, so the count that is traced and the set that is dropped stay
            // the same even if the reporter changes meanwhile.
            var routes = routesReporter.Routes;
            int count = routes.Count;
            if (count == 0)
            {
                return;
            }

            tracer.TraceInformation(string.Format("Starting to drop {0} dual-domain route(s) in advance of TDM sample rate changing from {1} to {2}.", count, fromSampleRate, toSampleRate));
            router.RoutingServer.DropRoutes(routes, "HandleTdmSampleRateChanging");
            tracer.TraceInformation(string.Format("Finished dropping dual-domain route(s) in advance of TDM sample rate changing from {0} to {1}.", fromSampleRate, toSampleRate));
        }

        private void HandleSampleRateChanging(object sender, SampleRateEventArgs e)
        {
            // Reads the sender's current rate as the rate being left; a sender of another type
            // throws InvalidCastException.
            ProcessSampleRateChange(((SampleRateStatus)sender).SampleRate, e.SampleRate);
        }
    }
}
