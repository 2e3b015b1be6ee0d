/*
 * Prints, for each routing device, a two-column table of how many times each device change flag
 * has been counted, and can reset those counts afterwards. Print walks every value of the
 * change-flag enum. A per-device FlagCounter turns each value into a FlagCount holding the flag's
 * name and that device's count. The single static tabulator renders the rows, and the reset runs
 * only after the table is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    static class ChangeFlagStatistics
    {
        private static readonly Tabulator<FlagCount> tabulator = new Tabulator<FlagCount>(
                                                                                       new ColumnDefinition<FlagCount>("flag", x => x.FlagName),
                                                                                       new ColumnDefinition<FlagCount>("count", x => x.Count));

        public static void Print(IEnumerable<RoutingDevice> devices, bool verbose, bool resetCounts)
        {
            foreach (RoutingDevice device in devices)
            {
                var counter = new FlagCounter();
                counter.Device = device;

                // Select is lazy, so each device count is read only when Tabulate enumerates the
                // sequence on the next lines, which comes before any reset.
                IEnumerable<FlagCount> flagCounts = Enum.GetValues(typeof(DanteFacade.Routing.DeviceChangeFlag)).Cast<object>().Select(counter.CreateFlagCount);

                Console.WriteLine("Statistics for device : " + device.DebugName);
                Console.WriteLine(tabulator.Tabulate(flagCounts));

                // Resetting after printing means the table shows the counts accumulated up to now,
                // and the next call starts again from zero.
                if (resetCounts)
                {
                    device.ResetChangeFlagDiagnosticCounts();
                }
            }
        }

        private class FlagCount
        {
            private readonly string flagName;
            private uint count;

            public FlagCount(string flagName)
            {
                this.flagName = flagName;
            }

            public string FlagName
            {
                get {
                    return flagName;
                }
            }

            public uint Count
            {
                get { return count; }
                set { count = value; }
            }
        }

        /// <summary>
        /// Keeps the device in a field so that CreateFlagCount can be passed to Select as a
        /// one-argument selector over boxed enum values.
        /// </summary>
        private sealed class FlagCounter
        {
            public RoutingDevice Device;

            public FlagCount CreateFlagCount(object flag)
            {
                // The row name is the enum value's ToString text; the object is cast back to the
                // flag type to ask the device for that flag's count.
                return new FlagCount(flag.ToString()){Count = Device.ChangeFlagCount((DanteFacade.Routing.DeviceChangeFlag) flag)};
            }
        }
    }
}
