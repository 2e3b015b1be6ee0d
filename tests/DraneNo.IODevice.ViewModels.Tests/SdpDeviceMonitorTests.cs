using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace DraneNo.IODevice.ViewModels.Tests
{
    public class SdpDeviceMonitorTests
    {
        private static readonly Classification Sessions = new Classification("RTP SDP", false);

        private static SdpDeviceListValueEventArgs List(params Tuple<int, SdpDeviceInformation>[] devices) =>
            new SdpDeviceListValueEventArgs(new List<Tuple<int, SdpDeviceInformation>>(devices));

        private static Tuple<int, SdpDeviceInformation> Device(int index, string name, uint sampleRate) =>
            Tuple.Create(index, new SdpDeviceInformation(name, "Studio feed", "127.0.0.1", "42", 8, sampleRate, "0", "239.1.1.1 : 5004", string.Empty));

        // The server's SDP device list, sent whole each time, is kept by device index: a list that changes nothing
        // raises no change, a device left out of the list is dropped, and only a session (output) of the "RTP SDP"
        // classification is looked up.
        [Fact]
        public void TheMonitorKeepsTheServersSdpDevicesByIndexAndTellsOnlyOfChanges()
        {
            TestMenu.Start();
            var list = new ServerFunction(new FunctionId("SdpDeviceList", AssignerRegularity.Low, AssignerRegularityHelper.Min(AssignerRegularity.Low), 0));
            var monitor = new SdpDeviceMonitor();
            var changes = 0;
            monitor.SdpDevicesChanged += (s, e) => changes++;
            monitor.Initialise();

            list.SendToDisplays(List(Device(1, "Cam 1", 48000), Device(2, "Cam 2", 12345)));
            Assert.Equal(1, changes);
            var cam2 = monitor.GetMatchingSdpDeviceViewModel(Sessions, "Cam 2");
            Assert.Equal("8", cam2.SessionNumChannels);
            Assert.Equal(string.Empty, cam2.SessionSampleRate);
            Assert.NotEqual(string.Empty, monitor.GetMatchingSdpDeviceViewModel(Sessions, "Cam 1").SessionSampleRate);
            Assert.Null(monitor.GetMatchingSdpDeviceViewModel(new Classification("RTP SDP"), "Cam 2"));

            list.SendToDisplays(List(Device(1, "Cam 1", 48000), Device(2, "Cam 2", 12345)));
            Assert.Equal(1, changes);

            list.SendToDisplays(List(Device(2, "Cam 2", 12345)));
            Assert.Equal(2, changes);
            Assert.Null(monitor.GetMatchingSdpDeviceViewModel(Sessions, "Cam 1"));
            Assert.Same(cam2, monitor.GetMatchingSdpDeviceViewModel(Sessions, "Cam 2"));
        }
    }
}
