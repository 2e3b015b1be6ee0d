/*
 * Prints every given routing device as a table with a name column and a sync-to-external column,
 * which is built from the device's latest clocking status and its clock source. The verbose flag
 * is passed straight to the tabulator.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    static class DeviceClockTable
    {
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(
                                                                  new ColumnDefinition<RoutingDevice>("name", x => x.Names),
                                                                  ColumnDefinition<RoutingDevice>.Build("sync to external", x => x.ClockingStatusHandler.LatestStatus, x => x.ClockSource));

        public static void Print(IEnumerable<RoutingDevice> allDevices, bool verbose)
        {
            // The sequence must not be null; it is asserted before any tabulating starts.
            PriroraAssert.Assert(allDevices != null, "allDevices != null");

            Console.WriteLine(tabulator.Tabulate(allDevices, verbose));
        }
    }
}
