/*
 * Extension methods that reconcile a device's audio channel drivers with its routing channels.
 * UncheckDockingPane pairs a selected range of routing channels, in order, with
 * RoutingMappedChannels. It detaches drivers left without a pair, attaches drivers whose pairing
 * changed, and refreshes every driver's name and label. It then updates the connected state of
 * each affected NetIO and returns the drivers it changed. DeleteImage clears every routing channel
 * and returns the drivers that had one.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    internal static class DanteDeviceIORoutingExtensions
    {
        public static List<DanteDeviceIO> UncheckDockingPane<TRoutingChannel>(this IProvidesAudioChannelDrivers audioChannelDriversProvider, DeviceChannels<TRoutingChannel> routingChannels, PRIRORA.DraneNo.RangeSpecifier danteChannelRangeSpecifier) where TRoutingChannel : DanteFacade.Routing.Channel
        {
            PriroraAssert.Assert(danteChannelRangeSpecifier != null, "danteChannelRangeSpecifier != null");
            PriroraAssert.Assert(routingChannels != null, "routingChannels != null");
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");

            TRoutingChannel[] selectedRoutingChannels = danteChannelRangeSpecifier.SelectRange(routingChannels.AllChannels).ToArray();


            // Zip stops at the shorter sequence, so 8 selected channels and 6 mapped drivers give
            // 6 pairs and the last 2 channels stay unused. ToDictionary throws if one driver
            // appears twice in RoutingMappedChannels.
            Dictionary<DanteDeviceIO, TRoutingChannel> assignments =
                selectedRoutingChannels
                    .Zip(audioChannelDriversProvider.RoutingMappedChannels,
                        (routingChannel, channelDriver) => new { routingChannel, channelDriver })
                    .ToDictionary(pair => pair.channelDriver, pair => pair.routingChannel);


            var changedChannelDrivers = new List<DanteDeviceIO>();
            // Every driver in AllChannels without a pair is cleared and reported as changed, even
            // when it had no routing channel already.
            foreach (DanteDeviceIO unassignedChannelDriver in audioChannelDriversProvider.AllChannels.Where(o => !assignments.ContainsKey(o)))
            {
                unassignedChannelDriver.RoutingChannel = null;

                var netComponent = unassignedChannelDriver.NetComponents.FirstOrDefault();
                if (netComponent != null) netComponent.IsConnected = false;

                if (unassignedChannelDriver is INamed namedObj) namedObj.UnregisterForLabelChanges();

                changedChannelDrivers.Add(unassignedChannelDriver);
            }


            // The cast to object makes this a reference comparison, so a driver already pointing
            // at its assigned channel is skipped and not reported as changed.
            foreach (KeyValuePair<DanteDeviceIO, TRoutingChannel> routingChannelAssignmentPair in assignments.Where(o => (object)o.Key.RoutingChannel != o.Value))
            {
                DanteDeviceIO assignedChannelDriver = routingChannelAssignmentPair.Key;
                assignedChannelDriver.RoutingChannel = routingChannelAssignmentPair.Value;

                var netComponent = assignedChannelDriver.NetComponents.FirstOrDefault();
                if (netComponent != null) netComponent.IsConnected = true;

                if (assignedChannelDriver is INamed namedChannelDriver) namedChannelDriver.RegisterForLabelChanges();

                changedChannelDrivers.Add(assignedChannelDriver);
            }

            // Names and labels are refreshed on every named driver, not only on the changed ones.
            foreach (var namedChannel in audioChannelDriversProvider.AllChannels.OfType<INamed>())
            {
                namedChannel.RefreshName();
                namedChannel.RefreshLabel();
            }


            // Changed drivers can share a NetIO, so grouping by Address handles each NetIO once.
            // It becomes connected only when all its component subdomains are connected, and
            // disconnected only when none are. With components {connected, disconnected} it is
            // left as it was.
            foreach (var netIO in changedChannelDrivers.Select(o => o.NetIO).GroupBy(o => o.Address).Select(o => o.First()))
            {
                if (netIO.SubDomains.OfType<PRIRORA.IONet.Domains.Component>().All(o => o.IsConnected)) netIO.IsConnected = true;
                else if (netIO.SubDomains.OfType<PRIRORA.IONet.Domains.Component>().All(o => !o.IsConnected)) netIO.IsConnected = false;
            }

            return changedChannelDrivers;
        }

        public static List<DanteDeviceIO> DeleteImage(this IProvidesAudioChannelDrivers audioChannelDriversProvider)
        {
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");
            // The routed drivers are collected into a list before any channel is cleared, so the
            // returned list holds exactly the drivers that had a channel.
            var routedChannelDrivers = audioChannelDriversProvider.AllChannels.Where(o => o.RoutingChannel != null).ToList();
            foreach (DanteDeviceIO channelDriver in routedChannelDrivers) channelDriver.RoutingChannel = null;
            return routedChannelDrivers;
        }
    }
}
