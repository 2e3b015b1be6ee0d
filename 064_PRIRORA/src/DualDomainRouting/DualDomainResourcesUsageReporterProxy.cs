/*
 * Abstract base for reporters that expose only a UsageChanged event; reading Usage through the
 * IReportsDualDomainResourcesUsage interface always throws NotSupportedException.
 */
using System;
using PRIRORA.DualDomainRouting.Reporting;

namespace DualDomainRouting
{
    internal abstract class DualDomainResourcesUsageReporterProxy : IReportsDualDomainResourcesUsage
    {
        protected DualDomainResourcesUsageReporterProxy()
        {
        }

        public abstract event EventHandler UsageChanged;

        ResourcesUsage IReportsDualDomainResourcesUsage.Usage
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
