using System.Linq;
using DanteApi;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;
using static PRIRORA.DraneNo.IODevice.Gpio.Tests.Dante;

namespace PRIRORA.DraneNo.IODevice.Gpio.Tests
{
    using Gpio = PRIRORA.NetworkTypes.GpioLib.Gpio;

    public class GpioTests
    {
        private static ushort nextIo = 1;

        /// <summary>A GPI IO of one line on the audio server's own host; returns the line's address.</summary>
        private static Address ConsoleIo(IoStyle style, out Io io)
        {
            var slot = new Slot(new SubHost(Server, (ushort)(100 + nextIo), "GPIO"), 1, "GPI", Arrangement.Full);
            io = new Io(slot, nextIo++, style, "Desk GPI", Signals.Gpi, 1);
            var line = new Component(io, 1, "1", Signals.Gpi, 1);
            Assert.Empty(NetManager.Instance.Domains.Register(slot.Parent, slot, io, line));
            return line.Address;
        }

        /// <summary>The GPIO box on the stand-in Dante network, once its driver is integrated.</summary>
        private static readonly System.Lazy<GpioBoxDriver> Box = new System.Lazy<GpioBoxDriver>(() =>
        {
            Assert.NotNull(Container.Value);
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            DanteNetwork.Add(new SimDevice { Name = "gpio-box", DefaultName = "GPIO-BOX", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x91 },
                ManufacturerId = manufacturer, ModelId = GpioBoxClassification.Model.Bytes });
            GpioBoxDriver found = null;
            Assert.True(Until(() => (found = DanteDevicesHost.Instance.HostedDevices.OfType<GpioBoxDriver>()
                .FirstOrDefault(d => d.IsIntegrated && d.DeviceIODriversReady)) != null));
            return found;
        });

        /// <summary>
        /// Starts a GPI stream with the streamer the registry names for the box's Dante terminal
        /// (the box's GPIO is routable once its integration has registered it).
        /// </summary>
        private static Result StartStream(Address source, Address dest)
        {
            var protocol = PRIRORA.DraneNo.DanteCommunicationsProtocol.Instance;
            Terminal box = DanteConnectionFactory.BuildDanteTerminal(Box.Value), server = Server.HostID.BuildDanteTerminal();
            bool fromBox = source.HostID == Box.Value.NetHost.HostID;
            var origin = new OriginStream(Server.HostID, Signals.Gpi, new TerminalSpecifier(fromBox ? box : server, 1, protocol, source));
            var terminal = new TerminalStream(Server.HostID, Signals.Gpi, new TerminalSpecifier(fromBox ? server : box, 1, protocol, dest));
            return Container.Value.GetExportedValue<SignalTypeStreamerRegistry>().GetExternalSignalStreamer(Signals.Gpi, box)
                .ConfigureOriginToTerminal(StateChange.Start, origin, terminal);
        }

        private static GpiLine Line(DeviceIOCollection port, bool input) => (GpiLine)(input ? port.Inputs : port.Outputs).Single();

        // A GPIO box found on the Dante network gets its GPI input as a GPI source: a stream from
        // it to a console GPI destination, started with the streamer the registry names for the
        // box's Dante terminal, carries the line the box reports, closed then open.
        [Fact]
        public void ABoxGpiInputReachesARoutedConsoleDestination()
        {
            GpiLine input = Line(Box.Value.GetDeviceIOCollection(SubHostId.Gpi), true);
            Address destAt = ConsoleIo(IoStyle.Destination, out Io io);
            var dest = new GpiSignalDest(io.Number, 1);
            Assert.True(GpiIoRegistry.Instance.Dests.Register(dest, io));

            Assert.True(Until(() => StartStream(input.NetComponents.Single().Address, destAt) == Result.Ok));

            Assert.True(input.State.ProcessNativeValue(true));
            Assert.Equal(Gpio.State.Set, dest.States.GetGpioState(1));
            Assert.True(input.State.ProcessNativeValue(false));
            Assert.Equal(Gpio.State.NotSet, dest.States.GetGpioState(1));
        }

        // The box's GPO is a GPI destination: a console GPI line routed to it switches the
        // output's state on and off with the line.
        [Fact]
        public void AConsoleLineRoutedToTheBoxGpoSwitchesIt()
        {
            GpiLine output = Line(Box.Value.GetDeviceIOCollection(SubHostId.Gpi), false);
            Address sourceAt = ConsoleIo(IoStyle.Source, out Io io);
            var source = new GpiSignalSource(io.Number, 1);
            Assert.True(GpiIoRegistry.Instance.Sources.Register(source, io));

            Assert.True(Until(() => StartStream(sourceAt, output.NetComponents.Single().Address) == Result.Ok));

            source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));
            Assert.True(output.State.FormattedValue);
            source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.Off)));
            Assert.False(output.State.FormattedValue);
        }

        // A port with inputs only registers each input as a source (it has no outputs to
        // register); an input whose IO has no switch parameter is registered too, subscribing to
        // nothing, and the one beside it carries its line.
        [Fact]
        public void APortWithInputsOnlyRegistersItsSourcesAndAnInputWithoutASwitchStaysSilent()
        {
            var host = new Host("Inputs box", new DeviceID("inputs-box"), new Classification("Dante device"));
            NetManager.Instance.Domains.Register(host);
            var port = new DeviceIOCollection(new SubHost(host, 2, "GPIO"), new GpiLinesBuilder(2, 0));
            NetManager.Instance.Domains.Register(new Domain[] { port.SubHost, port.InputSlot, port.OutputSlot }.Concat(port.NetDomains).ToArray());
            var silent = (GpiLine)port.Inputs.ElementAt(0);
            var switched = (GpiLine)port.Inputs.ElementAt(1);
            switched.BuildParameters(null);

            new GpioPortDriver(port).RegisterRoutableIO(GpiIoRegistry.Instance);

            Assert.NotNull(GpiIoRegistry.Instance.Sources.GetByAddress(silent.NetIO.Address));
            Address destAt = ConsoleIo(IoStyle.Destination, out Io io);
            var dest = new GpiSignalDest(io.Number, 1);
            Assert.True(GpiIoRegistry.Instance.Dests.Register(dest, io));
            var stream = new InternalStream(Server.HostID, Server.HostID, Signals.Gpi, switched.NetComponents.Single().Address, destAt);
            Assert.Equal(Result.Ok, ((IStreamsSignalTypes)new GpiSignalStreamer()).ConfigureInternal(StateChange.Start, stream));
            Assert.True(switched.State.ProcessNativeValue(true));
            Assert.Equal(Gpio.State.Set, dest.States.GetGpioState(1));
        }
    }
}
