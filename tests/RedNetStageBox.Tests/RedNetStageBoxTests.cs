using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using DanteApi;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using Xunit;

namespace RedNetStageBox.Tests
{
    public class RedNetStageBoxTests
    {
        private static readonly byte[] Id = { 0, 0, 0, 0, 0, 0, 0, 0x58 };

        /// <summary>
        /// One MP8R on the stand-in network, shared by the tests (a second box of the same model would take
        /// over the first one's driver while this build's drivers stay offline). Its ConMon device is set
        /// online as the Dante devices host would set it: this build's host never reports itself online.
        /// </summary>
        private static readonly Lazy<Tuple<DanteDeviceDriver, SimDevice>> Mp8r = new Lazy<Tuple<DanteDeviceDriver, SimDevice>>(() =>
        {
            Assert.NotNull(Server.Environment.Value);
            var device = new SimDevice { Name = "mp8r-stage", DefaultName = "MP8R", DeviceId = Id,
                ManufacturerId = System.Text.Encoding.ASCII.GetBytes("Focusrit"), ModelId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 18 } };
            DanteNetwork.Add(device);
            DanteDeviceDriver driver = null;
            Assert.True(Server.Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>().FirstOrDefault(d => d.Name == device.Name)) != null
                && driver.DeviceIODriversReady && driver.NodeNetworkStatus == NodeNetworkStatus.Online));
            driver.ConMonDeviceHost.ConMonDevice.IsOnline = true;
            return Tuple.Create(driver, device);
        });

        private static T Parameter<T>(int channel, string name) where T : DeviceParameter =>
            (T)Mp8r.Value.Item1.DeviceIOCollections.Single().Inputs.ElementAt(channel).DeviceParameters.Single(p => p.Name == "MP8R." + name);

        private static IConMonValueManager Manager(DeviceParameter parameter) => ((ISupportsConMonValueManager)parameter).ConMonValueManager;

        /// <summary>The RedNet commands (command, 0, channel, value) that the box has taken.</summary>
        private static byte[][] Commands()
        {
            var device = Mp8r.Value.Item2;
            lock (device.ControlMessages)
                return device.ControlMessages.Select(m => m.Body).Where(b => b.Length >= 20 && b[7] == 6).Select(b => b.Skip(16).Take(4).ToArray()).ToArray();
        }

        // An MP8R found on the network gets 135's driver, with gain, pad and phantom power on each of its
        // eight inputs; with no licence granted they are all read-only, so a gain or phantom power set
        // through the driver is refused and no command for that input reaches the box.
        [Fact]
        public void FoundMp8rGetsItsDriverButWithoutTheLicenceNoSetReachesTheBox()
        {
            DanteDeviceDriver driver = Mp8r.Value.Item1;

            Assert.Equal("Mp8rDeviceDriver", driver.GetType().Name);
            Assert.Equal(8, driver.DeviceIOCollections.Single().Inputs.Count());
            Assert.False(LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.RedNetMp8r));
            Assert.All(driver.DeviceIOCollections.Single().Inputs.SelectMany(i => i.DeviceParameters), p => Assert.True(p.IsReadOnly));
            Assert.False(Parameter<GainDeviceParameter>(1, "MicGain").RequestSet(40f));
            Assert.False(Parameter<SwitchDeviceParameter>(1, "PhantomPower").RequestSet(true));
            Thread.Sleep(300);
            Assert.DoesNotContain(Commands(), c => c[2] == 1);
        }

        // The value manager behind an input's control sends a request as the input's RedNet command (gain
        // truncated to whole dB); requests made while a write settles are coalesced, only the latest going
        // out when the 256 ms window ends; a request for the value last sent is not sent again.
        [Fact]
        public void InputRequestsGoOutAsRedNetCommandsCoalescedAndNotRepeated()
        {
            var gain = Manager(Parameter<GainDeviceParameter>(2, "MicGain"));
            var pad = Manager(Parameter<SwitchDeviceParameter>(5, "Pad"));

            gain.RequestSetState(40.7f, true, true);
            Thread.Sleep(20);
            gain.RequestSetState(50f, true, true);
            Thread.Sleep(20);
            gain.RequestSetState(55f, true, true);
            pad.RequestSetState(true, true, true);
            Thread.Sleep(600);
            gain.RequestSetState(55f, true, true);
            Thread.Sleep(300);

            Assert.Equal(new[] { new byte[] { 9, 0, 2, 40 }, new byte[] { 10, 0, 5, 1 }, new byte[] { 9, 0, 2, 55 } },
                Commands().Where(c => c[2] == 2 || c[2] == 5));
        }

        // A request for the value an input already holds sends nothing and leaves no request pending, so
        // what the box reports is applied again.
        [Fact]
        public void ARequestForTheHeldValueLeavesNoRequestPending()
        {
            var gain = Manager(Parameter<GainDeviceParameter>(3, "MicGain"));

            gain.RequestSetState(30f, true, true);
            Thread.Sleep(300);
            gain.RequestSetState(30f, true, true);

            Assert.True(gain.ShouldApplyReceivedState(30f));
        }

        // A unit-change report from the box sets each input's gain, pad and phantom power from that input's
        // block (a nonzero pad or phantom byte is on), the licence lock notwithstanding.
        [Fact]
        public void UnitChangeFromTheBoxSetsEachInputFromItsOwnBlock()
        {
            Assert.NotNull(Mp8r.Value);
            // Header (size, type 3 unit change, unit 8 MP8R, sequence), then 49's eight 16-byte channel blocks and the unit's state.
            var body = new byte[176];
            new byte[] { 0, 0, 0, 160, 0, 0, 0, 3, 0, 0, 0, 8, 0, 0, 0, 1 }.CopyTo(body, 0);
            for (int channel = 0; channel < 8; channel++)
            {
                body[16 + 16 * channel + 1] = (byte)(20 + channel);          // gain, big-endian
                body[16 + 16 * channel + 5] = (byte)(channel == 3 ? 1 : 0);  // phantom
                body[16 + 16 * channel + 7] = (byte)(channel == 6 ? 2 : 0);  // pad
            }

            // Unit changes are held back while a command settles, so the box repeats its report until one lands.
            Assert.True(Server.Until(() => { Receive(body); return Parameter<GainDeviceParameter>(7, "MicGain").FormattedValue == 27f; }));

            Assert.Equal(new[] { 20f, 21f, 22f, 23f, 24f, 25f, 26f, 27f }, Enumerable.Range(0, 8).Select(c => Parameter<GainDeviceParameter>(c, "MicGain").FormattedValue));
            Assert.Equal(new[] { 3 }, Enumerable.Range(0, 8).Where(c => Parameter<SwitchDeviceParameter>(c, "PhantomPower").FormattedValue));
            Assert.Equal(new[] { 6 }, Enumerable.Range(0, 8).Where(c => Parameter<SwitchDeviceParameter>(c, "Pad").FormattedValue));
        }

        /// <summary>
        /// A RedNet control message from the box, handed to the RedNet vendor handler as the ConMon client hands
        /// it (this build's stand-in network carries no control messages from devices).
        /// </summary>
        private static unsafe void Receive(byte[] body)
        {
            var head = new byte[] { 82, 101, 100, 110, 101, 116, 0, 0 }.Concat(Id)
                .Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                var message = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, new[] { message });
            }
        }
    }
}
