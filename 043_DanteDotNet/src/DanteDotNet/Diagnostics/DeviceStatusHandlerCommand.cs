/*
 * Prints a console table showing how far each routing device's status handlers have got. The
 * static map of heading to handler type drives one extra column per entry. Each cell finds the
 * device's first status handler that is an instance of that type, then shows whether status
 * arrived and how many queries were made. Four fixed columns (name, state, online, complete) come
 * before these, and a Tabulator renders one row per device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal static class DeviceStatusHandlerCommand
    {
        /// <summary>
        /// Each entry becomes one column: the key is its heading and the type is matched with
        /// IsInstanceOfType, so a handler deriving from the listed type also fills the cell.
        /// </summary>
        private static readonly Dictionary<string, Type> statusHandlerNamesAndTypes =
            new Dictionary<string, Type>
            {
                { "Network Int", typeof(PRIRORA.DanteDotNet.Routing.DeviceNetworkInterfacesHandler) },
                { "Manufacturer Ver", typeof(PRIRORA.DanteDotNet.Routing.DeviceManufacturerVersionsHandler) },
                { "Routing Ready", typeof(PRIRORA.DanteDotNet.Routing.DeviceRoutingReadyHandler) },
                { "Sample Rate", typeof(PRIRORA.DanteDotNet.Routing.DeviceSampleRateHandler) },
                { "Switch Vlan", typeof(PRIRORA.DanteDotNet.Routing.DeviceSwitchVlanConfigHandler) }
            };

        public static void PrintStatusHandlerInformation(IEnumerable<RoutingDevice> devices, bool altChars)
        {
            Console.WriteLine("Displaying Status Handler states for each device...");
            Console.WriteLine();
            Console.WriteLine("'" + OutputFormattingExtensions.ToCheckMarkString(true) + "' = Has successfully received status.");
            Console.WriteLine("(##) = Number of query attempts.");
            Console.WriteLine();

            List<ColumnDefinition<RoutingDevice>> cols = new List<ColumnDefinition<RoutingDevice>>();

            for (int i = 0; i < statusHandlerNamesAndTypes.Count; ++i)
            {
                // The cell lambda runs later, inside Tabulate. Capturing the shared loop variable
                // i would make every column see its final value (Count), and ElementAt would then
                // throw. The copy pins each column to its own entry.
                int idx = i;
                cols.Add
                (
                    new ColumnDefinition<RoutingDevice>
                    (
                        statusHandlerNamesAndTypes.Keys.ElementAt(i),
                        d =>
                        {
                            Type statusHandlerType = statusHandlerNamesAndTypes.Values.ElementAt(idx);

                            var statusHandler = d.StatusHandlers.FirstOrDefault
                            (sh =>
                                statusHandlerType.IsInstanceOfType(sh)
                            );

                            // A device with no handler of this type gets an empty cell. Otherwise
                            // the cell holds the received mark followed by the attempt count, e.g.
                            // the check-mark string then " (3)" after three queries.
                            if (statusHandler != null)
                                return statusHandler.HasReceivedStatus.ToCheckMarkString() + " (" + statusHandler.StatusQueryAttempts + ")";
                            return "";
                        }
                    )
                );
            }

            // The "online" column treats an unknown (null) IsOnline as false. "complete" uses All,
            // so a device with no status handlers at all shows as complete.
            var tabulator =
                new Tabulator<PRIRORA.DanteDotNet.Routing.RoutingDevice>
                (
                    new[]
                    {
                        new ColumnDefinition<RoutingDevice>("name", d => d.Names),
                        new ColumnDefinition<RoutingDevice>("state", d => d.State),
                        new ColumnDefinition<RoutingDevice>("online", d => d.IsOnline.GetValueOrDefault().ToCheckMarkString()),
                        new ColumnDefinition<RoutingDevice>("complete", d => d.StatusHandlers.All(sh => sh.HasReceivedStatus).ToCheckMarkString())
                    }.Concat(cols).ToArray(),
                    new ColumnDefinition<RoutingDevice>[0]
                )
            ;
            Console.WriteLine(tabulator.Tabulate(devices, altChars));
        }
    }
}
