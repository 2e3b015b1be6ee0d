using System.Collections.Generic;
using PRIRORA.IpMidi;
using PRIRORA.IpMidi.Drivers;
using PRIRORA.MidiUtilsLib;
using MidiMessage = PRIRORA.NetworkTypes.MidiLib.MidiMessage;
using Xunit;

namespace IpMidi.Tests
{
    public class IpMidiTests
    {
        // The bytes a network MIDI port receives, as its port hands them to its input driver: a message split over two
        // datagrams, one by running status, and a note on of velocity 0, are raised as whole messages (the last as a
        // note off).
        [Fact]
        public void ReceivedBytesAreRaisedAsMidiMessagesByThePortsInputDriver()
        {
            var driver = new IpMidiInputDriver(3);
            var messages = new List<string>();
            driver.GeneratedActivity += (s, e) => messages.Add(e.Data.ToString());

            driver.ProcessMidiData(new byte[] { 0xB1, 0x07 }, 2);
            driver.ProcessMidiData(new byte[] { 0x64, 0x0A, 0x20, 0xFF }, 3);
            driver.ProcessMidiData(new byte[] { 0x92, 0x3C, 0x00 }, 3);

            Assert.Equal(new[]
            {
                new MidiMessage(new byte[] { 0xB1, 0x07, 0x64 }).ToString(),
                new MidiMessage(new byte[] { 0xB1, 0x0A, 0x20 }).ToString(),
                MidiMessage.BuildNoteOff(2, 0x3C, 0).ToString(),
            }, messages);
        }

        // A port takes its first mode only while unconfigured; once in a mode it keeps it.
        [Fact]
        public void APortModeIsLockedOnceConfigured()
        {
            var inhibitor = new IpMidiPortModeInhibitor();

            Assert.False(inhibitor.PortModeIsInhibited(MidiPortMode.None, MidiPortMode.Daw));
            Assert.False(inhibitor.PortModeIsInhibited(MidiPortMode.Daw, MidiPortMode.Daw));
            Assert.True(inhibitor.PortModeIsInhibited(MidiPortMode.Daw, MidiPortMode.Timecode));
            Assert.True(inhibitor.PortModeIsInhibited(MidiPortMode.Timecode, MidiPortMode.None));
        }
    }
}
