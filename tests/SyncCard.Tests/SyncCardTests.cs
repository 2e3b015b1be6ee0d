using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.SyncCard;
using PRIRORA.SyncCardInterface;
using Xunit;
using Card = global::SyncCard.SyncCardConnection;
using Link = global::SyncCard.SyncCardStreamRaw;

namespace SyncCardTests
{
    /// <summary>A card connected as discovery connects it: its link open, handlers bound, registered with the manager.</summary>
    public sealed class ConnectedCard : IDisposable
    {
        internal readonly FakeCard Device = new FakeCard("SC-A");
        internal readonly Card Card;

        public ConnectedCard()
        {
            var assigner = TestAssigner.Instance;
            var link = new Link(Device);
            Assert.True(link.Open());
            Card = new Card(Device.Identifier);
            Card.ResolveStream(link, Device.Description);
            SyncCardManager.Instance.CleanPcitureAndDeleteImage(Card);
        }

        public void Dispose() => Device.CloseDevice();
    }

    public class ConnectedCardTests : IClassFixture<ConnectedCard>
    {
        private readonly ConnectedCard _card;
        private FakeCard Device => _card.Device;
        private TimecodePort Port => _card.Card.EnableDatabase;

        public ConnectedCardTests(ConnectedCard card)
        {
            _card = card;
            Device.ClearSent();
        }

        private List<TimecodeDataEventArgs> CollectTimecodes(Action deliver)
        {
            var got = new List<TimecodeDataEventArgs>();
            EventHandler<TimecodeDataEventArgs> handler = (s, e) => { lock (got) got.Add(e); };
            SyncCardManager.Instance.TimecodeDataArrived += handler;
            try
            {
                deliver();
                FakeCard.WaitFor(() => { lock (got) return got.Count == 3; });
            }
            finally { SyncCardManager.Instance.TimecodeDataArrived -= handler; }
            return got;
        }

        private static byte[] OncePerFrame(byte h, byte m, byte s, byte f, byte status3) =>
            FakeCard.Frame(0x90, h, m, s, f, 0x03, 0x01, 0x00, status3);

        [Fact]
        public void Timecode_and_MIDI_from_the_cards_bytes_reach_the_console()
        {
            var timecodes = new List<TimecodeDataEventArgs>();
            var midi = new List<byte[]>();
            EventHandler<TimecodeDataEventArgs> onTimecode = (s, e) => { lock (timecodes) timecodes.Add(e); };
            EventHandler<RawMidiDataEventArgs> onMidi = (s, e) => { lock (midi) midi.Add(e.RawMidiData); };
            SyncCardManager.Instance.TimecodeDataArrived += onTimecode;
            SyncCardManager.Instance.RawMidiDataArrived += onMidi;
            try
            {
                // Once-per-frame data: BCD 10:20:30:12, tally, status 1 and 2, status 3 = 30 fps drop-frame.
                Device.Deliver(OncePerFrame(0x10, 0x20, 0x30, 0x12, 0x40));
                Device.Deliver(FakeCard.Frame(0x8D, 0x90, 0x3C, 0x64));
                FakeCard.WaitFor(() => { lock (midi) lock (timecodes) return midi.Count == 1 && timecodes.Count == 1; });
            }
            finally
            {
                SyncCardManager.Instance.TimecodeDataArrived -= onTimecode;
                SyncCardManager.Instance.RawMidiDataArrived -= onMidi;
            }

            var timecode = Assert.Single(timecodes);
            Assert.Equal("10:20:30:12", timecode.Timecode.ToString());
            Assert.Equal(new CFrameRate(30, true), timecode.FrameRate);
            Assert.Equal(new byte[] { 0x90, 0x3C, 0x64 }, Assert.Single(midi));
        }

