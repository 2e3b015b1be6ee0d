/*
 * Prints a console table of each routing device's sample rate status from a static Tabulator, with
 * ResolveTreeNode as the entry point. Every column except name reads
 * SampleRateHandler.LatestStatus through Build, and GetNewRate formats the pending rate.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Prints the sample rate settings of routing devices to the console.
    /// </summary>
    internal static class StreamOptionsPluginEventArgs
    {
        /// <summary>
        /// The available rates column joins the status's AvailableRates into one comma-separated
        /// string through AsString.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> sampleRateTable = new Tabulator<RoutingDevice>(
            new ColumnDefinition<RoutingDevice>[]
            {
                new ColumnDefinition<RoutingDevice>("name", d => d.Names),
                ColumnDefinition<RoutingDevice>.Build("current rate",
                    d => d.SampleRateHandler.LatestStatus,
                    s => s.CurrentRate, null)
            },
            new ColumnDefinition<RoutingDevice>[]
            {
                ColumnDefinition<RoutingDevice>.Build("mode", d => d.SampleRateHandler.LatestStatus, s =>
                s.Mode, null),
                ColumnDefinition<RoutingDevice>.Build("new rate", d => d.SampleRateHandler.LatestStatus,
                    GetNewRate, null),
                ColumnDefinition<RoutingDevice>.Build("available rates",
                    d => d.SampleRateHandler.LatestStatus,
                    s => s.AvailableRates.AsString(false, false, ",", null, null), null)
            });
        
        #region  Helper Methods

        /// <summary>
        /// Boxes the pending rate when it is nonzero and returns an empty string for zero. A status
        /// with NewRate 48000 shows 48000, while NewRate 0 shows a blank cell.
        /// </summary>
        private static object GetNewRate(DeviceSampleRateStatus status)
        {
            uint rate = status.NewRate;
            return rate != 0 ? rate : (object)string.Empty;
        }
        #endregion

        #region Method
        /// <summary>
        /// Asserts that the sequence is non-null before tabulating, then writes the table in one
        /// call with verbose passed through.
        /// </summary>
        public static void ResolveTreeNode(IEnumerable<RoutingDevice> allDevices, bool verbose)
        {
            PriroraAssert.Assert(allDevices != null, 
                $"{nameof(allDevices)} != null");
            Console.WriteLine(sampleRateTable.Tabulate(allDevices, verbose));
        }

        #endregion
    }
}
