using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Threading;
using DanteApi;
using DanteRouting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DraneNo;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;
using static PRIRORA.DanteRouting.Tests.DanteNet;

namespace PRIRORA.DanteRouting.Tests
{
    public class DanteRoutingTests
    {
        private sealed class Suppressor : ISuppressesDanteSubscriptionModification
        {
            private readonly bool suppressed;
            public Suppressor(bool suppressed) { this.suppressed = suppressed; }
            public bool IsDanteSubscriptionModificationSuppressed() => suppressed;
        }

        private static (SimDevice rxSim, TxSource source, Component sourceAt, RxDest dest, Component destAt) TwoDevices(string name, params string[] txChannels)
        {
            var txSim = new SimDevice { Name = name + "-tx" };
            foreach (var channel in txChannels) txSim.AddTxChannel(channel);
            var rxSim = new SimDevice { Name = name + "-rx" };
            rxSim.AddRxChannel("In 1");
            RoutingDevice tx = Open(txSim);
            RoutingDevice rx = Open(rxSim);
            var source = new TxSource(tx.DeviceTxChannels.GetChannelByName(txChannels[0]));
            var dest = new RxDest(rx.DeviceRxChannels.GetChannelByName("In 1"));
            return (rxSim, source, RegisterSource(source, name + " source"), dest, RegisterDest(dest, name + " dest"));
        }

        // Unrouting a dest from a source that does not feed it leaves its subscription alone;
        // unrouting it from its own source clears the channel on the device. While subscribed, the
        // dest maps back to the addresses of its route.
        [Fact]
        public void UnroutingClearsOnlyASubscriptionToThatSource()
        {
            var (rxSim, first, firstAt, dest, destAt) = TwoDevices("un", "Out 1", "Out 2");
            var second = new TxSource(first.TxChannel.HostDevice.DeviceTxChannels.GetChannelByName("Out 2"));
            var secondAt = RegisterSource(second, "un second source");

            Assert.Equal(Result.Ok, DanteAudioSignalRouter.RouteSourceToDest(firstAt.Address, destAt.Address));
            Assert.True(Until(() => dest.RxChannel.SubscriptionName == "Out 1@un-tx"));
            Assert.Equal(Result.RouteConfigureInProgress, dest.GetAddressesEquivalentToSubscription(new TraceSource("test"), out var source, out var destination));
            Assert.Equal(firstAt.Address, source);
            Assert.Equal(destAt.Address, destination);

            Assert.Equal(Result.Ok, DanteAudioSignalRouter.UnrouteSourceFromDest(secondAt.Address, destAt.Address));
            Thread.Sleep(300);
            Assert.Equal("Out 1", rxSim.Rx[0].SubscribedChannel);

            Assert.Equal(Result.Ok, DanteAudioSignalRouter.UnrouteSourceFromDest(firstAt.Address, destAt.Address));
            Assert.True(Until(() => rxSim.Rx[0].SubscribedChannel == null));
        }

        // An address that no registry knows is refused as an unknown source or dest; a route asked
        // for while subscription changes are suppressed reports Ok but reaches no device.
        [Fact]
        public void UnknownAddressesAreRefusedAndSuppressedRoutesNotSent()
        {
            var (rxSim, _, sourceAt, _, destAt) = TwoDevices("un2", "Out 1");
            var nothing = Publish("un2 nothing", IoStyle.Output).Address;

            Assert.Equal(Result.UnknownSource, DanteAudioSignalRouter.RouteSourceToDest(nothing, destAt.Address));
            Assert.Equal(Result.UnknownDestination, DanteAudioSignalRouter.RouteSourceToDest(sourceAt.Address, nothing));

            DanteSubscriptionModificationSuppressor.RegisterDanteSubscriptionModificationSuppressor(new Suppressor(true));
            try
            {
                Assert.Equal(Result.Ok, DanteAudioSignalRouter.RouteSourceToDest(sourceAt.Address, destAt.Address));
                Thread.Sleep(300);
                Assert.Null(rxSim.Rx[0].SubscribedChannel);
            }
            finally
            {
                DanteSubscriptionModificationSuppressor.RegisterDanteSubscriptionModificationSuppressor(new Suppressor(false));
            }
        }

        // The audio streamer routes the Dante source assigned to a through stream's transmit slot
        // to the dest of the terminal stream it feeds; a through-to-through hop and a stream of
        // another signal are refused.
        [Fact]
        public void StreamerRoutesTheSourceAtAThroughSlotAndRefusesWhatItCannotCarry()
        {
            var (rxSim, source, sourceAt, _, destAt) = TwoDevices("st", "Out 1");
            var streamer = (IStreamsSignalTypes)new CompositionContainer(new AssemblyCatalog(typeof(DanteAudioSignalStreamer).Assembly))
                .GetExportedValue<DanteAudioSignalStreamer>();
            HostID local = NetManager.Instance.LocalId;
            var protocol = DanteCommunicationsProtocol.Instance;
            var txTerminal = new Terminal(local, 7);
            DanteAudioSlotAssignmentRegistry.Sources.RegisterIncrementalAssignmentsAtTerminal(txTerminal, new IDanteAudioSource[] { source }, 3u);
            var through = new ThroughStream(local, Signals.Audio, new TerminalSpecifier(new Terminal(local, 8), 1, protocol, sourceAt.Address),
                new TerminalSpecifier(txTerminal, 3, protocol, sourceAt.Address));
            var terminal = new TerminalStream(local, Signals.Audio, new TerminalSpecifier(new Terminal(destAt.Address.HostID, 1), 1, protocol, destAt.Address));

            Assert.Equal(Result.Ok, streamer.ConfigureThroughToTerminal(StateChange.Start, through, terminal));
            Assert.True(Until(() => rxSim.Rx[0].SubscribedChannel == "Out 1" && rxSim.Rx[0].SubscribedDevice == "st-tx"));

            Assert.Equal(Result.ErrInternalErrorConfiguringRoute, streamer.ConfigureThroughToThrough(StateChange.Start, through, through));
            var metering = new OriginStream(local, Signals.Metering, new TerminalSpecifier(txTerminal, 1, protocol, sourceAt.Address));
            Assert.Equal(Result.ErrInternalErrorConfiguringRoute, streamer.ConfigureOriginToTerminal(StateChange.Start, metering, terminal));
        }
    }
}
