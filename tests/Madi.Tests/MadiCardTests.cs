using System;
using System.Linq;
using System.Reflection;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace PRIRORA.Madi.Tests
{
    [Collection("Madi")]
    public class MadiCardTests
    {
        private readonly MadiFixture fixture;

        public MadiCardTests(MadiFixture fixture)
        {
            this.fixture = fixture;
        }

        private Terminal LocalTerminal(int device) => new Terminal(fixture.Host.HostID, (short)(LocalHostMadiConnectionFactory.IndexOffsetForMadi + device));

        // A MADI buffer card makes one independent port per connector, each named after its card
        // (or its card group), and the DSP IO configurer registers each port's DSP inputs and
        // outputs, slot by slot, at the port's local MADI receive and transmit terminals.
        [Fact]
        public void AMadiBufferCardMakesItsPortsAndRegistersTheirDspSlots()
        {
            var connectors = MadiFixture.Connectors(20, 21, 22, 23);
            var card = new MadiBufferCardDriver(1, connectors) { Name = "MADI 2" };

            var ports = card.PrimaryMadiPortDrivers.ToArray();
            Assert.Equal(new[] { 0, 1, 2, 3 }, ports.Select(port => port.IndexOnHost));
            Assert.All(ports, port => Assert.Equal(RedundancyScheme.NotSupported, port.Redundancy.Scheme));
            Assert.Equal(AssignerRegularity.BulkIO, ports[2].Regularity);

            ports[2].AssociateWithHost = true;
            Assert.Equal("MADI 2 Port 3", ports[2].Name);
            // The second card of group A numbers its ports on from 5.
            ports[2].AssociateWithGroup = true;
            Assert.Equal("A Port 7", ports[2].Name);

            fixture.Container.GetExportedValue<LocalDspIOConfigurer>().ConfigureDspIOAtPorts(ports);

            var connector = connectors[2];
            Assert.Same(connector.AllRoutableInputs[5], DspAudioSlotAssignmentRegistry.Sources.GetAssignment(new TerminalSlot(LocalTerminal(connector.RxIndex), 5)));
            Assert.Same(connector.AllRoutableOutputs[5], DspAudioSlotAssignmentRegistry.Dests.GetAssignment(new TerminalSlot(LocalTerminal(connector.TxIndex), 5)));
            Assert.Null(DspAudioSlotAssignmentRegistry.Sources.GetAssignment(new TerminalSlot(LocalTerminal(connector.TxIndex), 5)));
        }

        // Grouped names: cards 1 and 2 form group A, cards 3 and 4 group B; the second card of a
        // group numbers its ports after the first card's four. Without a card name a port is "Port n".
        [Fact]
        public void GroupedPortsAreNamedByCardPair()
        {
            var first = new MadiBufferCardDriver(0, MadiFixture.Connectors(30));
            var fourth = new MadiBufferCardDriver(3, MadiFixture.Connectors(31));
            var firstPort = first.PrimaryMadiPortDrivers.Single();
            var fourthPort = fourth.PrimaryMadiPortDrivers.Single();

            firstPort.AssociateWithHost = true;
            Assert.Equal("Port 1", firstPort.NameWithinHost);

            firstPort.AssociateWithGroup = true;
            fourthPort.AssociateWithGroup = true;
            Assert.Equal("A Port 1", firstPort.NameWithinHost);
            Assert.Equal("B Port 5", fourthPort.NameWithinHost);
        }

        // Sync sources are the fitted ports, numbered from 1 by their index in the range; a port
        // that is fitted or unfitted tells the listeners.
        [Fact]
        public void SyncSourcesAreTheFittedPorts()
        {
            var card = new MadiBufferCardDriver(2, MadiFixture.Connectors(40, 41, 42));
            var ports = card.MadiPorts.ToArray();
            for (var i = 0; i < ports.Length; i++)
            {
                ports[i].IndexInRange = i;
            }
            var monitor = new MadiSyncSourcesMonitor(ports);
            var changes = 0;
            monitor.ResourceAvailabilityChanged += (sender, args) => changes++;

            card.IsFitted = true;
            ports[1].IsFitted = false;

            Assert.Equal(new[] { 1, 3 }, monitor.AvailableResources);
            Assert.Equal(4, changes);
        }

        // A MADI stream carries 64 audio channels up to 48 kHz and 32 up to 96 kHz; above that none.
        [Fact]
        public void AudioChannelCountFollowsTheSampleRate()
        {
            var protocol = MadiCommunicationsProtocol.Instance;
            Assert.Equal(64, protocol.GetChannelCount(48000, Signals.Audio));
            Assert.Equal(32, protocol.GetChannelCount(48001, Signals.Audio));
            Assert.Equal(32, protocol.GetChannelCount(96000, Signals.Audio));
            Assert.Equal(0, protocol.GetChannelCount(192000, Signals.Audio));
            Assert.Equal(32, protocol.GetChannelCount(192000, Signals.Clock));
            Assert.Equal(0, protocol.GetChannelCount(48000, Signals.Midi));
        }

        private static StreamingResourceSpecification Specification(StreamingNode node, Signals signal, Connection connection) =>
            (StreamingResourceSpecification)Activator.CreateInstance(typeof(StreamingResourceSpecification),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { node, signal, connection }, null);

        // An audio stream takes the lowest slot that no stream of the node uses on the same
        // transmit port; a clock stream always takes slot 1. Slots in use are unknown on a
        // connection of no direction, so nothing is allocated; a specification already holding a
        // slot, a signal MADI does not carry and through streams are refused.
        [Fact]
        public void AllocatesTheLowestFreeSlotOnTheTransmitPort()
        {
            var node = fixture.Container.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(fixture.Host);
            var allocator = fixture.Container.GetExportedValue<StreamingResourceAllocatorRegistry>().GetResourceAllocator(MadiCommunicationsProtocol.Instance);
            Assert.IsType<MadiStreamingResourcesAllocator>(allocator);

            var protocol = MadiCommunicationsProtocol.Instance;
            var remote = new Terminal(new HostID(0x7777), 100);
            var tx = protocol.BuildConnection(new ConnectionID(LocalTerminal(50), remote, SignalFlows.Tx));
            Assert.Equal(NetworkStatus.Online, tx.NetStatus);
            var source = new Address(fixture.Host.HostID);
            node.AddStaticStreams(
                new OriginStream(fixture.Host.HostID, Signals.Audio, new TerminalSpecifier(LocalTerminal(50), 0, protocol, source)),
                new OriginStream(fixture.Host.HostID, Signals.Audio, new TerminalSpecifier(LocalTerminal(50), 1, protocol, source)),
                new OriginStream(fixture.Host.HostID, Signals.Audio, new TerminalSpecifier(LocalTerminal(52), 2, protocol, source)));

            var audio = Specification(node, Signals.Audio, tx);
            Assert.True(allocator.AllocateForOriginStream(audio, source));
            Assert.Equal(2, audio.Slot);

            var clock = Specification(node, Signals.Clock, tx);
            Assert.True(allocator.AllocateForOriginStream(clock, source));
            Assert.Equal(1, clock.Slot);

            var neither = Specification(node, Signals.Audio, protocol.BuildConnection(new ConnectionID(LocalTerminal(50), remote, SignalFlows.Neither)));
            Assert.False(allocator.AllocateForOriginStream(neither, source));
            Assert.False(neither.SlotHasBeenAllocated);

            Assert.Throws<ArgumentException>(() => allocator.AllocateForOriginStream(audio, source));
            Assert.Throws<NotSupportedException>(() => allocator.AllocateForOriginStream(Specification(node, Signals.Midi, tx), source));
            Assert.Throws<NotSupportedException>(() => allocator.AllocateForThroughStream(Specification(node, Signals.Audio, tx), null));
        }

        // With all 64 audio slots of the transmit port in use, no slot is left to allocate.
        [Fact]
        public void AllocatesNoSlotOnAFullTransmitPort()
        {
            var node = fixture.Container.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(fixture.Host);
            var allocator = fixture.Container.GetExportedValue<StreamingResourceAllocatorRegistry>().GetResourceAllocator(MadiCommunicationsProtocol.Instance);
            var protocol = MadiCommunicationsProtocol.Instance;
            var tx = protocol.BuildConnection(new ConnectionID(LocalTerminal(54), new Terminal(new HostID(0x7778), 100), SignalFlows.Tx));
            var source = new Address(fixture.Host.HostID);
            node.AddStaticStreams(Enumerable.Range(0, 64).Select(slot =>
                new OriginStream(fixture.Host.HostID, Signals.Audio, new TerminalSpecifier(LocalTerminal(54), (short)slot, protocol, source))).ToArray());

            var audio = Specification(node, Signals.Audio, tx);
            Assert.False(allocator.AllocateForOriginStream(audio, source));
            Assert.False(audio.SlotHasBeenAllocated);
        }

        // The server's bootstrap makes generic MADI devices known by their classification; the
        // factory makes no other driver type.
        [Fact]
        public void TheBootstrapRegistersTheGenericMadiDeviceFactory()
        {
            fixture.Container.GetExportedValues<IServerBootstrapComponent>().ToArray();

            var found = DeviceFactoryRegistry.Instance.GetFactoryAndDeviceType(new Classification("Generic MADI", false));
            Assert.Equal(typeof(GenericMadiAudioDeviceDriver), found.Item2);
            Assert.Throws<NotSupportedException>(() => found.Item1.CreateDeviceDriver(typeof(MadiBufferCardDriver), null, 0));
        }
    }
}
