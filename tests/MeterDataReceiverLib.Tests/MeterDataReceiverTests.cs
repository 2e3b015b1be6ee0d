using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.MeterDataReceiverLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace MeterDataReceiverLib.Tests
{
    // A namespace MeterSlots in the MeterSlots assembly hides the class of that name.
    using MeterSlots = PRIRORA.MeterSlotsLib.MeterSlots;

    public class MeterDataReceiverTests
    {
        private const MeterDataChannel Channel = MeterDataChannel.ChannelView2;

        // The receiver is a singleton whose caches register once per process.
        static MeterDataReceiverTests() => Singleton<MeterDataReceiver>.Instance.Init(Channel);

        // A packet as MeterDataManager's forwarder builds it: type, instance, unused, first and last output, values.
        private static void Send(int type, int instance, int first, int last, byte[] values)
        {
            var header = new[] { type, instance, 0, first, last }.SelectMany(BitConverter.GetBytes);
            using (var sender = new UdpClient())
            {
                byte[] packet = header.Concat(values).ToArray();
                sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, Channel.UdpPortNumber()));
            }
        }

        // Sends (again and again, as a meter source does, so the watchdog keeps still) until the condition holds.
        private static void WaitFor(Func<bool> condition, string what, Action send = null)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), what);
                send?.Invoke();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void DspPacketOverUdpFillsTheDspMetersAndAShortPayloadIsDropped()
        {
            WaitFor(() => MeterSlots.GetRawMeterValue(new MeterEntry(MeterDomain.Core, 3, 12)) == 0.75, "DSP packet not received", () =>
            {
                // Claims outputs 20..23 but carries only three floats.
                Send(0, 3, 20, 23, new[] { 0.1f, 0.2f, 0.3f }.SelectMany(BitConverter.GetBytes).ToArray());
                Send(0, 3, 10, 12, new[] { 0.25f, 0.5f, 0.75f }.SelectMany(BitConverter.GetBytes).ToArray());
            });
            Assert.Equal(0.25, MeterSlots.GetRawMeterValue(new MeterEntry(MeterDomain.Core, 3, 10)));
            Assert.Equal(0.5, MeterSlots.GetRawMeterValueByIndex(11, 3));
            Assert.True(double.IsNaN(MeterSlots.GetRawMeterValue(new MeterEntry(MeterDomain.Core, 3, 20))));
        }

        [Fact]
        public void DawPacketOverUdpFillsLevelPeakAndClipThenTheWatchdogClearsItWhenPacketsStop()
        {
            var fifth = new MeterEntry(MeterDomain.Daw, 0, 5);
            // Three bytes per output: left peak, right peak, clip flag (only 1 counts).
            WaitFor(() => MeterSlots.GetRawPeakOverloadValue(fifth)?.Level == 7, "DAW packet not received",
                    () => Send(2, 0, 5, 6, new byte[] { 7, 9, 1, 4, 2, 2 }));
            var clipped = MeterSlots.GetRawPeakOverloadValue(fifth).Value;
            var sixth = MeterSlots.GetRawPeakOverloadValue(new MeterEntry(MeterDomain.Daw, 0, 6)).Value;
            Assert.Equal((9.0, true), (clipped.Peak, clipped.IsOverload));
            Assert.Equal((4.0, 2.0, false), (sixth.Level, sixth.Peak, sixth.IsOverload));

            // No packet for 500 ms: the DAW cache is reset.
            WaitFor(() => double.IsNaN(MeterSlots.GetRawPeakOverloadValue(fifth).Value.Level), "DAW meters not cleared");
        }
    }
}
