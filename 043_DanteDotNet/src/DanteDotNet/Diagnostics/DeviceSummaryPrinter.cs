/*
 * Prints a table of Dante routing devices to the console. One static Tabulator holds all the
 * column definitions: a first array of basic columns (name, online, state, channel counts) and a
 * second array with the remaining columns, and Print passes the devices and the verbose flag to it
 * and writes the result. Yes/no values are rendered with ToYNString. The private helpers read the
 * latest status kept by a device's sample-rate or clocking handler, or its connection on one
 * network, and return null when there is none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal static class DeviceSummaryPrinter
    {
        /// <summary>
        /// Created once and shared by every Print call. Loopback and RTP show "n/s" when the device
        /// does not support them, instead of an enabled flag. "caps. est." stays empty until
        /// capabilities have been queried, and the time uses the current culture. The Build columns
        /// select a handler or connection set first, then hand it to a helper below.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(
            new[]
            {
                new ColumnDefinition<RoutingDevice>("name", device => device.Names),
                new ColumnDefinition<RoutingDevice>("online", device => device.IsOnline.ToYNString()),
                new ColumnDefinition<RoutingDevice>("state", device => device.State),
                new ColumnDefinition<RoutingDevice>("TX", device => device.TxChannelCount),
                new ColumnDefinition<RoutingDevice>("RX", device => device.RxChannelCount)
            },
            new[]
            {
                new ColumnDefinition<RoutingDevice>("DAPI resource ID", device => device.DapiResourceId),
                ColumnDefinition<RoutingDevice>.Build("pri endpoint", device => device.NetworkInterfacesHandler.Connections, connections => GetRemoteEndpoint(connections, NetworkId.Primary)),
                ColumnDefinition<RoutingDevice>.Build("sec endpoint", device => device.NetworkInterfacesHandler.Connections, connections => GetRemoteEndpoint(connections, NetworkId.Secondary)),
                ColumnDefinition<RoutingDevice>.Build("sample rate", device => device.SampleRateHandler, GetCurrentRate),
                new ColumnDefinition<RoutingDevice>("ready", device => device.RoutingReadyHandler.RoutingIsReady.ToYNString()),
                new ColumnDefinition<RoutingDevice>("chans valid", device => device.HasValidChannels.ToYNString()),
                new ColumnDefinition<RoutingDevice>("loopback", device => device.SupportsLoopback ? device.LoopbackIsEnabled.ToYNString() : "n/s"),
                new ColumnDefinition<RoutingDevice>("RTP", device => device.SupportsRtp ? device.RtpIsEnabled.ToYNString() : "n/s"),
                new ColumnDefinition<RoutingDevice>("unlicensed", device => device.Unlicensed.ToYNString()),
                new ColumnDefinition<RoutingDevice>("proto. ver", device => device.ProtocolVersion),
                new ColumnDefinition<RoutingDevice>("opens", device => device.OpenAttemptsCount),
                new ColumnDefinition<RoutingDevice>("caps. est.", device => device.CapabilitiesQueried
                    ? device.CapabilitiesEstablishedTime.ToString(CultureInfo.CurrentCulture)
                    : String.Empty),
                new ColumnDefinition<RoutingDevice>("error", device => device.ErrorCausingErrorStateAsString),
                new ColumnDefinition<RoutingDevice>("error action", device => device.ActionDuringErrorAsString),
                ColumnDefinition<RoutingDevice>.Build("pref. master", device => device.ClockingStatusHandler, GetPreferredMaster),
                ColumnDefinition<RoutingDevice>.Build("sync to ext.", device => device.ClockingStatusHandler, GetClockSource)
            }
        );

        private static Object GetCurrentRate(DeviceSampleRateHandler handler)
        {
            // LatestStatus may be null before any status arrives; the null-conditional then yields
            // a null cell instead of throwing.
            DeviceSampleRateStatus status = handler.LatestStatus;
            return status?.CurrentRate;
        }

        private static Object GetPreferredMaster(DeviceClockingStatusHandler handler)
        {
            // Same null handling as GetCurrentRate, applied to the clocking status.
            ClockingStatus status = handler.LatestStatus;
            return status?.PreferredMaster;
        }

        private static Object GetClockSource(DeviceClockingStatusHandler handler)
        {
            ClockingStatus status = handler.LatestStatus;
            return status?.ClockSource;
        }

        private static Object GetRemoteEndpoint(PerNetworkResources<DeviceConnection> connections, NetworkId network)
        {
            // Checked first so the indexer is only used for a network the collection reports
            // having.
            if (!connections.HasResourceForNetwork(network))
            {
                return null;
            }

            DeviceConnection connection = connections[network];
            // A missing network, a null connection or an unset endpoint all give a null cell.
            return connection?.RemoteEndpoint;
        }

        public static void Print(IEnumerable<RoutingDevice> devices, Boolean verbose)
        {
            // The whole table is built as one string and written with a single WriteLine.
            Console.WriteLine(DeviceSummaryPrinter.tabulator.Tabulate(devices, verbose));
        }
    }
}
