using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.RoutingEngine.IO;
using Xunit;

namespace PRIRORA.Blacklight.Tests
{
    [CollectionDefinition("Blacklight")]
    public sealed class BlacklightCollection : ICollectionFixture<BlacklightFixture> { }

    // Each test works on its own Blacklight port: 0 registration, 1 TDM layout, 2 detection, 3 lock.
    [Collection("Blacklight")]
    public class BlacklightPortTests
    {
        private readonly BlacklightFixture fixture;

        public BlacklightPortTests(BlacklightFixture fixture)
        {
            this.fixture = fixture;
        }

        private static int Slot(PrimaryMadiPortDriver madiPort)
        {
            Assert.True(madiPort.MadiConnector.AllRoutableInputs[0].GetDspOutputSlot(out var slot));
            return slot;
        }

        // A built Blacklight port holds its 512 channels at its Blacklight terminal (port number + 1),
        // and each of its MADI ports is in the IO net as a slot of 64 inputs and outputs that resolve
        // to the same card IO.
        [Fact]
        public void RegistersABlacklightPortAsIONetInputsAndOutputs()
        {
            var port = fixture.Main(0);
            var madiPorts = port.MadiOnBlacklight.PrimaryMadiPortDrivers.Cast<MainDspCorePrimaryMadiPortDriver>().ToArray();
            var terminal = fixture.ConnectionFactory.GetLocalBlacklightTerminal(port);
            var inputs = madiPorts.SelectMany(p => p.MadiConnector.AllRoutableInputs).ToArray();
            var outputs = madiPorts.SelectMany(p => p.MadiConnector.AllRoutableOutputs).ToArray();

            Assert.Equal(1, terminal.Port);
            Assert.Equal(512, inputs.Length);
            for (short slot = 0; slot < 512; slot++)
            {
                Assert.Same(inputs[slot], DspAudioSlotAssignmentRegistry.Sources.GetAssignment(new TerminalSlot(terminal, slot)));
                Assert.Same(outputs[slot], DspAudioSlotAssignmentRegistry.Dests.GetAssignment(new TerminalSlot(terminal, slot)));
            }

            port.MadiOnBlacklight.IsFitted = true;
            Assert.True(port.IsFitted);
            foreach (var madiPort in madiPorts)
            {
                var domains = madiPort.MadiPortNetDomains;
                Assert.True(BlacklightFixture.IsPublished(domains.NetSlot));
                Assert.Equal(64, domains.InputDomains.Length);
                Assert.Equal(64, domains.OutputDomains.Length);
                for (var channel = 0; channel < 64; channel++)
                {
                    Assert.Same(madiPort.MadiConnector.AllRoutableInputs[channel], DspIoRegistry.Instance.Sources.GetByAddress(domains.InputDomains[channel].Address));
                    Assert.Same(madiPort.MadiConnector.AllRoutableOutputs[channel], DspIoRegistry.Instance.Dests.GetByAddress(domains.OutputDomains[channel].Address));
                }
            }
        }

        // A configured single TDM device powers the primary MADI ports only, and the port lays its
        // connectors on 64-slot blocks from its own start slot (port index x Blacklight channels);
        // at 96 kHz the port carries 256 channels, so only its first four connectors keep slots.
        [Fact]
        public void AConfiguredDeviceLaysTheMadiConnectorsOnThePortsTdmSlots()
        {
            var port = fixture.Main(1);
            var madiPorts = port.MadiOnBlacklight.PrimaryMadiPortDrivers.ToArray();
            fixture.Configuration.Set(2, BlacklightDeviceType.TdmDevice);
            try
            {
                Assert.Equal(BlacklightDeviceType.TdmDevice, port.ConfiguredDeviceType);
                Assert.All(madiPorts, p => Assert.True(p.IsActive));
                Assert.All(port.MadiOnBlacklight.SecondaryMadiPorts, p => Assert.False(p.IsActive));
                Assert.Equal(Enumerable.Range(0, 8).Select(k => 512 + 64 * k), madiPorts.Select(Slot));

                fixture.Environment.Clock.Set(SampleRate.Rate96KHZ);
                Assert.Equal(new[] { 256, 320, 384, 448, 0, 0, 0, 0 }, madiPorts.Select(Slot));
            }
            finally
            {
                fixture.Environment.Clock.Set(SampleRate.Rate48KHZ);
            }
        }

