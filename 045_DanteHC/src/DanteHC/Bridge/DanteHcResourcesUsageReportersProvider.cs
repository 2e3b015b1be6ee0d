/*
 * Builds, once at composition, one device resources usage reporter for each regular of the
 * BlacklightPort assigner regularity and exposes them for aggregation. Each reporter covers the
 * dual-domain routes of the host id derived from its regular. All of them share the single
 * imported routes reinitialiser.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteHC.Bridge;
using PRIRORA.DanteHC.Bridge.Reporting;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DanteRouting.AutoAdjustment;
using PRIRORA.DualDomainRouting;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    [Export(typeof (IProvidesResourcesUsageReportersForAggregation))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteHcResourcesUsageReportersProvider : IProvidesResourcesUsageReportersForAggregation
    {
        private readonly DeviceResourcesUsageReporter[] reporters;

        [ImportingConstructor]
        private DanteHcResourcesUsageReportersProvider(DanteRoutesReinitialiser danteRoutesReinitialiser)
        {
            // The reinitialiser is shared by every reporter built below, so it must exist before
            // any are created.
            PriroraAssert.Assert(danteRoutesReinitialiser != null, "danteRoutesReinitialiser is null.");

            // ToArray builds the reporters here, once, so Reporters yields the same instances on
            // every enumeration instead of rebuilding them.
            this.reporters = AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort).Select(regular => CreateReporter(regular, danteRoutesReinitialiser)).ToArray();
        }

        private static DeviceResourcesUsageReporter CreateReporter(int regular, DanteRoutesReinitialiser danteRoutesReinitialiser)
        {
            return new DeviceResourcesUsageReporter(new DeviceDualDomainRoutesReporter(new DanteHcHostIdProvider(regular)), danteRoutesReinitialiser);
        }

        public IEnumerable<IReportsDualDomainDeviceResourcesUsage> Reporters
        {
            get
            {
                return reporters;
            }
        }
    }
}
