/*
 * Renders a console status table of routing devices from one static Tabulator whose columns read
 * each device's state, network connections, sample rate and clocking status. The table is built
 * once in a static field, and CopyActivity hands it the device sequence and the verbose flag, then
 * writes the single string it returns. The private helpers act as column value functions. They
 * return null when the underlying status or connection is absent, so such a cell gets a null value
 * instead of dereferencing a missing object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Prints a status table of routing devices to the console.
    /// </summary>
    internal static class BookmarkLayoutPluginEventArgs
    {
        #region Constants

        /// <summary>
        /// Two column arrays are passed: the first holds name, online, state and the TX and RX
        /// channel counts, and the second holds the detail columns. Columns made with Build first
        /// select a sub-object of the device, such as its connections or a handler, and then apply
        /// a helper to it. Loopback and RTP show "n/s" when unsupported. The "caps. est." column
        /// stays empty until capabilities have been queried.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> deviceTable = new Tabulator<RoutingDevice>(
            new ColumnDefinition<RoutingDevice>[]
            {
                new ColumnDefinition<RoutingDevice>("name", d => d.Names),
                new ColumnDefinition<RoutingDevice>("online",
                    d => d.IsOnline.ToYNString()),
                new ColumnDefinition<RoutingDevice>("state", d => d.State),
                new ColumnDefinition<RoutingDevice>("TX", d => d.TxChannelCount),
                new ColumnDefinition<RoutingDevice>("RX", d => d.RxChannelCount)
            },
            new ColumnDefinition<RoutingDevice>[]
            {
                new ColumnDefinition<RoutingDevice>("DAPI resource ID", d => d.DapiResourceId),
                ColumnDefinition<RoutingDevice>.Build("pri IP address",
                    d => d.NetworkInterfacesHandler.Connections,
                    c => GetIpAddress(c, NetworkId.Primary), null),
                ColumnDefinition<RoutingDevice>.Build("sec IP address",
                    d => d.NetworkInterfacesHandler.Connections,
                    c => GetIpAddress(c, NetworkId.Secondary), null),
                ColumnDefinition<RoutingDevice>.Build("sample rate",
                    d => d.SampleRateHandler, GetCurrentRate, null),
                new ColumnDefinition<RoutingDevice>("ready",
                    d => d.RoutingReadyHandler.RoutingIsReady.ToYNString()),
                new ColumnDefinition<RoutingDevice>("chans valid",
                    d => d.HasValidChannels.ToYNString()),
                new ColumnDefinition<RoutingDevice>("loopback",
                    d => !d.SupportsLoopback ? "n/s" : d.LoopbackIsEnabled.ToYNString()),
                new ColumnDefinition<RoutingDevice>("RTP",
                    d => !d.SupportsRtp ? "n/s" : d.RtpIsEnabled.ToYNString()),
                new ColumnDefinition<RoutingDevice>("unlicensed",
                    d => d.Unlicensed.ToYNString()),
                new ColumnDefinition<RoutingDevice>("proto. ver", d => d.ProtocolVersion),
                new ColumnDefinition<RoutingDevice>("opens", d => d.OpenAttemptsCount),
                new ColumnDefinition<RoutingDevice>("caps. est.",
                    d => !d.CapabilitiesQueried
                        ? string.Empty
                        : d.CapabilitiesEstablishedTime.ToString(CultureInfo.CurrentCulture)),
                new ColumnDefinition<RoutingDevice>("error", d => d.ErrorCausingErrorStateAsString),
                new ColumnDefinition<RoutingDevice>("error action", d => d.ActionDuringErrorAsString),
                ColumnDefinition<RoutingDevice>.Build("pref. master",
                    d => d.ClockingStatusHandler, GetPreferredMaster, null),
                ColumnDefinition<RoutingDevice>.Build("sync to ext.",
                    d => d.ClockingStatusHandler, GetClockSource, null)
            });

        #endregion

        #region Methods

        /// <summary>
        /// Reads the current rate from the handler's latest status; the null-conditional yields
        /// null while no status has arrived yet.
        /// </summary>
        private static object GetCurrentRate(DeviceSampleRateHandler handler)
        {
            return handler.LatestStatus?.CurrentRate;
        }

        /// <summary>
        /// Follows the same pattern for the clocking handler: null until a clocking status exists,
        /// otherwise its preferred master value.
        /// </summary>
        private static object GetPreferredMaster(DeviceClockingStatusHandler handler)
        {
            return handler.LatestStatus?.PreferredMaster;
        }

        /// <summary>
        /// Supplies the "sync to ext." column from the latest clocking status's clock source, or
        /// null while there is no status.
        /// </summary>
        private static object GetClockSource(DeviceClockingStatusHandler handler)
        {
            return handler.LatestStatus?.ClockSource;
        }

        /// <summary>
        /// Called once per network by the pri and sec IP address columns. The presence check comes
        /// first, so a device with no secondary network, for example, gives null instead of
        /// indexing a missing entry. A null connection in a present slot also gives null.
        /// </summary>
        private static object GetIpAddress(PerNetworkResources<DeviceConnection> connections, NetworkId network)
        {
            if (!connections.HasResourceForNetwork(network))
            {
                return null;
            }

            return connections[network]?.RemoteInterfaceStatus.IpAddress;
        }
        
        
        /// <summary>
        /// Writes the whole table with one Console.WriteLine call and passes verbose unchanged to
        /// Tabulate.
        /// </summary>
        public static void CopyActivity(IEnumerable<RoutingDevice> devices, bool verbose)
        {
            Console.WriteLine(deviceTable.Tabulate(devices, verbose));
        }

        #endregion
    }
}
