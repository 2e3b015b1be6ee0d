using System.Threading;
using PRIRORA.AccessControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.AccessControlArgs;
using Xunit;

namespace AccessControl.Tests
{
    /// <summary>The access control client of a menu program: which features the console's active level allows.</summary>
    [Collection("Console")]
    public class AccessControlClientTests
    {
        private static AccessControlClient Client => AccessControlClient.TheInstance;

        public AccessControlClientTests() => TestConsole.Start();

        [Fact]
        public void TheActiveLevelAllowsItsFeaturesAndRefusesTheOthers()
        {
            var level = TestConsole.Level("Senior Operator", AccessControlledFeature.RoutingAccess, AccessControlledFeature.ConsoleConfiguration);
            int changes = 0;
            Client.AccessControlLevelChanged += () => Interlocked.Increment(ref changes);

            TestConsole.LocalLevel.SendToDisplays(new ActiveAccessControlLevelEventArgs(1, level));

            Assert.True(TestConsole.Eventually(() => Client.IsRoutingAccessAllowed && Volatile.Read(ref changes) > 0));
            Assert.False(Client.IsPowerOfAllowed);
            Assert.True(Client.IsFeatureAllowed(AccessControlledFeature.ConsoleConfiguration));
            Assert.False(Client.IsFeatureAllowed(AccessControlledFeature.ServicePages));
            Assert.False(Client.IsServicePagesAllowed);
        }

        [Fact]
        public void AfterAModeChangeTheClientFollowsTheLevelOfItsNewConnection()
        {
            var local = TestConsole.Level("Local", AccessControlledFeature.SystemTime);
            var remote = TestConsole.Level("Remote", AccessControlledFeature.MonitorSetup);
            try
            {
                TestConsole.AppMode.SendToDisplays(new AppNetworkModeValueEventArgs { Mode = AppNetworkMode.Remote, ConnectionIndex = 2 });
                TestConsole.RemoteLevel.SendToDisplays(new ActiveAccessControlLevelEventArgs(2, remote));
                Assert.True(TestConsole.Eventually(() => TestConsole.ClientFollows(remote)));

                TestConsole.LocalLevel.SendToDisplays(new ActiveAccessControlLevelEventArgs(1, local));
                Thread.Sleep(200);
                Assert.True(TestConsole.ClientFollows(remote));

                // Standalone: no server, so the level is gone and the default access allows everything.
                TestConsole.AppMode.SendToDisplays(new AppNetworkModeValueEventArgs { Mode = AppNetworkMode.StandAlone });
                Assert.True(TestConsole.Eventually(TestConsole.ClientAllowsEverything));
            }
            finally
            {
                TestConsole.AppMode.SendToDisplays(new AppNetworkModeValueEventArgs { Mode = AppNetworkMode.Local, ConnectionIndex = 1 });
            }
            TestConsole.LocalLevel.SendToDisplays(new ActiveAccessControlLevelEventArgs(1, local));
            Assert.True(TestConsole.Eventually(() => TestConsole.ClientFollows(local)));
        }
    }
}
