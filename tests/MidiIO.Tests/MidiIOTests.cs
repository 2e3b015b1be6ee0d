using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using Xunit;

namespace PRIRORA.MidiIO.Tests
{
    /// <summary>A MIDI input port: its bytes come from the test instead of a device.</summary>
    internal sealed class TestInput : InputDriverBase
    {
        public readonly List<string> Received = new List<string>();

        public TestInput() : base(0, new SeverityTraceSource("MidiIO.Tests"))
        {
            GeneratedActivity += (s, e) => Received.Add(e.Data.ToString());
        }
    }

    /// <summary>A MIDI output port: what it sends to hardware is recorded.</summary>
    internal sealed class TestOutput : OutputDriverBase
    {
        public readonly List<string> Sent = new List<string>();

        public TestOutput() : base(0, new SeverityTraceSource("MidiIO.Tests")) { }

        protected override void SendMessageToHardware(MidiMessage midiMessage) => Sent.Add(midiMessage.ToString());
    }

    public class MidiIOTests
    {
        private static ushort nextIo = 1;
        private static readonly Slot slot = BuildSlot();

        private static Slot BuildSlot()
        {
            var host = new Host("Desk", new DeviceID("midi-desk"), new Classification("Console"));
            NetManager.Instance.Domains.Register(host);
            var s = new Slot(new SubHost(host, 1, "IO"), 1, "MIDI", Arrangement.Full);
            NetManager.Instance.Domains.Register(s.Parent, s);
            return s;
        }

        /// <summary>A MIDI IO on the desk; returns the address of its one component (leg 0).</summary>
        private static Io AddIo(IoStyle style, out Address componentAddress)
        {
            var io = new Io(slot, nextIo++, style, "MIDI " + nextIo, Signals.Midi, 1);
            var component = new Component(io, 1, "1", Signals.Midi, 1);
            NetManager.Instance.Domains.Register(io, component);
            componentAddress = component.Address;
            return io;
        }

        private static Result Route(StateChange action, Address source, Address dest) =>
            ((IStreamsSignalTypes)new MidiSignalStreamer()).ConfigureInternal(action,
                new InternalStream(NetManager.Instance.LocalId, NetManager.Instance.LocalId, Signals.Midi, source, dest));

        [Fact]
        public void ByteStreamIsParsedIntoMessagesAcrossCallsAndWithRunningStatus()
        {
            var input = new TestInput();

            // A note on split over two reads, a second note by running status, a program change.
            input.ProcessMidiData(new byte[] { 0x90, 0x3C, 0xFF }, 2);
            input.ProcessMidiData(new byte[] { 0x64, 0x3E, 0x40, 0xC2, 0x05 }, 5);

            Assert.Equal(new[] { "90-3C-64", "90-3E-40", "C2-05" }, input.Received);
        }

        [Fact]
        public void ParsingRules()
        {
            var input = new TestInput();

            // Data with no running status is dropped; a note on with velocity 0 arrives as a note off.
            input.ProcessMidiData(new byte[] { 0x3C, 0x64 }, 2);
            input.ProcessMidiData(new byte[] { 0x91, 0x3C, 0x00 }, 3);
            Assert.Equal(new[] { "81-3C-00" }, input.Received);

            // An unsupported status drops what is pending and the running status with it.
            input.ProcessMidiData(new byte[] { 0xF4, 0x3C, 0x64 }, 3);
            input.ProcessMidiData(new byte[] { 0x3C, 0x64 }, 2);
            Assert.Single(input.Received);

            // A whole message on its own is taken only when it is exactly one valid message.
            input.ProcessSingleRawMidiMessage(new byte[] { 0xB0, 0x07 });
            input.ProcessSingleRawMidiMessage(new byte[] { 0xB0, 0x07, 0x7F });
            Assert.Equal("B0-07-7F", input.Received.Last());
            Assert.Equal(2, input.Received.Count);
        }

        [Fact]
        public void EmptyReadsAndDataAfterAOneByteMessageAreDropped()
        {
            var input = new TestInput();

            input.ProcessMidiData(new byte[0], 0);

            // A timing clock gives no running status for the data bytes after it.
            input.ProcessMidiData(new byte[] { 0xF8 }, 1);
            Assert.True(Task.Run(() => input.ProcessMidiData(new byte[] { 0x3C, 0x64 }, 2)).Wait(5000));
            Assert.Single(input.Received);
        }

        [Fact]
        public void PortSignalReachesItsDestinationsThroughTheirRoutes()
        {
            var input = new TestInput();
            var output = new TestOutput();
            var dest = new MidiSignalDest(0);
            var detected = new List<string>();
            dest.DetectedMessage += (s, e) => detected.Add(e.Data.ToString());
            var registry = MidiIoRegistry.Instance;
            registry.Sources.Register(input, AddIo(IoStyle.Input, out Address inAddress));
            registry.Dests.Register(output, AddIo(IoStyle.Output, out Address outAddress));
            registry.Dests.Register(dest, AddIo(IoStyle.Output, out Address destAddress));

            Assert.Equal(Result.Ok, Route(StateChange.Start, inAddress, outAddress));
            Assert.Equal(Result.Ok, Route(StateChange.Start, inAddress, destAddress));
            input.ProcessMidiData(new byte[] { 0xB3, 0x07, 0x50 }, 3);

            Assert.Equal(new[] { "B3-07-50" }, output.Sent);
            Assert.Equal(new[] { "B3-07-50" }, detected);

            Assert.Equal(Result.Ok, Route(StateChange.Stop, inAddress, outAddress));
            input.ProcessMidiData(new byte[] { 0xB3, 0x07, 0x51 }, 3);
            Assert.Single(output.Sent);
            Assert.Equal(2, detected.Count);
        }

        [Fact]
        public void RouterRefusesUnknownEndsAndRepeatedChanges()
        {
            var input = new TestInput();
            var output = new TestOutput();
            var registry = MidiIoRegistry.Instance;
            registry.Sources.Register(input, AddIo(IoStyle.Input, out Address inAddress));
            registry.Dests.Register(output, AddIo(IoStyle.Output, out Address outAddress));
            AddIo(IoStyle.Output, out Address unregistered);

            Assert.Equal(Result.UnknownSource, Route(StateChange.Start, unregistered, outAddress));
            Assert.Equal(Result.UnknownDestination, Route(StateChange.Start, inAddress, unregistered));
            Assert.Equal(Result.GeneralError, Route(StateChange.Stop, inAddress, outAddress));
            Assert.Equal(Result.Ok, Route(StateChange.Start, inAddress, outAddress));
            Assert.Equal(Result.GeneralError, Route(StateChange.Start, inAddress, outAddress));
        }

        [Fact]
        public void OutputActionSentToAllChannelsGoesOutOnEachOfTheSixteen()
        {
            var source = new MidiSignalSource(0);
            var sent = new List<string>();
            source.GeneratedActivity += (s, e) => sent.Add(e.Data.ToString());

            source.GenerateOutput(new MidiOutputActionEventArgs(new MidiMessage(new byte[] { 0xC5, 0x02 }), true, false, true));
            source.GenerateOutput(new MidiOutputActionEventArgs(new MidiMessage(new byte[] { 0xC5, 0x03 }), true, false, false));

            Assert.Equal(Enumerable.Range(0, 16).Select(c => $"C{c:X}-02").Concat(new[] { "C5-03" }), sent);
        }
    }
}
