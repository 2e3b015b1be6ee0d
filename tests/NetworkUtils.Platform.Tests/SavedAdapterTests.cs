using System.IO;
using System.Threading.Tasks;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TalbeVik;
using Xunit;

namespace NetworkUtils.Platform.Tests
{
    /// <summary>Which adapter plays which role, kept in the config folder across restarts.</summary>
    public class SavedAdapterTests
    {
        const string Mac = "001B44113AB7";

        static string LanFile()
        {
            ProcessUtil.SetHardwarePlatform(HardwarePlatform.PC);
            ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
            var path = Path.Combine(SystemFilePaths.ConfigFileDir, "Embedded_LanAdapter.xml");
            File.Delete(path);
            return path;
        }

        static EmbeddedAdapterUtils Start(DetectionScope scope, bool onDisk) =>
            new EmbeddedAdapterUtils(new BroadcastFppAdapterDetection(), scope, onDisk);

        [Fact]
        public void SavedLanAdapterIsFoundAfterRestartOnceItIsAvailable()
        {
            var path = LanFile();
            try
            {
                Start(DetectionScope.LocalOnly, true).AssignCurrentAdapter(NetAdapterId.Lan, Mac);
                Assert.True(File.Exists(path));

                var restarted = Start(DetectionScope.LocalOnly, true);
                Assert.Null(restarted.FindLatestSavedAdapter(NetAdapterId.Lan));
                Assert.False(restarted.AdaptersAssigned[NetAdapterId.Lan]);

                restarted.StoreAvailableAdapter(Mac, "Ethernet");
                Assert.Equal(Mac, restarted.FindLatestSavedAdapter(NetAdapterId.Lan));
                Assert.True(restarted.AdaptersAssigned[NetAdapterId.Lan]);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void SelectionStaysInMemoryWhenNotSavedOnDisk()
        {
            var path = LanFile();
            var utils = Start(DetectionScope.LocalOnly, false);
            utils.AssignCurrentAdapter(NetAdapterId.Lan, Mac);
            Assert.False(File.Exists(path));
            Assert.Equal(Mac, utils.GetCurrentSavedAdapter(NetAdapterId.Lan).GetAdapterUniqueIdentifier());
        }

        [Fact]
        public void BlankIdentifierLeavesTheRoleUnassigned()
        {
            LanFile();
            var utils = Start(DetectionScope.LocalOnly, false);
            utils.AssignCurrentAdapter(NetAdapterId.Lan, " ");
            Assert.False(utils.AdaptersAssigned[NetAdapterId.Lan]);
        }

        [Fact]
        public void ScopeDecidesWhichRolesAreTracked()
        {
            LanFile();
            Assert.Equal(6, Start(DetectionScope.All, false).AdaptersAssigned.Count);

            var lanOnly = Start(DetectionScope.LocalOnly, false);
            Assert.Equal(NetAdapterId.Lan, Assert.Single(lanOnly.AdaptersAssigned).Key);
            Assert.Null(lanOnly.GetCurrentSavedAdapter(NetAdapterId.DantePrimary));
            Assert.Null(lanOnly.FindLatestSavedAdapter(NetAdapterId.DantePrimary));
        }

        [Fact]
        public void DetectionReadsFinishedWhenItsListenersAreTold()
        {
            LanFile();
            var hardware = new PRIRORA.NetworkUtils.EmbeddedHardware(Start(DetectionScope.LocalOnly, false), false, false);
            var told = new TaskCompletionSource<bool>();
            hardware.AllAdaptersDetectionFinishedChanged += (s, e) => told.TrySetResult(hardware.AllAdaptersDetectionFinished);
            hardware.DetectAdapters(DetectionScope.LocalOnly);
            Assert.True(told.Task.Wait(60000) && told.Task.Result);
        }

        [Fact]
        public void ConnectionNameAloneIsNoChange()
        {
            var saved = new ConnectionInfoMemento { UniqueIdentifier = Mac, GuidStr = "{1}", ConnectionName = "Ethernet" };
            Assert.True(saved.Equals(new ConnectionInfoMemento { UniqueIdentifier = Mac, GuidStr = "{1}", ConnectionName = "LAN" }));
            Assert.False(saved.Equals(new ConnectionInfoMemento { UniqueIdentifier = Mac, GuidStr = "{2}", ConnectionName = "Ethernet" }));
        }
    }
}
