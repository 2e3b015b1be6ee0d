using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.DualDomainRouting.RouteInhibition;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using Xunit;

namespace PRIRORA.DualDomainRouting.Tests
{
    internal sealed class Channels : ISpecifiesDualDomainChannelsConfiguration
    {
        public Channels(ushort count, ushort offset) { ChannelCount = count; StartingChannelOffset = offset; }
        public ushort ChannelCount { get; }
        public ushort StartingChannelOffset { get; }
    }

    internal sealed class DeviceConfiguration : ISpecifiesDualDomainDevice
    {
        public string DeviceName { get; set; }
        public int TdmPortNumber { get; set; }
        public ISpecifiesDualDomainChannelsConfiguration DualDomainChannelsInputConfiguration { get; set; } = new Channels(2, 0);
        public ISpecifiesDualDomainChannelsConfiguration DualDomainChannelsOutputConfiguration { get; set; } = new Channels(2, 0);
    }

    internal sealed class Configurations : IProvidesDualDomainDevices
    {
        public readonly List<ISpecifiesDualDomainDevice> Devices = new List<ISpecifiesDualDomainDevice>();
        public ISpecifiesDualDomainDevice GetConfigurationAtTdmPortNumber(int tdmPortNumber) => Devices.FirstOrDefault(d => d.TdmPortNumber == tdmPortNumber);
        public ISpecifiesDualDomainDevice GetConfigurationOfDevice(string deviceName) => Devices.FirstOrDefault(d => d.DeviceName == deviceName);
        public event EventHandler ConfigurationChanged { add { } remove { } }
    }

    internal sealed class BridgeChecker : IChecksDetectedDevices
    {
        public bool CheckDevice(DanteDeviceDriver danteDevice) => danteDevice is BridgeDriver;
    }

    internal sealed class BridgeDetector : ConfiguredDeviceDetector
    {
        public BridgeDetector(IProvidesDualDomainDevices devices)
            : base(devices, DanteDevicesHost.Instance, new BridgeChecker()) { }
    }