        [Fact]
        public void A_timecode_two_frames_on_is_held_back_one_and_an_unlisted_rate_reads_as_25()
        {
            var got = CollectTimecodes(() =>
            {
                Device.Deliver(OncePerFrame(0x01, 0x00, 0x00, 0x10, 0x00));
                Device.Deliver(OncePerFrame(0x01, 0x00, 0x00, 0x12, 0x00));
                Device.Deliver(OncePerFrame(0x01, 0x00, 0x00, 0x20, 0x60));
            });

            Assert.Equal(new[] { "01:00:00:10", "01:00:00:11", "01:00:00:20" }, got.Select(e => e.Timecode.ToString()));
            Assert.Equal(CFrameRate.DefaultFrameRate, got[2].FrameRate);
        }

        [Fact]
        public void GPO_states_go_out_in_the_cards_bit_layout_and_one_change_keeps_the_others()
        {
            Assert.True(SyncCardManager.Instance.SendSingleGpiOututState(new Gpio(9, Gpio.State.Set)));
            Assert.True(SyncCardManager.Instance.SendSingleGpiOututState(new Gpio(1, Gpio.State.Set)));

            Assert.Equal(new[] { new byte[] { 0, 0x01, 0, 0 }, new byte[] { 0, 0x01, 0x01, 0 } }, Device.Sent(0x03));
            Assert.Throws<ArgumentException>(() =>
                _card.Card.DisposeTemplate.SendGpiOutputStates(new GpioCollection(new Gpio(1, Gpio.State.Set))));
        }

        [Fact]
        public void The_timecode_source_and_rate_are_written_to_the_cards_EEPROM_and_Locate_sends_BCD()
        {
            Assert.False(Port.SendTimecodeSource(TimecodeSourceNames.Midi | TimecodeSourceNames.Reader));
            Assert.Empty(Device.SentCodes());

            Assert.True(Port.SendTimecodeSource(TimecodeSourceNames.Reader));
            Assert.True(Port.SendFrameRate(eFrameRate.e30DFFPS));
            Assert.True(Port.Locate(new Timecode(new CFrameRate(30, true), 10, 20, 30, 12)));

            // Master machine = reader, generator reference = LTC, generator standard = SMPTE drop-frame.
            Assert.Equal(new[] { new byte[] { 1, 2 }, new byte[] { 2, 2 }, new byte[] { 0, 3 } }, Device.Sent(0x06));
            Assert.Equal(new byte[] { 0x0B, 0x10, 0x20, 0x30, 0x12 }, Assert.Single(Device.Sent(0x00)));
        }

        [Fact]
        public void A_MIDI_message_goes_out_as_is_and_one_over_64_bytes_is_refused()
        {
            Assert.True(SyncCardManager.Instance.SendMidiMessage(new MidiMessage(new byte[] { 0xB0, 0x07, 0x64 })));
            Assert.False(SyncCardManager.Instance.SendMidiMessage(new MidiMessage(new byte[65])));

            Assert.Equal(new byte[] { 0xB0, 0x07, 0x64 }, Assert.Single(Device.Sent(0x05)));
        }

        [Fact]
        public void Firmware_goes_out_in_16_byte_chunks_and_a_file_over_128k_is_refused()
        {
            string file = Path.GetTempFileName(), big = Path.GetTempFileName();
            try
            {
                var firmware = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
                File.WriteAllBytes(file, firmware);
                File.WriteAllBytes(big, new byte[128 * 1024 + 1]);
                var progress = new List<int>();

                Assert.False(_card.Card.RemoveVector(big, null));
                Assert.Empty(Device.SentCodes());
                Assert.True(_card.Card.RemoveVector(file, (s, e) => progress.Add(e.ProgressPercent)));

                Assert.Equal(new byte[] { 0x75, 0x72, 0x73, 0x73, 0x73, 0x74, 0x71 }, Device.SentCodes());
                Assert.Equal(firmware, Device.Sent(0x73).SelectMany(chunk => chunk));
                Assert.Equal(new[] { 16, 16, 8 }, Device.Sent(0x73).Select(chunk => chunk.Length));
                Assert.Equal(new[] { 40, 80, 100 }, progress);
            }
            finally
            {
                File.Delete(file);
                File.Delete(big);
            }
        }
    }

