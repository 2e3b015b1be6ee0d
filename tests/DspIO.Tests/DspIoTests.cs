using System.ComponentModel.Composition.Hosting;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;

namespace PRIRORA.DspIO.Tests
{
    /// <summary>A DSP card input as the engine (013) gives it: connected, it outputs on its slot.</summary>
    public sealed class CardInput : CoreInput
    {
        public CardInput(int uId) : base(uId) { }
        public override int OutputSlot => IsConnected ? ConnectedSlotIndex : DefaultOutputSlot;
        public override int DefaultOutputSlot => 0;
    }

    /// <summary>A DSP card output as the engine (013) gives it: it holds the slot it is fed from.</summary>
    public sealed class CardOutput : CoreOutput
    {
        public CardOutput(int uId) : base(uId) { }
        public override int InputRoute { get; protected set; } = -1;
        public override bool ResetInputRoute() { InputRoute = 0; return true; }
    }

    /// <summary>
    /// One IO net and router for the process (both are singletons), a console host with a DSP card
    /// slot, and the DSP audio streamer composed by MEF as the router's streamers are.
    /// </summary>
    public sealed class DspFixture
    {
        private ushort nextIo = 1;
        private int nextUId = 0;

        public DspFixture()
        {
            var net = NetManager.Instance;
            var host = new Host("Desk", new DeviceID("dsp-desk"), new Classification("Console"));
            net.Domains.Register(host);
            net.LocalId = host.HostID;
            Slot = new Slot(new SubHost(host, 1, "DSP"), 1, "Card", Arrangement.Full);
            net.Domains.Register(Slot.Parent, Slot);

            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Router).Assembly), new AssemblyCatalog(typeof(DspAudioSignalStreamer).Assembly)));
            container.GetExportedValue<Router>();
            Streamer = container.GetExportedValue<DspAudioSignalStreamer>();
        }

        public Slot Slot { get; }
        public IStreamsSignalTypes Streamer { get; }

        /// <summary>
        /// A card input allocated and registered as an IONet source the way a MADI port does it
        /// (029): its Io domain and component published, then the routable registered on the Io.
        /// </summary>
        public (CardInput core, RoutableDspCardInput input, Component component) AddInput()
        {
            var core = new CardInput(nextUId++);
            RoutableDspCardInput.Allocate(new CoreInput[] { core });
            var input = RoutableDspCardInput.Get(core);
            return (core, input, Register(IoStyle.Input, io => DspIoRegistry.Instance.Sources.Register(input, io)));
        }

        public (CardOutput core, RoutableDspCardOutput output, Component component) AddOutput()
        {
            var core = new CardOutput(nextUId++);
            RoutableDspCardOutput.Allocate(new CoreOutput[] { core });
            var output = RoutableDspCardOutput.Get(core);
            return (core, output, Register(IoStyle.Output, io => DspIoRegistry.Instance.Dests.Register(output, io)));
        }

        private Component Register(IoStyle style, System.Func<Io, bool> register)
        {
            var io = new Io(Slot, nextIo, style, "DSP " + style + " " + nextIo++, Signals.Audio, 1);
            var component = new Component(io, 1, "1", Signals.Audio, 1);
            Assert.Empty(NetManager.Instance.Domains.Register(io, component));
            Assert.True(register(io));
            return component;
        }

        /// <summary>An internal stream of the card's host, as the router starts for a route.</summary>
        public InternalStream Stream(Address source, Address destination) =>
            new InternalStream(NetManager.Instance.LocalId, NetManager.Instance.LocalId, Signals.Audio, source, destination);
    }

    [CollectionDefinition("Dsp")]
    public sealed class DspCollection : ICollectionFixture<DspFixture> { }

    [Collection("Dsp")]
    public class DspIoTests
    {
        private readonly DspFixture fixture;

        public DspIoTests(DspFixture fixture)
        {
            this.fixture = fixture;
        }

        // A card input allocated and registered on its IONet domain is the DSP source found at
        // that domain's address (its component is leg 0), and the card number finds it again.
        [Fact]
        public void RegistersADspInputAsAnIONetSource()
        {
            var (core, input, component) = fixture.AddInput();

            Assert.Same(input, RoutableDspCardInput.Get(core.UId + 1));
            Assert.Same(input, DspIoRegistry.Instance.Sources.GetByAddress(component.Address, out var leg));
            Assert.Equal(0, leg);
            Assert.Same(component.Parent, DspIoRegistry.Instance.Sources.GetDomain(input));
        }

        // The prompt's DSPIO Routables -i takes the zero-based index that the card I/O shows as
        // its UID, and shows that input or output with its domain.
        [Fact]
        public void RoutablesCommandFindsCardIoByItsZeroBasedIndex()
        {
            var (inCore, input, _) = fixture.AddInput();
            var (outCore, output, _) = fixture.AddOutput();
            var console = new System.IO.StringWriter();
            var (stdin, stdout) = (System.Console.In, System.Console.Out);
            System.Console.SetOut(console);
            System.Console.SetIn(new System.IO.StringReader($"DSPIO Routables -i {inCore.UId} -s\nDSPIO Routables -i {outCore.UId} -d\n"));
            try
            {
                Assert.NotNull(DspSignalRouter.Instance);
                PRIRORA.CmdInterp.Interp.Instance.CmdInterpLoop(null, null);
            }
            finally
            {
                System.Console.SetIn(stdin);
                System.Console.SetOut(stdout);
            }

            Assert.Contains($"{input} := \"", console.ToString());
            Assert.Contains($"{output} := \"", console.ToString());
        }

        // Starting an internal stream feeds the output from the input's DSP slot; when the input
        // moves to another slot the route is remade; stopping clears the output and later moves no
        // longer reach it.
        [Fact]
        public void RoutesAnInputSlotIntoAnOutputAndFollowsItsMoves()
        {
            var (inCore, _, source) = fixture.AddInput();
            var (outCore, _, dest) = fixture.AddOutput();
            inCore.Connect(10);
            var stream = fixture.Stream(source.Address, dest.Address);

            Assert.Equal(Result.Ok, fixture.Streamer.ConfigureInternal(StateChange.Start, stream));
            Assert.Equal(10, outCore.InputRoute);

            inCore.Connect(11);
            Assert.Equal(11, outCore.InputRoute);

            Assert.Equal(Result.Ok, fixture.Streamer.ConfigureInternal(StateChange.Stop, stream));
            Assert.Equal(0, outCore.InputRoute);
            inCore.Connect(12);
            Assert.Equal(0, outCore.InputRoute);
        }

        // An output fed by a second input is no longer moved by the first one's slot.
        [Fact]
        public void AnOutputFollowsOnlyItsLatestSource()
        {
            var (first, _, firstSource) = fixture.AddInput();
            var (second, _, secondSource) = fixture.AddInput();
            var (outCore, _, dest) = fixture.AddOutput();
            first.Connect(20);
            second.Connect(30);

            fixture.Streamer.ConfigureInternal(StateChange.Start, fixture.Stream(firstSource.Address, dest.Address));
            fixture.Streamer.ConfigureInternal(StateChange.Start, fixture.Stream(secondSource.Address, dest.Address));
            first.Connect(21);

            Assert.Equal(30, outCore.InputRoute);
        }

        // An output whose domain is withdrawn drops out of its source's routes.
        [Fact]
        public void ForgetsTheRoutesOfAWithdrawnOutput()
        {
            var (inCore, _, source) = fixture.AddInput();
            var (outCore, output, dest) = fixture.AddOutput();
            inCore.Connect(40);
            fixture.Streamer.ConfigureInternal(StateChange.Start, fixture.Stream(source.Address, dest.Address));

            Assert.True(NetManager.Instance.Domains.Deregister(dest.Parent.Address));
            inCore.Connect(41);

            Assert.False(DspIoRegistry.Instance.Dests.IsRegistered(output));
            Assert.Equal(40, outCore.InputRoute);
        }

        // Addresses nobody registered, and a leg the input does not have, route nothing.
        [Fact]
        public void RefusesUnknownEndsAndMissingLegs()
        {
            var (inCore, input, source) = fixture.AddInput();
            var (outCore, _, dest) = fixture.AddOutput();
            inCore.Connect(50);
            var secondLeg = source.Address.CreateNester().CreateNested(2, IoStyle.Input);

            Assert.Equal(Result.UnknownSource, fixture.Streamer.ConfigureInternal(StateChange.Start, fixture.Stream(fixture.Slot.Address, dest.Address)));
            Assert.Equal(Result.UnknownDestination, fixture.Streamer.ConfigureInternal(StateChange.Start, fixture.Stream(source.Address, fixture.Slot.Address)));
            Assert.Same(input, DspIoRegistry.Instance.Sources.GetByAddress(secondLeg, out var leg));
            Assert.Equal(1, leg);
            Assert.Equal(Result.UnknownSource, fixture.Streamer.ConfigureInternal(StateChange.Start, fixture.Stream(secondLeg, dest.Address)));
            Assert.Equal(-1, outCore.InputRoute);
        }

        // Reconnecting to the slot it has is no change: no event, so no routes are remade;
        // disconnecting exposes the default slot once.
        [Fact]
        public void RaisesSlotChangesOnlyOnRealChanges()
        {
            var (inCore, input, _) = fixture.AddInput();
            var slots = new System.Collections.Generic.List<int>();
            input.OutputSlotChanged += (s, e) => slots.Add(e.SlotNumber);

            Assert.True(inCore.Connect(60));
            Assert.False(inCore.Connect(60));
            Assert.True(inCore.Disconnect());
            Assert.False(inCore.Disconnect());

            Assert.Equal(new[] { 60, 0 }, slots);
        }
    }
}
