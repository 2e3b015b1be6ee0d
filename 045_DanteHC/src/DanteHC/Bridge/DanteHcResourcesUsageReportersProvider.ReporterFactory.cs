/*
 * Supplies a resources-usage reporter for each value that AssignerRegularityHelper.AllRegulars
 * yields for DanteHc, exported through IProvidesResourcesUsageReportersForAggregation. Reporters
 * are built once in the constructor with the injected factory and one shared change notifier, and
 * Reporters returns that same array on every read.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.AutoAdjustment;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    [Export(typeof(IProvidesResourcesUsageReportersForAggregation))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteHcResourcesUsageReportersProvider : IProvidesResourcesUsageReportersForAggregation
    {
        private readonly DanteHcResourcesUsageReporter[] reporters;

        [ImportingConstructor]
        private DanteHcResourcesUsageReportersProvider(DanteHcResourcesUsageReporter.Factory reporterFactory, IChangeOfRoutingResourceNotifier changeNotifier)
        {
            // Each value is passed to Build as a Blacklight port number; if AllRegulars yields
            // none, the array is empty and Reporters yields nothing.
            this.reporters =
                AssignerRegularityHelper.AllRegulars(AssignerRegularity.DanteHc).Select(
                    e =>
                        {
                            var reporter = reporterFactory.Build(e, changeNotifier);
                            PriroraAssert.Assert(changeNotifier != null);
                            return reporter;
                        }).ToArray();
        }

        public IEnumerable<IReportsDualDomainDeviceResourcesUsage> Reporters
        {
            get { return this.reporters; }
        }
    }
}
