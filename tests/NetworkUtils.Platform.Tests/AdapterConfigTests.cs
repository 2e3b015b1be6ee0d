using System.Collections.Generic;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using Xunit;

namespace NetworkUtils.Platform.Tests
{
    /// <summary>An adapter's configuration as the settings watcher updates it.</summary>
    public class AdapterConfigTests
    {
        static AdapterConfig NewConfig() => new AdapterConfig("001B44113AB7", "Ethernet");

        static IAdapterChangeReceiver Watched(AdapterConfig config) => config;

        [Fact]
        public void NewIpSettingsAreStoredAndAnnouncedOnce()
        {
            var config = NewConfig();
            var settingsEvents = new List<IpSettings>();
            var addressEvents = new List<IpAddressChangeEventArgs>();
            config.IpSettingsChanged += (s, e) => settingsEvents.Add(e.NewIpSettings);
            config.IpAddressChanged += (s, e) => addressEvents.Add(e);

            Watched(config).IpSettingsChanged(new IpSettings("127.0.0.1") { NetMask = "255.0.0.0", IpEnabled = true });
            Watched(config).IpSettingsChanged(new IpSettings("127.0.0.1") { NetMask = "255.0.0.0", IpEnabled = true });

            Assert.Equal("127.0.0.1", config.IpAddress);
            Assert.Equal("255.0.0.0", Assert.Single(settingsEvents).NetMask);
            Assert.Equal("0.0.0.0", Assert.Single(addressEvents).OldIpAddress);
        }

        [Fact]
        public void AddressConflictIsACriticalErrorUntilCleared()
        {
            var config = NewConfig();
            var errors = new List<string>();
            config.AdapterSettingsError += (s, e) => errors.Add(e);

            config.UpdateIpSettings(new IpSettings("127.0.0.1") { HasIpAddressConflict = true });
            Assert.True(config.HasCriticalSettingsError);
            Assert.Contains("Ethernet", Assert.Single(errors));

            config.UpdateIpSettings(new IpSettings("127.0.0.1"));
            Assert.False(config.HasCriticalSettingsError);
            Assert.Equal("", config.LastOperatingSystemSettingsErrorStr);
        }

        [Fact]
        public void HealthyHardwareMakesTheAdapterAvailable()
        {
            var config = NewConfig();
            var hardware = new List<HwSettings>();
            var availability = new List<bool>();
            config.HwSettingsChanged += (s, e) => hardware.Add(e.NewHwSettings);
            config.AvailabilityChanged += (s, e) => availability.Add(e.AdapterAvailable);
            Assert.Single(hardware);
            Assert.Empty(availability);

            Watched(config).HardwareSettingsChanged(new HwSettings { MacAddress = "001B44113AB7", Availability = DeviceAvailablity.RunningOrFullPower });

            Assert.True(config.AvailableForUse);
            Assert.Equal(new[] { true }, availability);
            Assert.Equal("001B44113AB7", hardware[1].MacAddress);

            var late = new List<bool>();
            config.AvailabilityChanged += (s, e) => late.Add(e.AdapterAvailable);
            Assert.Equal(new[] { true }, late);
        }

        [Fact]
        public void FaultyHardwareLeavesTheAdapterUnavailable()
        {
            var config = NewConfig();
            Watched(config).HardwareSettingsChanged(new HwSettings { ConfigManagerErrCode = ConfigManagerErrorCode.DeviceIsDisabled, Availability = DeviceAvailablity.RunningOrFullPower });
            Assert.False(config.AvailableForUse);
        }

        [Fact]
        public void SubnetClashIsAnnouncedOnlyWhenItChanges()
        {
            var config = NewConfig();
            var raised = 0;
            config.IpSubnetIsClashingChange += (s, e) => raised++;

            config.SetSubnetClashStatus(true, "same subnet as LAN");
            config.SetSubnetClashStatus(true, "same subnet as LAN");
            config.SetSubnetClashStatus(false, null);

            Assert.Equal(2, raised);
            Assert.False(config.IpSubnetIsClashing);
        }
    }
}
