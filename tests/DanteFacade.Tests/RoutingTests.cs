using System;
using System.Diagnostics;
using System.Threading;
using DanteApi;
using DanteFacade.Routing;
using Xunit;

namespace DanteFacade.Tests
{
    public class RoutingTests
    {
        class TestDevices : Devices
        {
            public TestDevices(DapiEnvironment environment) : base(environment, 8)
            {
                SetTrace(new TraceSource("DanteFacade.Tests"));
            }

            public void SetLimit(ValueRequest<uint> request) => SetRequestLimit(request);
        }

        class TestDevice : Device
        {
            public int CanCommunicateChanges;
            public bool CloseOnCancel;

            public TestDevice(Devices devices) : base(new int[0], devices) { }

            public void Open(OpenRemoteRequest request) => OpenRemote(request);
            public void Cancel(Request request) => CancelRequest(request, true);

            protected override void HandleCanCommunicateChanged() => CanCommunicateChanges++;
            protected override void RefreshTxChannels() { }
            protected override void RefreshRxChannels() { }
            protected override void RefreshTxLabels() { }
            protected override void TxChannelMarkStale(uint index) { }
            protected override void RxChannelMarkStale(uint index) { }
            protected override void InvalidateAllChannels() { }
            // Another thread closes the device just as a request is being cancelled.
            protected override void TraceEvent(Enum level, int id, string message)
            {
                if (!CloseOnCancel || !message.Contains("cancelling")) return;
                CloseOnCancel = false;
                var closer = new Thread(Close);
                closer.Start();
                closer.Join();
            }
            // A resolved device is queried for its capabilities, as the device layer does, which makes it active.
            protected override void QueryCapabilities() => QueryCapabilities(new QueryCapabilitiesRequest());
            protected override void UpdateStaleComponent(DeviceComponentId deviceComponentId) { }
        }

        [Fact]
        public void DeviceOpenedBeforeItAppearsBecomesActiveAndCloses()
        {
            using (var environment = new DapiEnvironment())
            using (var devices = new TestDevices(environment))
            {
                var runtime = new TestRuntime(environment);
                var device = new TestDevice(devices);
                var request = new OpenRemoteRequest("amp-1", false);
                device.Open(request);

                Assert.True(request.WasSuccessful);
                Assert.True(device.IsOpen);
                Assert.Equal(DeviceState.Resolving, device.State);
                Assert.False(device.CanCommunicate);
                Assert.Same(device, Device.GetByHandle(device.DapiResourceId));

                var sim = new SimDevice { Name = "amp-1", TxChannels = 16, RxChannels = 8, RxLatencyUs = 2000 };
                DanteNetwork.Add(sim);
                runtime.Pump();

                Assert.Equal(DeviceState.Active, device.State);
                Assert.True(device.CanCommunicate);
                Assert.Equal(1, device.CanCommunicateChanges);
                Assert.Equal(16, device.TxChannelCount);
                Assert.Equal(8, device.RxChannelCount);
                Assert.Equal(2000u, device.RxProperties.DefaultLatency);
                // Resolved, then active.
                Assert.Equal(2u, device.ChangeFlagCount(DeviceChangeFlag.State));

                IntPtr handle = device.DapiResourceId;
                device.Dispose();
                Assert.False(device.IsOpen);
                Assert.Null(Device.GetByHandle(handle));
                DanteNetwork.Remove(sim);
            }
        }

        [Fact]
        public void RequestLimitNotGrantedIsOutOfRangeAndKeepsTheLimit()
        {
            using (var environment = new DapiEnvironment())
            using (var devices = new TestDevices(environment))
            {
                var granted = new ValueRequest<uint>(64);
                devices.SetLimit(granted);
                var refused = new ValueRequest<uint>(500);
                devices.SetLimit(refused);

                Assert.Equal(Result.AUD_SUCCESS, granted.Result);
                Assert.Equal(Result.AUD_ERR_RANGE, refused.Result);
                Assert.Equal(64u, devices.RequestLimit);
            }
        }

        [Fact]
        public void ComponentIsNotMarkedStaleBeforeCapabilitiesAreQueried()
        {
            using (var environment = new DapiEnvironment())
            using (var devices = new TestDevices(environment))
            {
                var device = new TestDevice(devices);
                device.Open(new OpenRemoteRequest("amp-2", false));

                Assert.False(device.MarkComponentAsStale(DeviceComponentId.Properties, new uint[0]));
                Assert.Equal(0u, device.MarkedComponentStaleCount(DeviceComponentId.Properties));
                device.Dispose();
            }
        }

        [Fact]
        public void ARequestTimingOutAsTheDeviceClosesIsAnsweredAsTimedOut()
        {
            using (var environment = new DapiEnvironment())
            using (var devices = new TestDevices(environment))
            {
                var device = new TestDevice(devices);
                device.Open(new OpenRemoteRequest("amp-3", false));
                var request = new PerformanceRequest();
                device.CloseOnCancel = true;

                device.Cancel(request);

                Assert.False(device.IsOpen);
                Assert.Equal(Result.AUD_ERR_TIMEDOUT, request.Result);
            }
        }
    }
}
