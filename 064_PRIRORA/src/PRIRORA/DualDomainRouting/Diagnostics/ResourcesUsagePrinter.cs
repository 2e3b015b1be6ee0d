/*
 * Prints a ResourcesUsage as a console table with one row per signal direction. The columns are
 * the direction key, maximum bandwidth, channels in use and headroom, each read from the map
 * entry.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;

namespace PRIRORA.DualDomainRouting.Diagnostics
{
    public static class ResourcesUsagePrinter
    {
        private static readonly Tabulator<KeyValuePair<SignalFlows, BandwidthUsage>> tabulator =
            new Tabulator<KeyValuePair<SignalFlows, BandwidthUsage>>(new ColumnDefinition<KeyValuePair<SignalFlows, BandwidthUsage>>("direction",
                    kvp => kvp.Key),
                new ColumnDefinition<KeyValuePair<SignalFlows, BandwidthUsage>>("max",
                    kvp => kvp.Value.MaximumBandwidth),
                new ColumnDefinition<KeyValuePair<SignalFlows, BandwidthUsage>>("usage",
                    kvp => kvp.Value.ChannelsInUse),
                new ColumnDefinition<KeyValuePair<SignalFlows, BandwidthUsage>>("headroom",
                    kvp => kvp.Value.Headroom));

        public static void Print(ResourcesUsage resourcesUsage)
        {
            // BandwidthUsageByDanteDirection returns a fresh copy of the map. That map always
            // holds the Tx and Rx keys, so both rows appear even when the usage is
            // ResourcesUsage.None.
            Console.WriteLine(tabulator.Tabulate(resourcesUsage.BandwidthUsageByDanteDirection, false));
        }
    }
}
