/*
 * Turns the network components of a Dante device's channel drivers into static origin streams on
 * the device's Dante terminal, one stream for each component.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Routing.Construction
{
    public static class StaticOriginStreamsBuilder
    {
        public static Stream[] BuildOriginStreamsForChannelRange(DanteDeviceDriver danteDeviceDriver,
            IEnumerable<DanteDeviceIO> channelDrivers, Signals streamedSignals)
        {
            PriroraAssert.Assert(danteDeviceDriver != null, "BuildOriginStreamsForChannelRange: danteDeviceDriver is null");
            PriroraAssert.Assert(channelDrivers != null, "BuildOriginStreamsForChannelRange: channelDrivers is null");

            uint startingOffset = danteDeviceDriver.DanteChannelRanges.TxChannels.StartingOffset;
            Terminal terminal = DanteConnectionFactory.BuildDanteTerminal(danteDeviceDriver);

            // Components are flattened across all drivers in order and numbered from one past the
            // transmit starting offset, and the index does not restart for each driver. With
            // offset 8 and two drivers of two components each, the channels are 9, 10, 11 and 12.
            return
                channelDrivers.SelectMany(channelDriver => channelDriver.NetComponents)
                    .Select(component => component.Address)
                    .Select((address, index) => new TerminalSpecifier(terminal,
                        (short) (startingOffset + index + 1), DanteCommunicationsProtocol.Instance, address))
                    .Select(terminalSpecifier =>
                        (Stream) new OriginStream(NetManager.Instance.LocalId, streamedSignals, terminalSpecifier))
                    .ToArray();
        }
    }
}
