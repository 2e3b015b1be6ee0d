using System;
using System.Linq;
using PRIRORA.DspIO;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace PRIRORA.BulkIO.Tests
{
    [CollectionDefinition("Madi")]
    public sealed class MadiCollection : ICollectionFixture<MadiFixture> { }

    [Collection("Madi")]
    public class MadiPortTests
    {
        private readonly MadiFixture fixture;

        public MadiPortTests(MadiFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>A fitted card of MADI ports joined to the server as the bulk I/O controller (030) joins it.</summary>
        private MadiCard JoinCard(MadiClock clock, int cardIndex, params int[] connectorIndices)
        {
            var card = new MadiCard(cardIndex, MadiFixture.Connectors(clock, connectorIndices)) { Name = "MADI " + cardIndex };
            card.IsFitted = true;
            foreach (var port in card.MadiPorts)
            {
                port.IntegrateIntoEnvironment(new ServerEnvironment(), fixture.SubHost);
            }
            return card;
        }

        // Each port of a MADI card joins the IO net as a slot named after the port, with one input
        // and one output per connected channel, each carrying an audio component that the DSP IO
        // registry resolves to the connector's routable input or output on its TDM slot.
        [Fact]
        public void RegistersAMadiPortAsIONetInputsAndOutputs()
        {
            var card = JoinCard(new MadiClock(SampleRate.Rate48KHZ), 0, 0, 1);
            var port = card.Port(0);
            var domains = port.MadiPortNetDomains;

            Assert.True(MadiFixture.IsPublished(domains.NetSlot));
            Assert.Equal(1, domains.NetSlot.Number);
            Assert.Equal("MADI 0 Port 1", domains.NetSlot.Name);
            Assert.True(domains.NetSlot.IsConnected);

            var inputs = port.MadiConnector.AllRoutableInputs;
            var outputs = port.MadiConnector.AllRoutableOutputs;
            Assert.Equal(64, domains.InputDomains.Length);
            Assert.Equal(64, domains.OutputDomains.Length);
            for (var channel = 0; channel < 64; channel++)
            {
                var input = domains.InputDomains[channel];
                var output = domains.OutputDomains[channel];
                Assert.True(MadiFixture.IsPublished(input) && MadiFixture.IsPublished(output));
                Assert.True(((Io)input.Parent).IsConnected && ((Io)output.Parent).IsConnected);
                Assert.Same(inputs[channel], DspIoRegistry.Instance.Sources.GetByAddress(input.Address));
                Assert.Same(outputs[channel], DspIoRegistry.Instance.Dests.GetByAddress(output.Address));
                Assert.True(inputs[channel].GetDspOutputSlot(out var slot));
                Assert.Equal(channel, slot);
            }

            // The second port's channels follow on: TDM slots and numbers from 65.
            var second = card.Port(1).MadiPortNetDomains;
            Assert.Equal(2, second.NetSlot.Number);
            Assert.Equal("65", second.NumberedInputDomains[0].Name);
            Assert.True(card.Port(1).MadiConnector.AllRoutableInputs[0].GetDspOutputSlot(out var secondSlot));
            Assert.Equal(64, secondSlot);
        }

        // At double speed a connector carries 32 channels: the rest are disconnected in the IO net,
        // the connected ones move to the rate's TDM slots and the ports are numbered on from 33.
        [Fact]
        public void ASampleRateChangeRewiresAndRenumbersThePortChannels()
        {
            var clock = new MadiClock(SampleRate.Rate48KHZ);
            var card = JoinCard(clock, 1, 2, 3);

            clock.Set(SampleRate.Rate96KHZ);

            var port = card.Port(1);
            var ios = port.MadiPortNetDomains.NumberedInputDomains.Cast<Io>().ToArray();
            Assert.Equal(32, port.MadiConnector.ConnectedIOCount);
            Assert.Equal("33", ios[0].Name);
            Assert.True(ios[31].IsConnected);
            Assert.False(ios[32].IsConnected);
            Assert.True(port.MadiConnector.AllRoutableInputs[0].GetDspOutputSlot(out var slot));
            Assert.Equal(3 * 32, slot);

            // An unfitted card takes every channel off, whatever the connector carries.
            card.IsFitted = false;
            Assert.False(port.MadiPortNetDomains.NetSlot.IsConnected);
            Assert.DoesNotContain(ios, io => io.IsConnected);
        }

        // A port cleared of its TDM slots (as a Blacklight port's unused MADI ports are) has no channel
        // connected, neither on the connector nor in the IO net.
        [Fact]
        public void AClearedPortHasNoChannelConnected()
        {
            var port = JoinCard(new MadiClock(SampleRate.Rate48KHZ), 4, 8, 9).Port(0);

            port.MadiConnector.DisconnectFromTdmSlots();

            Assert.Empty(port.MadiConnector.ConnectedRoutableInputs);
            Assert.DoesNotContain(port.MadiPortNetDomains.InputDomains, input => ((Io)input.Parent).IsConnected);
        }

        // Once port registration closes, lock reports from the hardware reach the ports by their
        // lock status index, and a card's redundant pair is degraded while redundancy is on and one
        // of its ports has lost lock; the ports' unit memory goes to the port's hook when no
        // device handles it.
        [Fact]
        public void ClosingRegistrationConnectsTheHardwareReportsToThePorts()
        {
            var card = JoinCard(new MadiClock(SampleRate.Rate48KHZ), 2, 4, 5);
            var main = card.Port(0);
            var pair = card.RedundantMadiPortPairs.Single();
            var unaccounted = new System.Collections.Generic.List<int>();
            main.HandleUnaccountedActivityInMemory = (sender, chainIndex, memory, offset) => { unaccounted.Add(chainIndex); return false; };
            var registry = MadiPortRangeDriversRegistry.Instance;
            var lockListener = new MadiPortsSignalLockStatusListener();
            lockListener.SignalLockUpdateHandler.StatusCount = 8;
            registry.RegisterMadiPortRangeDrivers(new[] { card }, fixture.SubHost);

            registry.CloseRegistration();
            main.DevicesHost.AcceptsAttachments = true;
            Assert.Equal(new[] { 0, 1 }, unaccounted);

            main.ConfigureRedundancy(RedundancyScheme.Switched, enable: true);
            lockListener.SignalLockUpdateHandler.ProcessStatusReportedByHardware(4, true, NetworkTypes.Redundancy.RedundancyRank.Main);
            lockListener.SignalLockUpdateHandler.ProcessStatusReportedByHardware(5, true, NetworkTypes.Redundancy.RedundancyRank.Main);
            Assert.Equal(PortLock.Locked, card.Port(1).LockStatus);
            Assert.Equal(RedundantResourcesStatus.Ok, pair.Status);

            lockListener.SignalLockUpdateHandler.ProcessStatusReportedByHardware(5, false, NetworkTypes.Redundancy.RedundancyRank.Main);
            Assert.Equal(RedundantResourcesStatus.Degraded, pair.Status);
            Assert.Equal(RedundantResourcesStatus.Degraded, main.Redundancy.ResourcesStatus);

            Assert.True(main.RequestSetRedundancyEnabled(false));
            Assert.Equal(RedundantResourcesStatus.Ok, pair.Status);
        }

        // A port that fails to join (no DSP IO registry) leaves no slot in the IO net and no
        // environment behind, so it can join again once the registry is there.
        [Fact]
        public void AFailedRegistrationIsRolledBack()
        {
            var card = new MadiCard(3, MadiFixture.Connectors(new MadiClock(SampleRate.Rate48KHZ), 6)) { IsFitted = true };
            var port = card.Port(0);

            Assert.ThrowsAny<Exception>(() => port.IntegrateIntoEnvironment(new ServerEnvironment(withDspIo: false), fixture.SubHost));
            var slot = port.MadiPortNetDomains.NetSlot;
            Assert.Null(MadiFixture.Domains.GetDomain(slot.Address));
            Assert.Null(port.Environment);
            Assert.False(port.IsIntegratedIntoEnvironment);

            port.IntegrateIntoEnvironment(new ServerEnvironment(), fixture.SubHost);
            Assert.True(MadiFixture.IsPublished(port.MadiPortNetDomains.NetSlot));
            Assert.Equal(64, port.MadiPortNetDomains.InputDomains.Count(MadiFixture.IsPublished));
        }
    }
}