        // The device type is read from the MCU version and the HC bridge type; a change reaches the
        // port through the detection announcer, and a detected device that differs from the
        // configured one is an error. A device with no handler leaves the port inactive.
        [Fact]
        public void DetectsTheDeviceTypeAndFlagsAMismatchWithTheConfiguredOne()
        {
            BlacklightDeviceType? Type(uint lower, uint upper, HcDeviceType hc, BlacklightDeviceLocation location = BlacklightDeviceLocation.External)
            {
                var status = new BlacklightDeviceStatus { DeviceLocation = location };
                status.ForceDeviceType(lower, upper, hc);
                return status.DeviceType;
            }

            Assert.Equal(BlacklightDeviceType.NoDevice, Type(0, 1, HcDeviceType.DanteHcBridge));
            Assert.Equal(BlacklightDeviceType.XliteFako, Type(1, 1, HcDeviceType.None));
            Assert.Equal(BlacklightDeviceType.SixtyTwoXLite, Type(0x7FFF, 0, HcDeviceType.DanteHcBridge));
            Assert.Equal(BlacklightDeviceType.DanteInternal, Type(0x8000, 0, HcDeviceType.DanteHcBridge));
            Assert.Equal(BlacklightDeviceType.DanteSrcOnboard, Type(0x8000, 0, HcDeviceType.DanteHcBridgeSrc, BlacklightDeviceLocation.Internal));
            Assert.Equal(BlacklightDeviceType.NoDevice, Type(0x8000, 0, HcDeviceType.BlacklightBridge));
            Assert.Null(Type(0x8000, 0, HcDeviceType.BlacklightBridgeSrc));

            var port = fixture.Main(2);
            var monitor = (PrimaryBlacklightPortErrorStateMonitor)port.ErrorStateMonitor;
            var changes = 0;
            port.DetectedDeviceTypeChanged += (sender, args) => changes++;

            fixture.Hardware.Report(2, 0x8000, HcDeviceType.DanteHcBridge);
            fixture.Hardware.Report(2, 0x8000, HcDeviceType.DanteHcBridge);
            fixture.Hardware.Report(99, 0x8000, HcDeviceType.DanteHcBridge);
            Assert.Equal(1, changes);
            Assert.Equal(BlacklightDeviceType.DanteInternal, port.DetectedDeviceType);
            Assert.Equal(BlacklightPortMode.NoBlacklight, port.DetectedMode);
            Assert.False(port.IsActive);
            Assert.True(monitor.DeviceErrorState);

            fixture.Hardware.Report(2, 0);
            Assert.Equal(BlacklightDeviceType.NoDevice, port.DetectedDeviceType);
            Assert.False(monitor.DeviceErrorState);
        }

        // Lock reports reach a port by hardware index (even: a main port, odd: its backup), only once
        // the port has a device configured; the lock must match the configuration, and both ports of
        // a redundant pair are in error while their locks differ. Backups are ignored in split mode.
        [Fact]
        public void LockReportsSetThePortsLockAndErrorStates()
        {
            var main = fixture.Main(3);
            var backup = fixture.Backup(3);
            var locks = fixture.Updates.SignalLockUpdateHandler;
            var redundancy = (ICanRequestSetRedundancyEnabledState)fixture.Manager;

            Assert.Equal(9, backup.GlobalIndex);
            Assert.Equal("Backup port 4", backup.Name);
            locks.ProcessStatusReportedByHardware(6, true, RedundancyRank.Main);
            Assert.Equal(PortLock.Unlocked, main.LockStatus);

            fixture.Configuration.Set(4, BlacklightDeviceType.TdmDevice);
            locks.ProcessStatusReportedByHardware(7, true, RedundancyRank.Main);
            Assert.Equal(PortLock.Locked, backup.LockStatus);
            Assert.True(main.ErrorStateMonitor.LockStatusRedundancyPairErrorState);
            Assert.True(backup.ErrorStateMonitor.LockErrorState);

            locks.ProcessStatusReportedByHardware(6, true, RedundancyRank.Main);
            Assert.False(main.ErrorStateMonitor.LockErrorState);
            Assert.False(backup.ErrorStateMonitor.LockErrorState);

            locks.ProcessStatusReportedByHardware(6, false, RedundancyRank.Main);
            Assert.True(main.ErrorStateMonitor.LockConfiguredErrorState);
            Assert.True(backup.ErrorStateMonitor.LockStatusRedundancyPairErrorState);

            try
            {
                Assert.True(redundancy.RequestSetRedundancyEnabled(false));
                Assert.Equal(RedundancyRank.Backup, backup.Redundancy.Rank);
                locks.ProcessStatusReportedByHardware(7, false, RedundancyRank.Main);
                Assert.Equal(PortLock.Locked, backup.LockStatus);
            }
            finally
            {
                redundancy.RequestSetRedundancyEnabled(true);
            }
            Assert.Equal(RedundancyScheme.Switched, main.Redundancy.Scheme);
            Assert.True(main.Redundancy.IsEnabled);
        }

        // Only a port whose MADI card is fitted is offered as a Blacklight sync source (port 1's is never fitted).
        [Fact]
        public void SyncSourcesListOnlyFittedPorts()
        {
            var monitor = new BlacklightSyncSourcesMonitor(new[] { fixture.Main(0), fixture.Main(1) });
            fixture.Main(0).MadiOnBlacklight.IsFitted = true;

            Assert.Equal(new[] { 1 }, monitor.AvailableResources);
        }
    }
}
