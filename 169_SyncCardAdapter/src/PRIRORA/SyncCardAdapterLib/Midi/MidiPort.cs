// Written here: the adapter's MIDI port (SyncCardAdapter's m_MidiPort), which no file of the first commit holds. Made
// as the adapter's GPIO pair (GpioPair) is made, over 118's MIDI driver bases.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;

namespace PRIRORA.SyncCardAdapterLib.Midi
{
    /// <summary>
    /// The sync card's MIDI port as routable IO: the input driver turns the bytes the card receives into MIDI
    /// messages, the output driver sends routed messages to the card.
    /// </summary>
    public sealed class MidiPort : IDisposable
    {
        public MidiPort(SyncCardAdapter adapter)
        {
            PriroraAssert.Assert(adapter != null);
            InputDriver = new MidiInputDriver();
            OutputDriver = new MidiOutputDriver(adapter);
        }

        public MidiInputDriver InputDriver { get; }

        public MidiOutputDriver OutputDriver { get; }

        /// <summary>
        /// Registers the drivers with the MIDI IO registry on the sub host's input and output IO, then publishes the
        /// domains.
        /// </summary>
        public void RegisterRoutableIO(IEnvironment environment, SubHost subHost)
        {
            PriroraAssert.Assert(environment != null);
            PriroraAssert.Assert(subHost != null);
            using (var builder = new MidiPortIOBuilder())
            {
                var ioCollection = new DeviceIOCollection(subHost, builder);
                MidiIoRegistry registry = environment.Services.Get<MidiIoRegistry>();
                registry.Sources.Register(InputDriver, ioCollection.Inputs.First().NetIO);
                registry.Dests.Register(OutputDriver, ioCollection.Outputs.First().NetIO);
                environment.Services.Get<NetManager>().Domains.Register(ioCollection.NetDomains.ToArray());
            }
        }

        public void SetNetStatus(IEnvironment environment, SubHost subHost, NetworkStatus status)
        {
            PriroraAssert.Assert(environment != null);
            PriroraAssert.Assert(subHost != null);
            using (var builder = new MidiPortIOBuilder())
            {
                foreach (Domain domain in new DeviceIOCollection(subHost, builder).NetDomains)
                {
                    domain.NetStatus = status;
                }
            }
        }

        public void Show(string preamble)
        {
            Console.WriteLine(preamble + "Last MIDI data received: " + (InputDriver.LastData?.ToString() ?? "Nothing received"));
            Console.WriteLine(preamble + "Last MIDI message sent: " + (OutputDriver.LastSent?.ToString() ?? "Nothing sent"));
        }

        public void Dispose()
        {
            OutputDriver.Dispose();
        }

        /// <summary>One MIDI IO (number 1) of one line for each direction; published domains are reused.</summary>
        private sealed class MidiPortIOBuilder : DeviceIOBuilder
        {
            private const ushort Number = 1;

            public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
            {
                Io io = UnregisterControl(ioFamilyProfile.Slot.Address.CreateNested(Number, ioFamilyProfile.IoStyle),
                    () => new Io(ioFamilyProfile.Slot, Number, ioFamilyProfile.IoStyle, Number.ToString(CultureInfo.InvariantCulture), Signals.Midi, int.MaxValue));
                Component line = UnregisterControl(io.Address.CreateNested(Number, IoStyle.None),
                    () => new Component(io, Number, Number.ToString(CultureInfo.InvariantCulture), Signals.Midi, int.MaxValue));
                return new[] { new DeviceIO(io, line) };
            }
        }
    }

    /// <summary>The MIDI the card receives, parsed into messages (running status and split messages included).</summary>
    public sealed class MidiInputDriver : InputDriverBase
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SyncCardAdapter.Midi.InputDriver", SourceLevels.Information);

        public MidiInputDriver() : base(1, trace)
        {
        }

        public RawMidiDataEventArgs LastData { get; private set; }

        public void OnRawMidiDataArrived(object sender, RawMidiDataEventArgs e)
        {
            LastData = e;
            if (e.RawMidiData != null && e.RawMidiData.Length > 0)
            {
                ProcessMidiData(e.RawMidiData, e.RawMidiData.Length);
            }
        }
    }

    /// <summary>Routed MIDI messages, sent to the card; with no card the message is only kept.</summary>
    public sealed class MidiOutputDriver : OutputDriverBase
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SyncCardAdapter.Midi.OutputDriver", SourceLevels.Information);
        private readonly SyncCardAdapter adapter;

        public MidiOutputDriver(SyncCardAdapter adapter) : base(1, trace)
        {
            this.adapter = adapter;
        }

        public MidiMessage LastSent { get; private set; }

        protected override void SendMessageToHardware(MidiMessage midiMessage)
        {
            LastSent = midiMessage;
            adapter.SyncCard?.SendMidiMessage(midiMessage);
        }
    }
}
