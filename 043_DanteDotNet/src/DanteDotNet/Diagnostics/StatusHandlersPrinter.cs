/*
 * Prints a console table with one row per routing device, showing how far each device's status
 * handlers have got. The fixed columns show the name, state, online flag and an overall completion
 * flag. One further column is built for each entry in a header-to-handler-type map. Each of these
 * cells shows whether the device's matching handler has received status, plus its query attempt
 * count.
 */
namespace DanteDotNet.Diagnostics {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DanteFacade.Routing;

    using PRIRORA.CmdInterp.OutputFormatting;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;
    using PRIRORA.DanteDotNet.Routing;

    internal static class StatusHandlersPrinter
    {
        /// <summary>
        /// Maps column headers to handler types. Keys and Values of one Dictionary enumerate in
        /// matching order, so the same index gives a header and its type.
        /// </summary>
        private static readonly Dictionary<string, Type> statusHandlerTypes = new Dictionary<string, Type>(){{"Network Int", typeof(DeviceNetworkInterfacesHandler)},
{"Manufacturer Ver", typeof(DeviceManufacturerVersionsHandler)}, {"Routing Ready", typeof(DeviceRoutingReadyHandler)}, {"Sample Rate", typeof(DeviceSampleRateHandler)}, {"Switch Vlan", typeof(DeviceSwitchVlanConfigHandler)}};

        public static void SplitFunction(IEnumerable<RoutingDevice> devices, bool tableOption)
        {
            Console.WriteLine("Displaying Status Handler states for each device...");
            Console.WriteLine();
            Console.WriteLine($"'{true.ToCheckMarkString()}' = Has successfully received status.");
            Console.WriteLine("(##) = Number of query attempts.");
            Console.WriteLine();

            var handlerColumns = new List<ColumnDefinition<RoutingDevice>>();
            for (var index = 0; index < statusHandlerTypes.Count; index++)
            {
                // The loop variable is copied because every lambda would otherwise share the
                // single for-loop variable. Once the loop ends, each one would read index equal to
                // Count, and ElementAt would throw.
                var handlerIndex = index;
                handlerColumns.Add(new ColumnDefinition<RoutingDevice>(statusHandlerTypes.Keys.ElementAt(handlerIndex), device =>
                {
                    var handlerType = statusHandlerTypes.Values.ElementAt(handlerIndex);
                    // Picks the first handler that is an instance of the column's type. For index
                    // 3 that is a DeviceSampleRateHandler, and the cell reads like "✓ (2)". A
                    // device with no matching handler gets an empty cell.
                    var handler = device.StatusHandlers.FirstOrDefault(statusHandler => handlerType.IsInstanceOfType(statusHandler));
                    return handler != null ? $"{handler.HasReceivedStatus.ToCheckMarkString()} ({handler.StatusQueryAttempts})" : "";
                }));
            }

            // A null IsOnline is shown as not online. "complete" uses All, so a device with no
            // status handlers counts as complete. tableOption is passed straight to Tabulate.
            Console.WriteLine(new Tabulator<RoutingDevice>(new[] { new ColumnDefinition<RoutingDevice>("name", device => device.Names), new ColumnDefinition<RoutingDevice>("state", device => device.State), new ColumnDefinition<RoutingDevice>("online", device => device.IsOnline.GetValueOrDefault().ToCheckMarkString()), new ColumnDefinition<RoutingDevice>("complete", device => device.StatusHandlers.All(handler => handler.HasReceivedStatus).ToCheckMarkString()) }, handlerColumns.ToArray()).Tabulate(devices, tableOption));
        }
    }
}
