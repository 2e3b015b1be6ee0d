using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    /// <summary>
    /// Prints the external clock sync state of devices.
    /// </summary>
    static class ExternalClockSyncPrinter
    {
        #region Static members

        private static readonly Tabulator<RoutingDevice> clockTabulator = new Tabulator<RoutingDevice>
            (
            new ColumnDefinition<RoutingDevice>("name", device => device.Names),
            ColumnDefinition<RoutingDevice>.Build("sync to external", device => device.ClockingStatusHandler.LatestStatus,status => status.ClockSource)
            );

        #endregion

        #region Diagnostics methods

        public static void SplitFunction(IEnumerable<RoutingDevice> allDevices, bool resetChangeFlagDiagnostics)
        {
            // The assertion only documents the requirement that the sequence is not null; what
            // happens when it fails depends on PriroraAssert.
            PriroraAssert.Assert(allDevices != null, "allDevices != null");
          
                // Each row shows the device name and the ClockSource from the latest clocking
                // status.
                Console.WriteLine($"{clockTabulator.Tabulate(allDevices, resetChangeFlagDiagnostics)}");
            
        }
        #endregion
    }
}
