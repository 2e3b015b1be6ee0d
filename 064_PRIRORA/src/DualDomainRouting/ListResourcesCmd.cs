/*
 * Runs a console command that prints two tables of DDR resource usage: projected usage first, then
 * allocated usage. The constructor stores the two aggregated reporters. Each run reads only their
 * current Usage, so the output shows whatever each reporter last recalculated. Both tables go
 * through ResourcesUsagePrinter and share the same columns.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DualDomainRouting.Diagnostics;
using PRIRORA.DualDomainRouting.Reporting;

namespace DualDomainRouting
{
    internal sealed class ListResourcesCmd
    {
        private readonly AggregatedProjectedResourcesUsageReporter aggregatedProjectedResourcesUsageReporter;
        private readonly AggregatedAllocatedResourcesUsageReporter aggregatedAllocatedResourcesUsageReporter;

        internal ListResourcesCmd(AggregatedProjectedResourcesUsageReporter aggregatedProjectedResourcesUsageReporter, AggregatedAllocatedResourcesUsageReporter aggregatedAllocatedResourcesUsageReporter)
        {
            this.aggregatedProjectedResourcesUsageReporter = aggregatedProjectedResourcesUsageReporter;
            this.aggregatedAllocatedResourcesUsageReporter = aggregatedAllocatedResourcesUsageReporter;
        }

        /// <summary>
        /// The description is split by a concatenation only. Each read of the property builds a new
        /// Cmd bound to the argument-less Execute.
        /// </summary>
        public CmdBase Command => new Cmd("RESources", "Displays projected and allocated "
                                                       +
                                                       "usage of DDR resources.", this.Execute);

        private void Execute()
        {
            Console.WriteLine("Projected resources:");
            ResourcesUsagePrinter.Print(this.aggregatedProjectedResourcesUsageReporter.Usage);
            Console.WriteLine("Allocated resources:");
            ResourcesUsagePrinter.Print(this.aggregatedAllocatedResourcesUsageReporter.Usage);
        }
    }
}
