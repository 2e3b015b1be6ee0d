/*
 * Prints a two-column console table of each routing device's name and the preferred master from
 * its latest clocking status. Print asserts that the device sequence is not null and passes it,
 * with the verbose flag, to a shared Tabulator.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class PreferredMasterPrinter
    {
        /// <summary>
        /// The preferred master column selects the latest clocking status and formats its
        /// PreferredMaster.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(
            new[]
            {
                new ColumnDefinition<RoutingDevice>("name", device => device.Names),
                ColumnDefinition<RoutingDevice>.Build("preferred master", device => device.ClockingStatusHandler.LatestStatus, status => status.PreferredMaster)
            }
        );

        public static void Print(IEnumerable<RoutingDevice> devices, Boolean verbose)
        {
            PriroraAssert.Assert(devices != null, "allDevices != null");
            Console.WriteLine(PreferredMasterPrinter.tabulator.Tabulate(devices, verbose));
        }
    }
}
