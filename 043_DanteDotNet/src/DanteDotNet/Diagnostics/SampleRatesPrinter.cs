/*
 * Prints a table of sample-rate information for routing devices to the console. ConnectDevice
 * checks that the device collection is not null, then hands it and the currentPath flag to one
 * shared static Tabulator. Each column of that Tabulator reads either the device's names or the
 * latest status from its SampleRateHandler.
 */
using System;
using System.Collections.Generic;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class SampleRatesPrinter
    {
        public static void ConnectDevice(IEnumerable<RoutingDevice> allDevices, bool currentPath)
        {
            PriroraAssert.Assert(allDevices != null, "allDevices != null");
            Console.WriteLine(SampleRatesTabulator.Tabulate(allDevices, currentPath));
        }

        /// <summary>
        /// Returns the boxed uint when it is non-zero, so a NewRate of 48000 shows as 48000, while
        /// a NewRate of 0 yields an empty string and leaves the "new rate" cell blank.
        /// </summary>
        private static object FormatNewRate(DeviceSampleRateStatus status)
        {
            uint newRate = status.NewRate;
            if (newRate == 0u)
            {
                return string.Empty;
            }
            return newRate;
        }

        /// <summary>
        /// Two column arrays: name and current rate first, then mode, new rate and available rates.
        /// Every status column reads LatestStatus separately, and available rates are joined with
        /// commas.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> SampleRatesTabulator =
            new Tabulator<RoutingDevice>(
                new[]
                {
                    new ColumnDefinition<RoutingDevice>("name", device => ((Device) device).Names),
                    ColumnDefinition<RoutingDevice>.Build("current rate",
                        device => device.SampleRateHandler.LatestStatus,
                        status => status.CurrentRate,
                        null)
                },
                new[]
                {
                    ColumnDefinition<RoutingDevice>.Build("mode",
                        device => device.SampleRateHandler.LatestStatus,
                        status => status.Mode,
                        null),
                    ColumnDefinition<RoutingDevice>.Build("new rate",
                        device => device.SampleRateHandler.LatestStatus,
                        FormatNewRate,
                        null),
                    ColumnDefinition<RoutingDevice>.Build("available rates",
                        device => device.SampleRateHandler.LatestStatus,
                        status => status.AvailableRates.AsString(false, false, ","),
                        null)
                });
    }

}