    internal sealed class BridgeConnections : TdmConnectionsAutoBuilder
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(BridgeConnections));
        public BridgeConnections(ConfiguredDeviceDetector detector, LocalHostTdmConnectionFactory factory) : base(detector, factory) { }
        protected override SeverityTraceSource Trace => trace;
        protected override Terminal GetRemoteTdmTerminal(HostID remoteDeviceHostId) => new Terminal(remoteDeviceHostId, 1);
    }

    internal sealed class BridgeProtocols : ISpecifiesDualDomainProtocols
    {
        public TdmCommunicationsProtocol TdmProtocol => PRIRORA.Blacklight.BlacklightCommunicationsProtocol.Instance;
        public PRIRORA.DraneNo.DanteCommunicationsProtocol DanteProtocol => PRIRORA.DraneNo.DanteCommunicationsProtocol.Instance;
    }

    /// <summary>The bridge's DDR streams, joining its Dante terminal to its TDM terminal (1).</summary>
    internal sealed class BridgeStreams : StaticStreamsProvider
    {
        public BridgeStreams(IProvidesDualDomainDevices devices)
            : base(BridgeClassification.Instance, new StreamsBuilder(new DeskEnvironment(), new BridgeProtocols()), devices) { }
        protected override DeviceTerminalStreamsBuilder BuildDeviceTerminalStreamsBuilder(DanteDeviceDriver driver, ISpecifiesDualDomainDevice configuration) =>
            new DeviceTerminalStreamsBuilder(driver, new Terminal(driver.NetHost.Address.HostID, 1), configuration);
    }

    internal sealed class HostOf : IProvidesHostId
    {
        public HostOf(HostID hostId) { HostId = hostId; }
        public HostID HostId { get; }
        public event EventHandler HostIdChanged { add { } remove { } }
    }

    /// <summary>Reports the addresses it is given as allocated to dual-domain routing (VTL) and has no view on others.</summary>
    internal sealed class Allocated : DualDomainAllocationChecker
    {
        private readonly HashSet<Address> addresses;
        public Allocated(params Address[] addresses) { this.addresses = new HashSet<Address>(addresses); }
        protected override bool TryCheckAddress(Address address, out bool allocated) => allocated = addresses.Contains(address);
    }

    public class DualDomainRoutingTests
    {
        private static Component AddIo(Host host, IoStyle style)
        {
            ushort number = (ushort)(host.SubDomains.Count() + 1);
            var slot = new Slot(new SubHost(host, number, "IO " + number), 1, "Channels", Arrangement.Full);
            var io = new Io(slot, 1, style, style + " " + number, Signals.Audio, 1);
            var component = new Component(io, 1, "1", Signals.Audio, 1);
            Assert.Empty(NetManager.Instance.Domains.Register(slot.Parent, slot, io, component));
            return component;
        }

        private static Host Desk => Ddr.Desk;

        private static Result[] Route(Component source, Component destination) =>
            Ddr.Routing.Value.GetExportedValue<Router>().RoutingServer.MakeRoutes(
                new AddressedRoutesSpecifier(source.Address, destination.Address)
                {
                    Behaviour = new RoutingBehaviour(FailurePolicy.PersistData, ReplaceMode.None),
                });

        private static bool Routed(Component source, Component destination) =>
            RouteDatabase.Instance.GetRoute(source.Address, destination.Address) != null;

        // A Dante device configured for dual-domain routing appears on the Dante network: the
        // detector reports it, and the console's TDM port named in its configuration (port 2, the
        // Blacklight terminal 2) is joined to the device's TDM terminal both ways, the terminals
        // streamed by the DSP. Once the port is configured for another device, this one is no
        // longer configured and its connections go.
        [Fact]
        public void ConfiguredDeviceIsJoinedToItsTdmPortUntilItsConfigurationGoes()
        {
            Assert.NotNull(Ddr.Dante.Value);
            var configurations = new Configurations();
            var configuration = new DeviceConfiguration { DeviceName = "bridge-1", TdmPortNumber = 2 };
            configurations.Devices.Add(configuration);
            var detector = new BridgeDetector(configurations);
            var connections = new BridgeConnections(detector, Ddr.Routing.Value.GetExportedValue<LocalHostBlacklightConnectionFactory>());
            Ddr.Routing.Value.SatisfyImportsOnce(connections);

            Ddr.AddBridge("bridge-1", 0x64);

            var desk = new Terminal(NetManager.Instance.LocalId, 2);
            Assert.True(Ddr.Until(() => detector.ConfiguredDevices.Count == 1));
            DanteDeviceDriver device = detector.ConfiguredDevices.Single();
            Assert.Equal("bridge-1", device.Name);
            var bridge = new Terminal(device.NetHost.Address.HostID, 1);
            Assert.True(Ddr.Until(() => NetManager.Instance.Connections.GetConnection(new ConnectionID(desk, bridge, SignalFlows.Tx)) != null
                                     && NetManager.Instance.Connections.GetConnection(new ConnectionID(bridge, desk, SignalFlows.Tx)) != null));

            Assert.True(Ddr.Until(() => SignalTypeStreamerRegistry.Instance.SignalStreamersByTerminal.ContainsKey(bridge)));

            var moved = new DeviceConfiguration { DeviceName = "bridge-2", TdmPortNumber = 2 };
            configurations.Devices.Clear();
            configurations.Devices.Add(moved);
            detector.HandleDualDomainConfigChanged(moved);

            Assert.False(detector.DeviceIsConfigured(device));
            Assert.DoesNotContain(NetManager.Instance.Connections.AllConnections,
                connection => connection.FromTerminal.Equals(bridge) || connection.ToTerminal.Equals(bridge));
        }

        // A configuration names a block of DDR channels in each direction (skip the offset, take
        // the count); the rest are virtual tie-lines (with an offset, the channels before the
        // block; without one, those after it). Applied to a Dante device's audio, the tie-line
        // channels are labelled (input configuration on its outputs, output configuration on its
        // inputs), the DDR ones are not, and the slot and sub host count as connected.
        [Fact]
        public void ConfigurationLabelsTheTieLineChannelsOfADanteDevice()
        {
            var numbers = Enumerable.Range(1, 10).ToArray();
            Assert.Equal(new[] { 3, 4, 5 }, numbers.SelectDualDomainRoutingChannels(new Channels(3, 2)));
            Assert.Equal(new[] { 1, 2 }, numbers.SelectVirtualTieLinesChannels(new Channels(3, 2)));
            Assert.Equal(new[] { 4, 5, 6, 7, 8, 9, 10 }, numbers.SelectVirtualTieLinesChannels(new Channels(3, 0)));

            var host = new Host("Labelled", new DeviceID("labelled-1"), new Classification("Dante device"));
            var audio = new SubHost(host, 1, "Audio");
            var slot = new Slot(audio, 1, "Channels", Arrangement.Full);
            var outputs = Enumerable.Range(1, 4).Select(n => new Io(slot, (ushort)n, IoStyle.Output, "Out " + n, Signals.Audio, 1)).ToArray();
            var inputs = Enumerable.Range(5, 4).Select(n => new Io(slot, (ushort)n, IoStyle.Input, "In " + n, Signals.Audio, 1)).ToArray();

            host.ApplyDualDomainChannelsConfiguration(new DeviceConfiguration
            {
                DeviceName = "Labelled",
                DualDomainChannelsInputConfiguration = new Channels(2, 0),
                DualDomainChannelsOutputConfiguration = new Channels(1, 2),
            });

            bool[] Labels(IEnumerable<Io> ios) => ios.Select(io => io.Layers.HasFlag(Layers.Layer2)).ToArray();
            Assert.Equal(new[] { false, false, true, true }, Labels(outputs));
            Assert.Equal(new[] { true, true, false, false }, Labels(inputs));
            Assert.True(slot.IsConnected);
            Assert.True(audio.IsConnected);
        }

        // The console's own routes to a Dante device beyond the bridge need the bridge's Dante
        // bandwidth (one channel each way here): the first source is routed, a second source is
        // refused as there is no headroom left, and the first source may still be routed again
        // since it shares its channel (so the second stays refused). A route the console asks for on behalf of another host is
        // not held back.
        [Fact]
        public void LocalDualDomainRoutesAreRefusedOnlyWithoutHeadroom()
        {
            var first = AddIo(Desk, IoStyle.Source);
            var second = AddIo(Desk, IoStyle.Source);
            var destinations = Enumerable.Range(0, 3).Select(n => AddIo(Ddr.Stage, IoStyle.Destination)).ToArray();

            Assert.DoesNotContain(Result.Inhibited, Route(first, destinations[0]));
            Assert.True(Routed(first, destinations[0]));
            Assert.Equal(new[] { Result.Inhibited }, Route(second, destinations[1]));
            Assert.False(Routed(second, destinations[1]));
            Assert.DoesNotContain(Result.Inhibited, Route(first, destinations[2]));
            Assert.True(Routed(first, destinations[2]));
            Assert.Equal(new[] { Result.Inhibited }, Route(second, destinations[1]));

            var server = Ddr.Routing.Value.GetExportedValue<Router>().RoutingServer;
            var onBehalf = new AddressedRoutesSpecifier(second.Address, destinations[1].Address)
            {
                ClientId = Ddr.Stage.HostID,
                Behaviour = new RoutingBehaviour(FailurePolicy.PersistData, ReplaceMode.None),
            };
            Assert.DoesNotContain(Result.Inhibited, server.MakeRoutes(onBehalf));
            server.DropRoutes(RouteDatabase.Instance.GetRoutesToOrFrom(first.Address).Concat(RouteDatabase.Instance.GetRoutesToOrFrom(second.Address)).ToArray());
        }

        // A configured bridge's allocated Dante bandwidth is its DDR streams: once its streaming
        // node registers, the input block (3 channels) counts as Tx and the output block (2) as
        // Rx; until then it reports none.
        [Fact]
        public void DeviceReportsItsDualDomainStreamsAsItsDanteBandwidth()
        {
            Assert.NotNull(Ddr.Dante.Value);
            Ddr.AddBridge("bridge-3", 0x65);
            DanteDeviceDriver driver = null;
            Assert.True(Ddr.Until(() => (driver = DeviceDriverLookup.Instance.GetDeviceDrivers("bridge-3", false).OfType<DanteDeviceDriver>().FirstOrDefault()) != null));
            var configurations = new Configurations();
            configurations.Devices.Add(new DeviceConfiguration { DeviceName = "bridge-3", DualDomainChannelsInputConfiguration = new Channels(3, 0), DualDomainChannelsOutputConfiguration = new Channels(2, 4) });
            var reporter = new DeviceResourcesUsageReporter(new DeviceDualDomainRoutesReporter(new HostOf(driver.NetHost.Address.HostID)),
                Ddr.Routing.Value.GetExportedValue<PRIRORA.DanteRouting.AutoAdjustment.DanteRoutesReinitialiser>());
            Assert.Equal(new BandwidthUsage(0, 0), reporter.Usage.BandwidthUsageByDanteDirection[SignalFlows.Tx]);

            var streams = ((PRIRORA.DraneNo.IODevice.Routing.Construction.IProvidesStaticStreams)new BridgeStreams(configurations)).GetStaticStreams(driver);
            Singleton<RouteStreamer>.Instance.RegisterStreamingNode(Ddr.Routing.Value.GetExportedValue<StaticStreamingNode.Factory>().BuildNode(driver.NetHost, streams));

            Assert.Equal(new BandwidthUsage(0, 3), reporter.Usage.BandwidthUsageByDanteDirection[SignalFlows.Tx]);
            Assert.Equal(new BandwidthUsage(0, 2), reporter.Usage.BandwidthUsageByDanteDirection[SignalFlows.Rx]);
        }

        // A route is refused when either end is allocated to dual-domain routing (a VTL resource)
        // by a registered checker; ends that no checker claims are routed.
        [Fact]
        public void RoutesToResourcesAllocatedForDualDomainAreRefused()
        {
            var source = AddIo(Desk, IoStyle.Source);
            var free = AddIo(Desk, IoStyle.Destination);
            var allocated = AddIo(Desk, IoStyle.Destination);
            DualDomainAllocationChecker.AddAddressChecker(new Allocated(allocated.Address));

            Assert.Equal(new[] { Result.Inhibited }, Route(source, allocated));
            Assert.False(Routed(source, allocated));
            Assert.DoesNotContain(Result.Inhibited, Route(source, free));
            Assert.True(Routed(source, free));
        }

        // Before the console's TDM sample rate changes, its dual-domain routes are dropped; its
        // routes within the console stay.
        [Fact]
        public void DualDomainRoutesAreDroppedBeforeTheTdmSampleRateChanges()
        {
            var remote = AddIo(Ddr.Stage, IoStyle.Source);
            var local = AddIo(Desk, IoStyle.Destination);
            var localSource = AddIo(Desk, IoStyle.Source);
            var localDestination = AddIo(Desk, IoStyle.Destination);
            Route(remote, local);
            Route(localSource, localDestination);
            Assert.True(Routed(remote, local));
            Assert.True(Routed(localSource, localDestination));

            Ddr.Clock.Set(Ddr.Clock.SampleRate == SampleRate.Rate48KHZ ? SampleRate.Rate96KHZ : SampleRate.Rate48KHZ);

            Assert.False(Routed(remote, local));
            Assert.True(Routed(localSource, localDestination));
        }
    }
}
