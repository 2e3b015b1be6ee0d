/*
 * Reports resource usage for one DanteHC device on a Blacklight port. Its shared Factory combines
 * the injected resources-usage factory with a routes reporter built for the same port number and
 * the caller's change notifier, and passes all three to the base reporter.
 */
using System.ComponentModel.Composition;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.DualDomainRouting.Reporting.ResourcesUsage;
using PRIRORA.RoutingEngine.AutoAdjustment;

namespace DanteHC.Bridge
{
    internal sealed class DanteHcResourcesUsageReporter : DeviceResourcesUsageReporter
    {
        /// <summary>
        /// Private so that only Factory builds instances, which keeps the routes reporter on the
        /// same port as the requested one.
        /// </summary>
        private DanteHcResourcesUsageReporter(ResourcesUsage.Factory resourcesUsageFactory,
                                  DanteHcDualDomainRoutesReporter routesReporter,
                                  IChangeOfRoutingResourceNotifier changeNotifier)
            : base(resourcesUsageFactory, routesReporter, changeNotifier)
        {
        }

        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export]
        public sealed class Factory
        {
            private readonly ResourcesUsage.Factory resourcesUsageFactory;
            private readonly DanteHcDualDomainRoutesReporter.Factory routesReporterFactory;

            [ImportingConstructor]
            private Factory(ResourcesUsage.Factory resourcesUsageFactory, DanteHcDualDomainRoutesReporter.Factory routesReporterFactory)
            {
                this.resourcesUsageFactory = resourcesUsageFactory;
                this.routesReporterFactory = routesReporterFactory;
            }

            /// <summary>
            /// The port number goes unchanged to the routes reporter factory, so each call also
            /// creates a fresh routes reporter; two reporters for one port do not share one.
            /// </summary>
            public DanteHcResourcesUsageReporter Build(int blacklightPortNumber, IChangeOfRoutingResourceNotifier changeNotifier)
            {
                return new DanteHcResourcesUsageReporter(this.resourcesUsageFactory,
                                             this.routesReporterFactory.Build(blacklightPortNumber),
                                             changeNotifier);
            }
        }
    }
}
