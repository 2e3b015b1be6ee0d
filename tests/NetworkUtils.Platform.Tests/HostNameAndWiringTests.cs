using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TalbeVik;
using Singleton = PRIRORA.UtilsLib.Singleton<PRIRORA.NetworkUtils.Platform.HostNameUtils>;
using Xunit;

namespace NetworkUtils.Platform.Tests
{
    /// <summary>Console names, and the wiring order of the console's adapters.</summary>
    public class HostNameAndWiringTests
    {
        [Fact]
        public void WindowsHostNameRules()
        {
            Assert.True(HostNameUtils.StringIsValidWindowsHostName("LIVE-1A2B"));
            Assert.True(HostNameUtils.StringIsValidWindowsHostName("SYST-0123456789"));
            Assert.False(HostNameUtils.StringIsValidWindowsHostName(""));
            Assert.False(HostNameUtils.StringIsValidWindowsHostName("-ABC"));
            Assert.False(HostNameUtils.StringIsValidWindowsHostName("CONSOLE-NAME-LONG"));
            Assert.False(HostNameUtils.StringIsValidWindowsHostName("A_B"));
        }

        [Fact]
        public void MachineIsNotRenamedOffAConsole()
        {
            ProcessUtil.SetHardwarePlatform(HardwarePlatform.PC);
            ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
            Assert.False(Singleton.Instance.SetNewMachineName("SYST-3AB7"));
        }

        [Fact]
        public void DfiBoardAdaptersAreOrderedByDescription()
        {
            var detection = new BroadcastFppAdapterDetection();
            Assert.Equal(1, detection.IdentifyAdapterPcbOrder("Intel(R) Ethernet Connection I217-LM", @"PCI\VEN_8086&DEV_153A&SUBSYS_153A8086&REV_04\3&11583659&0&C8"));
            Assert.Equal(0, detection.IdentifyAdapterPcbOrder("USB Ethernet", @"USB\VID_0B95&PID_1790\000001"));
        }
    }
}