    public class LinkTests
    {
        [Fact]
        public void The_receiver_skips_noise_and_a_bad_checksum_and_restores_a_lost_start_code()
        {
            var device = new FakeCard("SC-B");
            var link = new Link(device);
            var gpio = new Card(device.Identifier).DisposeTemplate;
            link.OrderBitmap(0x82, gpio.ProcessGpioData);
            var inputs = new List<GpioCollection>();
            gpio.ReceivedGpiInputData += (s, e) => { lock (inputs) inputs.Add(e.GpiInputData); };
            Assert.True(link.Open());
            try
            {
                var bad = FakeCard.Frame(0x82, 0x01, 0x00, 0x00, 0x00);
                bad[bad.Length - 1]++;
                device.Deliver(0x55, 0x11);
                device.Deliver(bad);
                device.Deliver(FakeCard.Frame(0x82, 0x01, 0x08, 0x00, 0x00));
                device.Deliver(FakeCard.Frame(0x82, 0x80, 0x00, 0x00, 0x00).Skip(1).ToArray());
                for (int i = 0; i < 4; i++) device.Deliver(FakeCard.Frame(0x8B, 0x00));
                FakeCard.WaitFor(() => { lock (inputs) return inputs.Count == 2; });
            }
            finally { device.CloseDevice(); }

            // Input bits: byte 1 bit 3 is GPI 1, byte 0 bit 0 is GPI 12, byte 0 bit 7 is GPI 5.
            Assert.Equal(2, inputs.Count);
            Assert.Equal(new[] { 1, 12 }, On(inputs[0]));
            Assert.Equal(new[] { 5 }, On(inputs[1]));
        }

        [Fact]
        public void A_card_that_refuses_download_mode_gets_its_main_program_back_and_takes_messages_again()
        {
            var assigner = TestAssigner.Instance;
            var device = new FakeCard("SC-E") { AcceptsDownload = false };
            var link = new Link(device);
            var card = new Card(device.Identifier);
            string file = Path.GetTempFileName();
            Assert.True(link.Open());
            try
            {
                card.ResolveStream(link, device.Description);
                File.WriteAllBytes(file, new byte[40]);
                device.ClearSent();

                Assert.False(card.RemoveVector(file, null));
                Assert.True(card.ChangeAssistant.SendMidiMessage(new MidiMessage(new byte[] { 0xB0, 0x07, 0x64 })));
            }
            finally
            {
                device.CloseDevice();
                File.Delete(file);
            }

            Assert.Equal(new byte[] { 0x75, 0x72, 0x71, 0x05 }, device.SentCodes());
        }

        private static IEnumerable<int> On(GpioCollection states) =>
            states.GpioList.Where(g => g.Status == Gpio.State.Set).Select(g => g.Number);

        [Fact]
        public void Startup_resets_a_card_found_running_and_fails_when_the_card_stays_in_its_core_program()
        {
            var running = new FakeCard("SC-C");
            var stuck = new FakeCard("SC-D") { Mode = 0, EntersMainProgram = false };
            var runningLink = new Link(running);
            var stuckLink = new Link(stuck);
            Assert.True(runningLink.Open() && stuckLink.Open());
            try
            {
                Assert.True(Card.HideFunction(runningLink));
                Assert.False(Card.HideFunction(stuckLink));
            }
            finally
            {
                running.CloseDevice();
                stuck.CloseDevice();
            }

            Assert.Equal(new byte[] { 0x70, 0x75, 0x70, 0x20 }, running.SentCodes());
            Assert.Equal(new byte[] { 0x70, 0x70, 0x71, 0x70, 0x75, 0x71, 0x70 }, stuck.SentCodes());
        }
    }
}
