/*
 * For each device, prints one table with a row for every DeviceChangeFlag value and its count.
 * Depending on a flag, it then clears the device's counts, so the next call reports only the
 * changes since this one.
 */
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Diagnostics
{

    /// <summary>
    /// Prints the change flag counts of devices.
    /// </summary>
    static class ChangeFlagCountsPrinter
    {

        #region Static members

        private static readonly Tabulator<FlagCount> flagTabulator = new Tabulator<FlagCount>
            (
            new ColumnDefinition<FlagCount>("flag", flag => flag.FlagName),
            new ColumnDefinition<FlagCount>("count", flag => flag.Count)
        );
        #endregion

        #region Diagnostics methods

        public static void SplitFunction(IEnumerable<RoutingDevice> allDevices, bool resetChangeFlagDiagnostics, bool changeFlagWindow)
        {
            foreach (RoutingDevice device in allDevices)
            {
                // Select is lazy, so the counts are read only when Tabulate enumerates them. The
                // reset further down has to stay after Tabulate, or the table would show the
                // counts after they were cleared.
                IEnumerable<FlagCount> flags =
                    Enum.GetValues(typeof(DeviceChangeFlag))
                        .Cast<object>()
                        .Select(flag => new FlagCount(flag.ToString())
                        {
                            Count = (uint)device.ChangeFlagCount((DeviceChangeFlag)flag),
                        });
                Console.WriteLine($"Statistics for device : {device.DebugName}");
                Console.WriteLine(flagTabulator.Tabulate(flags));

                // The counts are cleared only when changeFlagWindow is true. The
                // resetChangeFlagDiagnostics argument is not read in this method.
                if (changeFlagWindow)
                {
                    device.ResetChangeFlagDiagnosticCounts();
                }
            }
        }

        #endregion

        #region Nested types

        private class FlagCount
        {
            public FlagCount(string flagName)
            {
                FlagName = flagName;
            }

            public string FlagName { get; }

            public uint Count { get; set; }
        }
        #endregion
    }
}
