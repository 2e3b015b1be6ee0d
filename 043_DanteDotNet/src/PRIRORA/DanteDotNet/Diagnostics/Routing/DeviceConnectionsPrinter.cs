/*
 * Prints each routing device's network connections as tables. The three Print overloads chain from
 * an array of devices to a single device, then to its connections and finally to the Tabulator.
 * Row values come from each connection's RemoteInterfaceStatus, except the local adapter column,
 * which reads the connection directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DanteFacade.ConMon;

using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;


namespace PRIRORA.DanteDotNet.Diagnostics.Routing {

    public static class DeviceConnectionsPrinter {

        /// <summary>
        /// Columns are split into two groups. IsUp and IsStatic are shown through ToCheckMarkString
        /// rather than as raw booleans.
        /// </summary>
        private static readonly Tabulator<DeviceConnection> tabulator =
            new Tabulator<DeviceConnection>(
                new ColumnDefinition<DeviceConnection>[] {
                    ColumnDefinition<DeviceConnection>.Build(
                        "address",
                        d => d.RemoteInterfaceStatus,
                        ni => ni.IpAddress,
                        null),
                    ColumnDefinition<DeviceConnection>.Build(
                        "up",
                        d => d.RemoteInterfaceStatus,
                        ni => ni.IsUp.ToCheckMarkString(),
                        null),
                    ColumnDefinition<DeviceConnection>.Build(
                        "static",
                        d => d.RemoteInterfaceStatus,
                        ni => ni.IsStatic.ToCheckMarkString(),
                        null)
                },
                new ColumnDefinition<DeviceConnection>[] {
                    ColumnDefinition<DeviceConnection>.Build(
                        "netmask",
                        d => d.RemoteInterfaceStatus,
                        ni => ni.NetMask,
                        null),
                    ColumnDefinition<DeviceConnection>.Build(
                        "gateway",
                        d => d.RemoteInterfaceStatus,
                        ni => ni.Gateway,
                        null),
                    ColumnDefinition<DeviceConnection>.Build(
                        "speed (Mbps)",
                        d => d.RemoteInterfaceStatus,
                        ni => ni.LinkSpeedMbps,
                        null),
                    new ColumnDefinition<DeviceConnection>(
                        name: "local adapter",
                        selectValue: d => d.LocalHostInterfaceName)
                });


        /// <summary>
        /// Innermost overload; the other two overloads end here, and this one writes one table for
        /// any set of connections.
        /// </summary>
        public static void Print(
            IEnumerable<DeviceConnection> deviceConnections,
            bool verbose) {

            Console.WriteLine(tabulator.Tabulate(deviceConnections, verbose));
        }


        /// <summary>
        /// Writes a heading with the device's Names, then tabulates the values of the Connections
        /// pairs, dropping the keys. A device with no connections still gets its heading.
        /// </summary>
        public static void Print(
            RoutingDevice device,
            bool verbose) {

            Console.WriteLine("Connections of \"{0}\":", device.Names);
            Print(device.NetworkInterfacesHandler.Connections.Select(kvp => kvp.Value), verbose);
        }


        /// <summary>
        /// Overload that DevicesCommand calls with its sorted array. Each device gets its own
        /// heading and table, in array order.
        /// </summary>
        public static void Print(
            RoutingDevice[] devices,
            bool verbose) {

            foreach (RoutingDevice device in devices) {
                Print(device, verbose);
            }
        }
    }
}
