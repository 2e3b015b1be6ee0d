/*
 * Prints a two-column table with each routing device's name and the PreferredMaster value from its
 * ClockingStatusHandler.LatestStatus, formatted through a shared static Tabulator.
 */
using System;
using System.Collections.Generic;

using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;


namespace DanteDotNet.Diagnostics {

    internal static class PreferredMasterPrinter {

        private static readonly Tabulator<RoutingDevice> tabulator =
            new Tabulator<RoutingDevice>(
                new ColumnDefinition<RoutingDevice>[] {
                    new ColumnDefinition<RoutingDevice>(
                        name: "name",
                        selectValue: d => d.Names),
                    ColumnDefinition<RoutingDevice>.Build(
                        "preferred master",
                        d => d.ClockingStatusHandler.LatestStatus,
                        s => s.PreferredMaster,
                        null)
                });


        public static void Print(
            IEnumerable<RoutingDevice> devices,
            bool verbose) {

            // Asserts that the sequence is not null before Tabulate enumerates it.
            PriroraAssert.Assert(devices != null, "allDevices != null");

            Console.WriteLine(PreferredMasterPrinter.tabulator.Tabulate(devices, verbose));
        }
    }
}
