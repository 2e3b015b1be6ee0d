using System;
using System.Linq;
using DanteApi;
using DanteFacade;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Network;
using Xunit;
using static PRIRORA.DraneNo.Metering.Tests.Meters;

namespace PRIRORA.DraneNo.Metering.Tests
{
    /// <summary>A Dante device on the simulated network, browsed, and the metering server started over a connected ConMon client.</summary>
    public sealed class MeteredDevice : IDisposable
    {
        public readonly SimDevice Device = new SimDevice { Name = "metered-1", DefaultName = "M1", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x31 } };
        public DeviceId Id => new DeviceId(Device.DeviceId);

        public MeteredDevice()
        {
            NetworkInterfaceManager.NetworkAdapterConfigurationProvider = new NoAdapterConfiguration();
            NetworkInterfaceManager.NetworkAdapterMonitor = new AllIpEnabledNetworkAdapterMonitor();
            DanteAPI.StartBrowsing();
            DanteNetwork.Add(Device);
            DanteAPI.StartConMonClient();
            Assert.True(Until(() => DanteAPI.ConMonClient.State == DanteFacade.ConMon.ClientState.Connected), "connected");
            Assert.True(Until(() => DeviceExtensions.ResolveIdToName(Id) == Device.Name), "browsed");
            MeteringServer.Instance.Start();
        }

        public void Dispose()
        {
            MeteringServer.Instance.Stop();
            DanteNetwork.Remove(Device);
        }
    }

    public class MeteringServerTests : IClassFixture<MeteredDevice>
    {
        private readonly MeteredDevice metered;

        public MeteringServerTests(MeteredDevice metered) { this.metered = metered; }

        private bool Send(byte[] tx, byte[] rx) => SimMetering.Send(metered.Device, tx, rx) > 0;

        [Fact]
        public void ADevicesMeteringMessageIsStoredInItsClientsSlots()
        {
            // Transmit channels 1 and 2, then receive channel 0, on three slots.
            var client = new TestClient(metered.Id, 3, new DanteChannelRanges(new RangeSpecifier(2, 1), new RangeSpecifier(1)));
            Assert.True(MeteringServer.Instance.ConnectClient(client));
            int[] slots = client.SlotRange.Numbers.ToArray();
            try
            {
                Assert.True(Until(() => Send(new byte[] { 3, 6, 9 }, new byte[] { 12, 15 }) && Slot(slots[2]).Level == -12));
                Assert.Equal(new double[] { -6, -9, -12 }, slots.Select(n => Slot(n).Level));
                Assert.All(slots, n => Assert.False(Slot(n).IsOverload));
            }
            finally
            {
                MeteringServer.Instance.DisconnectClient(client);
            }
        }

        [Fact]
        public void AClippedChannelLatchesItsSlotsOverloadAndNotifiesItsHandlersUntilReset()
        {
            var client = new TestClient(metered.Id, 1, new DanteChannelRanges(new RangeSpecifier(0), new RangeSpecifier(1)));
            Assert.True(MeteringServer.Instance.ConnectClient(client));
            int slot = client.SlotRange.Numbers.Single();
            var handler = new OverloadHandler(slot);
            SignalOverloadListenerRegistry.Instance.RegisterHandler(handler);
            try
            {
                Assert.True(Until(() => Send(new byte[0], new byte[] { DanteApiNative.CONMON_METERING_PEAK_CLIP }) && handler.Overloads > 0));
                Assert.True(Slot(slot).IsOverload);

                // A level under full scale leaves the overload latched.
                Assert.True(Until(() => Send(new byte[0], new byte[] { 20 }) && Slot(slot).Level == -20));
                Assert.True(Slot(slot).IsOverload);

                Assert.True(SlotUpdater.Instance.ResetLatchedOverload(slot));
                Assert.False(Slot(slot).IsOverload);
            }
            finally
            {
                SignalOverloadListenerRegistry.Instance.DeregisterHandler(handler);
                MeteringServer.Instance.DisconnectClient(client);
            }
            Assert.Null(SignalOverloadListenerRegistry.Instance.GetHandlers(slot));
            Assert.Throws<ArgumentException>(() => SignalOverloadListenerRegistry.Instance.RegisterHandler(new OverloadHandler(-1)));
        }
    }

    public class SlotNumberTests
    {
        // Devices that are not on the network: clients of them take slots, no channel subscription.
        private static readonly DeviceId DeviceA = new DeviceId(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x41 });
        private static readonly DeviceId DeviceB = new DeviceId(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x42 });

        [Fact]
        public void ClientsTakeTheLowestFreeSlotNumbersAndGiveThemBackOnLeaving()
        {
            var a = new TestClient(DeviceA, 3);
            var b = new TestClient(DeviceA, 2);
            int changes = 0;
            a.SlotRange.NumbersChanged += (s, e) => changes++;
            try
            {
                Assert.True(MeteringServer.Instance.ConnectClient(a));
                Assert.True(MeteringServer.Instance.ConnectClient(b));
                Assert.False(MeteringServer.Instance.ConnectClient(a));
                Assert.Equal(new[] { 1, 2, 3 }, a.SlotRange.Numbers);
                Assert.Equal(new[] { 4, 5 }, b.SlotRange.Numbers);

                MeteringServer.Instance.DisconnectClient(a);
                Assert.Equal(new[] { 0, 0, 0 }, a.SlotRange.Numbers);
                Assert.Equal(2, changes);
                Assert.Equal(1, a.Drops);

                var c = new TestClient(DeviceB, 2);
                Assert.True(MeteringServer.Instance.ConnectClient(c));
                Assert.Equal(new[] { 1, 2 }, c.SlotRange.Numbers);
            }
            finally
            {
                MeteringServer.Instance.Stop();
            }
            Assert.Equal(1, b.Drops);
        }

        [Fact]
        public void SlotNumbersEndAt8191AndAClientBeyondIsRefused()
        {
            var all = new TestClient(DeviceA, 8191);
            var over = new TestClient(DeviceB, 1);
            try
            {
                Assert.True(MeteringServer.Instance.ConnectClient(all));
                Assert.Equal(8191, all.SlotRange.Numbers.Last());

                Assert.False(MeteringServer.Instance.ConnectClient(over));
                Assert.Equal(new[] { 0 }, over.SlotRange.Numbers);
                // The refused client was not kept: leaving drops nothing.
                MeteringServer.Instance.DisconnectClient(over);
                Assert.Equal(0, over.Drops);
            }
            finally
            {
                MeteringServer.Instance.Stop();
            }
        }
    }
}
