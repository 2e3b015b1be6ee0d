/*
 * Abstract reporter base that leaves UsageChanged to derived classes and throws
 * NotSupportedException whenever Usage is read through the interface.
 */
using System;
using PRIRORA.DualDomainRouting.Reporting;

namespace DualDomainRouting
{
    internal abstract class DualDomainResourcesUsageReporterBase : IReportsDualDomainResourcesUsage
    {
        public abstract event EventHandler UsageChanged;

        ResourcesUsage IReportsDualDomainResourcesUsage.Usage => throw new NotSupportedException();
    }
}
