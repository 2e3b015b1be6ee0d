/*
 * Synchronises the audio channel drivers of a device with a selected range of Dante routing
 * channels. ListDomain pairs the selected routing channels with the routing-mapped drivers in
 * order. It clears routing on every driver left out of the pairing, assigns routing where the
 * pairing differs from the current one, refreshes names and labels on all named channels, and then
 * recomputes the connected flag of each affected NetIO. It returns the drivers it changed.
 * SplitFunction clears routing on every routed driver and returns those drivers.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Applies Dante routing channels to the audio channel drivers of a device.
    /// </summary>
    internal static class GroupDesignerPaneEditor
    {
        public static List<DanteDeviceIO> ListDomain<TRoutingChannel>(this IProvidesAudioChannelDrivers audioChannelDriversProvider, DeviceChannels<TRoutingChannel> routingChannels, RangeSpecifier danteChannelRangeSpecifier) where TRoutingChannel : DanteFacade.Routing.Channel
        {
            PriroraAssert.Assert(danteChannelRangeSpecifier != null, "danteChannelRangeSpecifier != null");
            PriroraAssert.Assert(routingChannels != null, "routingChannels != null");
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");

            // Materialised once so that Zip enumerates a fixed selection.
            var selectedChannels = danteChannelRangeSpecifier.SelectRange(routingChannels.AllChannels).ToArray();
            // Zip stops at the shorter sequence: with 8 selected channels and 4 routing-mapped
            // drivers, only 4 pairs form. ToDictionary throws if the same driver appears twice.
            var routingByDriver = selectedChannels.Zip(audioChannelDriversProvider.RoutingMappedChannels, (routingChannel, channelDriver) => new XmlFileEditorPaneEditor<TRoutingChannel, DanteDeviceIO>(routingChannel, channelDriver))
                .ToDictionary(pair => pair.channelDriver, pair => pair.routingChannel);

            var changedChannelDrivers = new List<DanteDeviceIO>();

            // Drivers outside the map are cleared and returned even if they were already unrouted,
            // so they appear in the result on every call.
            var unroutedChannelDrivers = audioChannelDriversProvider.AllChannels.Where(driver => !routingByDriver.ContainsKey(driver));
            foreach (var channelDriver in unroutedChannelDrivers)
            {
                channelDriver.RoutingChannel = null;

                var component = channelDriver.NetComponents.FirstOrDefault();
                if (component != null)
                {
                    component.IsConnected = false;
                }

                (channelDriver as INamed)?.UnregisterForLabelChanges();

                changedChannelDrivers.Add(channelDriver);
            }

            // Drivers whose routing channel already equals the paired one are skipped and not
            // returned.
            var changedRoutings = routingByDriver.Where(pair => pair.Key.RoutingChannel != pair.Value);
            foreach (var routing in changedRoutings)
            {
                var channelDriver = routing.Key;

                channelDriver.RoutingChannel = routing.Value;

                var component = channelDriver.NetComponents.FirstOrDefault();
                if (component != null)
                {
                    component.IsConnected = true;
                }

                (channelDriver as INamed)?.RegisterForLabelChanges();

                changedChannelDrivers.Add(channelDriver);
            }

            // Every named channel is refreshed, not only the changed ones.
            var namedChannels = audioChannelDriversProvider.AllChannels.OfType<INamed>();
            foreach (var namedChannel in namedChannels)
            {
                namedChannel.RefreshName();
                namedChannel.RefreshLabel();
            }

            // Keeps one NetIO per NetID, so a NetIO shared by several changed drivers is evaluated
            // once.
            var netIOs = changedChannelDrivers.Select(driver => driver.NetIO).GroupBy(io => io.NetID).Select(group => group.First());
            foreach (var netIO in netIOs)
            {
                // Mixed sub-domains leave IsConnected unchanged; for example, two connected and
                // one disconnected changes nothing. All on an empty set is true, so a NetIO with
                // no sub-domains becomes connected.
                if (netIO.SubDomains.All(domain => domain.IsConnected))
                {
                    netIO.IsConnected = true;
                }
                else if (netIO.SubDomains.All(domain => !domain.IsConnected))
                {
                    netIO.IsConnected = false;
                }
            }

            return changedChannelDrivers;
        }

        public static List<DanteDeviceIO> SplitFunction(this IProvidesAudioChannelDrivers audioChannelDriversProvider)
        {
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");

            // ToList is needed because a lazy filter would see the cleared routing and return
            // nothing.
            var routedChannelDrivers = audioChannelDriversProvider.AllChannels.Where(channelDriver => channelDriver.RoutingChannel != null).ToList();

            foreach (var channelDriver in routedChannelDrivers)
            {
                channelDriver.RoutingChannel = null;
            }

            return routedChannelDrivers;
        }
    }
}
