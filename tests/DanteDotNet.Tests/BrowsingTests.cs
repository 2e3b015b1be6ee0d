using System.Collections.Concurrent;
using System.Linq;
using DanteApi;
using PRIRORA.DanteDotNet.Browsing;
using Xunit;
using static PRIRORA.DanteDotNet.Tests.NoAdapterConfiguration;

namespace PRIRORA.DanteDotNet.Tests
{
    public class BrowsingTests
    {
        [Fact]
        public void DeviceIsBrowsedOnlineThenRemoved()
        {
            Install();
            var added = new ConcurrentQueue<string>();
            var removed = new ConcurrentQueue<string>();
            DanteAPI.Browser.NodeAdded += (s, e) => added.Enqueue(((DanteFacade.Browsing.Device)e.Node).Name);
            DanteAPI.Browser.NodeRemoved += (s, e) => removed.Enqueue(((DanteFacade.Browsing.Device)e.Node).Name);
            DanteAPI.StartBrowsing();

            var sim = new SimDevice { Name = "browsed-1", DefaultName = "B1", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x21 } };
            DanteNetwork.Add(sim);
            Assert.True(Until(() => added.Contains("browsed-1")));
            Assert.True(Until(() => DanteAPI.Browser.GetDeviceNetworkStatus("browsed-1") == NodeNetworkStatus.Online));
            Assert.Equal("browsed-1", DeviceExtensions.ResolveIdToName(new DanteFacade.DeviceId(sim.DeviceId)));

            DanteNetwork.Remove(sim);
            Assert.True(Until(() => removed.Contains("browsed-1")));
            // A name that no valid device has reports no status.
            Assert.Equal(NodeNetworkStatus.Unknown, DanteAPI.Browser.GetDeviceNetworkStatus("browsed-1"));
        }

        [Fact]
        public void DeviceIsBrowsedAfterBrowsingIsStoppedAndStartedAgain()
        {
            Install();
            var added = new ConcurrentQueue<string>();
            DanteAPI.Browser.NodeAdded += (s, e) => added.Enqueue(((DanteFacade.Browsing.Device)e.Node).Name);
            DanteAPI.StartBrowsing();
            DanteAPI.StopBrowsing();
            DanteAPI.StartBrowsing();

            var sim = new SimDevice { Name = "browsed-2", DefaultName = "B2", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x22 } };
            DanteNetwork.Add(sim);
            Assert.True(Until(() => added.Contains("browsed-2")));
            DanteNetwork.Remove(sim);
        }
    }
}
