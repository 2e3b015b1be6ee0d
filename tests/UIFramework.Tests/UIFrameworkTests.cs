using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Sorter;
using PRIRORA.UIFramework.Sorter.FileBrowser;
using Xunit;

namespace UIFramework.Tests
{
    /// <summary>
    /// The rules of UIFramework that need no WPF (view models take the WPF dispatcher, which does not run under
    /// Mono): the file browser's listing refresh, interlocked switches and the stored sorting settings.
    /// </summary>
    public class UIFrameworkTests
    {
        [Fact]
        public void ListingRefreshRaisesOneResetOnlyWhileNotificationsAreOn()
        {
            var list = new RangeEnabledObservableCollection<string> { "old" };
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (_, e) => actions.Add(e.Action);

            list.ClearAndAddRange(new[] { "a", "b" });
            list.DisableCollectionChangedNotifications();
            list.AddRange(new[] { "c" });
            list.EnableCollectionChangedNotifications();

            Assert.Equal(new[] { "a", "b", "c" }, list);
            Assert.Equal(2, actions.Count);
            Assert.All(actions, a => Assert.Equal(NotifyCollectionChangedAction.Reset, a));
        }

        [Fact]
        public void SettingOneSwitchUnsetsTheOtherAndClearingAnotherLeavesIt()
        {
            var switches = new IntercancellingSwitchCollection();
            switches[1] = true;
            switches[2] = true;
            switches[1] = false;

            Assert.False(switches[1]);
            Assert.True(switches[2]);
            switches[2] = false;
            Assert.False(switches[2]);
        }

        [Fact]
        public void StoredSortParameterAndOrderAreReadBackFromTheSettingsFile()
        {
            // The program sets its platform and product at start; the settings file lies in the product's per-user folder.
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
            var key = "UIFramework.Tests." + System.Guid.NewGuid().ToString("N");
            var settings = FileBrowserSettingsUtils.Instance;
            var file = FileBrowserUserSettingsFileManager.Instance;
            try
            {
                settings.SetSortingUserProperty(SortingUserSettingProperty.SortParameterCfg, key, (int)FileBrowserSortParameters.ModifiedDateTime);
                settings.SetSortingUserProperty(SortingUserSettingProperty.SortOrderCfg, key, (int)SortOrder.Descending);

                Assert.True(settings.WriteSortingUserSettingsToConfigurationFile());
                var read = file.ReadFromConfigFile().BaseSorterUserSettings;
                Assert.Equal((int)FileBrowserSortParameters.ModifiedDateTime, read.SortParametersCfg[key]);
                Assert.Equal((int)SortOrder.Descending, read.SortOrdersCfg[key]);

                File.WriteAllText(file.ConfigFilePath, "not a settings file");
                Assert.Null(file.ReadFromConfigFile());
            }
            finally
            {
                File.Delete(file.ConfigFilePath);
            }
        }
    }
}
