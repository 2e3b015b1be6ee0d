/*
 * Combines the resource usage of all per-device reporters into one total and republishes it. MEF
 * creates one shared instance and passes in every exported reporter provider. The constructor
 * flattens their reporters into a set, subscribes to each reporter's UsageChanged, and computes
 * the first total. Any later change from a reporter triggers a full recalculation through
 * ResourcesUsage.Aggregate. The Usage setter stores the result and raises UsageChanged only when
 * it differs from the stored total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Reporting
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class AggregatedAllocatedResourcesUsageReporter : IReportsDualDomainResourcesUsage
    {
        private readonly HashSet<IReportsDualDomainDeviceResourcesUsage> reporters;

        [ImportingConstructor]
        // ReSharper disable once UnusedMember.Local - Dependency-injected
        private AggregatedAllocatedResourcesUsageReporter(
            [ImportMany] IEnumerable<IProvidesResourcesUsageReportersForAggregation> generators)
        {
            // The HashSet drops a reporter that more than one provider returns, so that reporter
            // is subscribed once and counted once in the total.
            this.reporters =
                new HashSet<IReportsDualDomainDeviceResourcesUsage>(generators.SelectMany(generator =>
                    generator.Reporters));
            foreach (IReportsDualDomainDeviceResourcesUsage resourcesUsageReporter in this.reporters)
            {
                resourcesUsageReporter.UsageChanged += this.OnReporterUsageChanged;
            }

            this.RecalculateResourcesUsage();
        }

        private void OnReporterUsageChanged(object sender, EventArgs eventArgs)
        {
            this.RecalculateResourcesUsage();
        }

        private void RecalculateResourcesUsage()
        {
            Usage = ResourcesUsage.Aggregate(this.reporters.Select(reporter => reporter.Usage));
        }

        /// <summary>
        /// Starts as None so the setter's Equals check has a value to compare against before the
        /// first recalculation. With no reporters at all, the aggregate equals None and no event
        /// fires.
        /// </summary>
        private ResourcesUsage usage = ResourcesUsage.None;

        public ResourcesUsage Usage
        {
            get
            {
                return this.usage;
            }

            private set
            {
                if (this.usage.Equals(value))
                {
                    return;
                }

                this.usage = value;
                this.OnUsageChanged();
            }
        }

        public event EventHandler UsageChanged;

        private void OnUsageChanged()
        {
            this.UsageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
