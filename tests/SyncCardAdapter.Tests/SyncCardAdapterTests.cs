using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.RoutingEngine;
using PRIRORA.SyncCardAdapterLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace SyncCardAdapter.Tests
{
    /// <summary>The sync card as the sync card service hands it to the adapter: the test raises what the card receives.</summary>
    internal sealed class Card : ISyncCard
    {
        public readonly List<GpioCollection> GpoStates = new List<GpioCollection>();
        public bool SyncCardIsDetected => true;
        public event EventHandler<RawMidiDataEventArgs> RawMidiDataArrived;
        public event EventHandler<GpiInputDataEventArgs> GpiInputDataArrived;
        public event EventHandler<TimecodeDataEventArgs> TimecodeDataArrived { add { } remove { } }
        public event EventHandler SyncCardDetected { add { } remove { } }
        public bool SendMidiMessage(MidiMessage midiMessage) => false;
        public bool SendGpiOutputStates(GpioCollection gpiOutputStates) { GpoStates.Add(gpiOutputStates); return true; }
        public bool SendFrameRate(eFrameRate requestedFrameRate) => false;
        public bool SendTimecodeSource(TimecodeSourceNames timecodeSource) => false;

        public void Gpi(params Gpio.State[] states) => GpiInputDataArrived?.Invoke(this, new GpiInputDataEventArgs
        {
            GpiInputData = new GpioCollection(states.Select((state, i) => new Gpio(i + 1, state)).ToList())
        });

        public void Midi(params byte[] bytes) => RawMidiDataArrived?.Invoke(this, new RawMidiDataEventArgs { RawMidiData = bytes });
    }

    internal sealed class Environment : IEnvironment
    {
        public Environment()
        {
            Services.Register(NetManager.Instance);
            Services.Register(GpiIoRegistry.Instance);
            Services.Register(MidiIoRegistry.Instance);
        }

        public Container Services { get; } = new Container();
    }

    public class SyncCardAdapterTests
    {
        sealed class ConsoleHostProvider : IProvidesLocalHost
        {
            public Host LocalHost { get; } = new Host("Console", new DeviceID("sync-console"), new Classification("Console"));
        }

        // The IO of the sub host's input (or output) slot, which DeviceIOCollection makes slot 1 (2) with IO number 1.
        static Address Io(SubHostID subHost, DeviceIOCollection.IoSlotId slot, IoStyle style) =>
            SubHostLookup.Instance.GetSubHost(subHost).Address.CreateNested((ushort)slot, IoStyle.System).CreateNested(1, style);

        // The card the audio server registers for surface 1, once the IO environment is installed: the card's GPI
        // states and MIDI bytes come out of the IONet sources the adapter registers under the console's GPIO and MIDI
        // sub hosts, and the GPO states routed to its destination go to the card.
        [Fact]
        public void TheCardsGpiAndMidiReachTheIONetSourcesAndItsGposGoToTheCard()
        {
            var hostProvider = new ConsoleHostProvider();
            NetManager.Instance.Domains.Register(hostProvider.LocalHost);
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(hostProvider);
            new CompositionContainer(new TypeCatalog(typeof(SubHostLookup))).GetExportedValue<SubHostLookup>();
            var manager = Singleton<SyncCardAdapterManager>.Instance;
            var card = new Card();
            manager.InstallEnvironmentAndTryRegisterAllIO(new Environment());
            Assert.Null(GpiIoRegistry.Instance.Sources.GetByAddress(Io(SubHostID.Gpi, DeviceIOCollection.IoSlotId.Input, IoStyle.Output)));

            manager.FindAdapterAndRegisterCard(new SurfaceId(ConnectivityMode.Internal, 1), card);

            var gpiSource = GpiIoRegistry.Instance.Sources.GetByAddress(Io(SubHostID.Gpi, DeviceIOCollection.IoSlotId.Input, IoStyle.Output));
            var gpis = new List<string>();
            gpiSource.GeneratedActivity += (s, e) => gpis.Add(e.Data.ToString());
            var midiSource = MidiIoRegistry.Instance.Sources.GetByAddress(Io(SubHostID.Midi, DeviceIOCollection.IoSlotId.Input, IoStyle.Output));
            var midi = new List<string>();
            midiSource.GeneratedActivity += (s, e) => midi.Add(e.Data.ToString());

            card.Gpi(Gpio.State.NotSet, Gpio.State.NotSet, Gpio.State.Set);
            // A note on split over two deliveries, then one more by running status.
            card.Midi(0x90, 0x3C);
            card.Midi(0x40, 0x3E, 0x41);

            Assert.Contains("[3:On]", gpis.Single());
            Assert.Equal(new[] { new MidiMessage(new byte[] { 0x90, 0x3C, 0x40 }).ToString(), new MidiMessage(new byte[] { 0x90, 0x3E, 0x41 }).ToString() }, midi);

            var gpoDest = (PRIRORA.GpiIO.OutputDriverBase)GpiIoRegistry.Instance.Dests.GetByAddress(Io(SubHostID.Gpi, DeviceIOCollection.IoSlotId.Output, IoStyle.Input));
            gpoDest.SendGpioMessage(new GpoCollection(new Gpo(2, Gpo.State.On)));
            Assert.Equal(Gpio.State.Set, card.GpoStates.Last().GetGpioState(2));

            // With the card reported present, the published IO is fully reachable.
            manager.ConfigureAllSyncCardIO(true);
            Assert.Equal(NetworkStatus.FullyReachable, NetManager.Instance.Domains.GetDomain(Io(SubHostID.Gpi, DeviceIOCollection.IoSlotId.Input, IoStyle.Output)).NetStatus);
        }
    }
}
