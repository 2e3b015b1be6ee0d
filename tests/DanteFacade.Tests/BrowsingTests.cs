using System.Collections.Generic;
using System.Linq;
using DanteApi;
using DanteFacade.Browsing;
using Xunit;

namespace DanteFacade.Tests
{
    public class BrowsingTests
    {
        class TestBrowser : Browser
        {
            public readonly List<string> Events = new List<string>();
            public readonly List<NetworkNode> Nodes = new List<NetworkNode>();

            public TestBrowser(DapiEnvironment environment) : base(environment, false) { }

            protected override void OnNetworkChanged() { }
            protected override void OnNodeAdded(NetworkNode node) { Events.Add("added"); Nodes.Add(node); }
            protected override void OnNodeModified(NetworkNode node) { Events.Add("modified"); Nodes.Add(node); }
            protected override void OnNodeRemoved(NetworkNode node) { Events.Add("removed"); Nodes.Add(node); }
        }

        [Fact]
        public void DeviceIsBrowsedRenamedRemovedAndRevalidated()
        {
            using (var environment = new DapiEnvironment())
            using (var browser = new TestBrowser(environment))
            {
                var runtime = new TestRuntime(environment);
                var sim = new SimDevice { Name = "stagebox-1", DefaultName = "SB-0b17", DeviceId = new byte[] { 0, 0, 0, 0, 0, 11, 23, 140 } };
                DanteNetwork.Add(sim);
                runtime.Pump();

                var device = Assert.IsType<Device>(browser.Nodes.Single());
                Assert.Equal(new[] { "added" }, browser.Events);
                Assert.Equal("SB-0b17", device.DefaultName);
                Assert.Equal(new Id64(new byte[] { 0, 0, 0, 0, 0, 11, 23, 140 }), device.DanteInstanceId.DanteDeviceId);
                Assert.Contains(device, Device.GetAllValidDevices());

                sim.Name = "stagebox-renamed";
                DanteNetwork.Update(sim);
                runtime.Pump();
                Assert.Equal("modified", browser.Events.Last());
                Assert.Equal("stagebox-renamed", device.Name);

                DanteNetwork.Remove(sim);
                runtime.Pump();
                Assert.Equal("removed", browser.Events.Last());
                Assert.True(device.IsInvalidated);
                Assert.Contains(device, Device.GetAllInvalidatedDevices());

                // Seen again under a new handle, it is the same device, reported as modified.
                uint nodeId = device.NetworkNodeId;
                DanteNetwork.Add(sim);
                runtime.Pump();
                Assert.Equal(new[] { "added", "modified", "removed", "modified" }, browser.Events);
                Assert.Same(device, browser.Nodes.Last());
                Assert.False(device.IsInvalidated);
                Assert.Equal(nodeId, device.NetworkNodeId);
                Assert.DoesNotContain(device, Device.GetAllInvalidatedDevices());
                DanteNetwork.Remove(sim);
                runtime.Pump();
            }
        }

        [Fact]
        public void DeviceWithoutDeviceIdIsNotBuilt()
        {
            using (var environment = new DapiEnvironment())
            using (var browser = new TestBrowser(environment))
            {
                var runtime = new TestRuntime(environment);
                var sim = new SimDevice { Name = "no-id", DefaultName = "NOID", DeviceId = null };
                DanteNetwork.Add(sim);
                runtime.Pump();
                DanteNetwork.Remove(sim);
                runtime.Pump();

                Assert.Empty(browser.Events);
            }
        }
    }
}
