using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using DanteApi;
using DraneNo.IODevice.Routing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;

namespace PRIRORA.DraneNo.IODevice.Routing.Tests
{
    public class RoutingTests
    {
        private static RoutingDevice Open(SimDevice sim)
        {
            DanteNetwork.Add(sim);
            RoutingDevice device = DanteAPI.Devices.OpenRemoteDevice(sim.Name);
            Assert.True(Dante.Until(() => device.State == DanteFacade.Routing.DeviceState.Active));
            return device;
        }

        /// <summary>The device's host on the I/O network with one IO of the style and its component.</summary>
        private static Component Publish(string name, IoStyle style)
        {
            var host = new Host(name, new DeviceID(name), new Classification("Dante device"));
            NetManager.Instance.Domains.Register(host);
            var slot = new Slot(new SubHost(host, 1, "Dante"), 1, "Channels", Arrangement.Full);
            var io = new Io(slot, 1, style, name, Signals.Audio, 1);
            var component = new Component(io, 1, "1", Signals.Audio, 1);
            Assert.Empty(NetManager.Instance.Domains.Register(slot.Parent, slot, io, component));
            return component;
        }

        // Two devices come up on the Dante network; their channels get routables, which are
        // registered at their IONet components as the routables registrar does; the audio streamer
        // then starts a stream from one to the other, and the receive channel subscribes to the
        // transmit channel on the device; stopping the stream clears the subscription.
        [Fact]
        public void RouteBetweenTwoDevicesIsMadeAndBroken()
        {
            var routables = new RoutableAudioSourcesAndDestsAutoBuilder();
            routables.OpenSolution();
            var txSim = new SimDevice { Name = "route-tx", DefaultName = "ROUTE-TX", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x51 } };
            txSim.AddTxChannel("Out 1");
            var rxSim = new SimDevice { Name = "route-rx", DefaultName = "ROUTE-RX", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x52 } };
            rxSim.AddRxChannel("In 1");
            RoutingDevice tx = Open(txSim);
            RoutingDevice rx = Open(rxSim);
            Assert.True(Dante.Until(() => routables.ConnectNetwork(tx) && routables.ConnectNetwork(rx)));

            IDanteAudioSource source = routables.ExitOptions(tx.DeviceTxChannels.GetChannelByName("Out 1"));
            IDanteAudioDest dest = routables.ResolveDevice(rx.DeviceRxChannels.GetChannelByName("In 1"));
            Component sourceAt = Publish("route-tx", IoStyle.Output);
            Component destAt = Publish("route-rx", IoStyle.Input);
            DanteIoRegistry.Instance.Sources.RegisterRange(new Dictionary<IDanteAudioSource, Component> { { source, sourceAt } });
            DanteIoRegistry.Instance.Dests.RegisterRange(new Dictionary<IDanteAudioDest, Component> { { dest, destAt } });

            var streamer = (IStreamsSignalTypes)new CompositionContainer(new AssemblyCatalog(typeof(DanteAudioSignalStreamer).Assembly))
                .GetExportedValue<DanteAudioSignalStreamer>();
            var protocol = PRIRORA.DraneNo.DanteCommunicationsProtocol.Instance;
            var origin = new OriginStream(NetManager.Instance.LocalId, Signals.Audio,
                new TerminalSpecifier(sourceAt.Address.HostID.BuildDanteTerminal(), 1, protocol, sourceAt.Address));
            var terminal = new TerminalStream(NetManager.Instance.LocalId, Signals.Audio,
                new TerminalSpecifier(destAt.Address.HostID.BuildDanteTerminal(), 1, protocol, destAt.Address));

            Assert.Equal(Result.Ok, streamer.ConfigureOriginToTerminal(StateChange.Start, origin, terminal));
            Assert.True(Dante.Until(() => rxSim.Rx[0].SubscribedDevice == "route-tx" && rxSim.Rx[0].SubscribedChannel == "Out 1"));
            Assert.True(Dante.Until(() => dest.RxChannel.IsSubscribedTo(source.TxChannel)));

            Assert.Equal(Result.Ok, streamer.ConfigureOriginToTerminal(StateChange.Stop, origin, terminal));
            Assert.True(Dante.Until(() => rxSim.Rx[0].SubscribedChannel == null));
        }
    }
}
