/*
 * Exposes a console command that prints two resource-usage snapshots, projected then allocated,
 * each read from a reporter given at construction and formatted by ResourcesUsagePrinter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DualDomainRouting.Diagnostics;
using PRIRORA.DualDomainRouting.Reporting;
using System;

namespace DualDomainRouting
{
    internal sealed class ConnectionSitePaneEditor
    {
        private readonly AggregatedProjectedResourcesUsageReporter                    projectedReporter;
        private readonly AggregatedAllocatedResourcesUsageReporter                    allocatedReporter;

        internal ConnectionSitePaneEditor(AggregatedProjectedResourcesUsageReporter projectedReporter,
                                           AggregatedAllocatedResourcesUsageReporter allocatedReporter)
        {
            this.projectedReporter = projectedReporter;
            this.allocatedReporter = allocatedReporter;
        }

        /// <summary>
        /// Creates a fresh Cmd on each read, binding the name RESources and its help text to
        /// PrintResources.
        /// </summary>
        public CmdBase ConnectDevice
        {
            get
            {
                return new Cmd("RESources", "Displays projected and allocated usage of DDR resources.", PrintResources);
            }
        }

        /// <summary>
        /// Reads each reporter's Usage when the command runs, not at construction, so output shows
        /// current values; projected always prints before allocated.
        /// </summary>
        private void PrintResources()
        {
            Console.WriteLine("Projected resources:");
            ResourcesUsagePrinter.Print(projectedReporter.Usage);

            Console.WriteLine("Allocated resources:");
            ResourcesUsagePrinter.Print(allocatedReporter.Usage);
        }
    }
}
