using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.ViewModel.ConsoleConfig;
using Xunit;

namespace ViewModel.Tests.ConsoleConfig
{
    public class PathCollectionStatisticsTests
    {
        // Outside the live family the backing statistics of a path type have no assigner-backed total: the statistics
        // of a path collection without formats take the backing total as it stands.
        [Fact]
        public void ACollectionsStatisticsTakeTheBackingTotalOutsideTheLiveFamily()
        {
            TestMenu.Start();
            PathCollectionStatistics statistics = null;
            TestMenu.OnUi(() =>
            {
                var backing = new PathCollectionStatistics();
                backing.SetCounter(ConsoleConfigurationUtils.CounterType.Total, 5);
                statistics = new PathCollectionStatistics(backing);
            });
            Assert.Equal(5, statistics.TotalInstancesCounter);
        }
    }
}
