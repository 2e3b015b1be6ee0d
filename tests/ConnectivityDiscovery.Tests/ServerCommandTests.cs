using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ConnectivityDiscovery.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    public class ServerCommandTests
    {
        [Fact]
        public void APanelCommandBeforeAnyDiscoveryChangeIsCarriedOut()
        {
            TestAssigner assigner = TestAssigner.Instance;
            var connectivity = new ClientToServerConnectivity();
            var carriedOut = new ManualResetEventSlim();
            connectivity.PendingServerConnectionChange += (sender, e) => carriedOut.Set();
            var panel = new EventAssignerControl("ConnectivityCommandKey", AssignerRegularity.OnChange, 0, 0);
            assigner.AssignByName(panel, "FrontPanelConnectivityCommand", AssignerRegularity.OnChange, 0, 0, AssignerFunctionLocation.Local);

            panel.Send(new RemoteMachineCommandValueEventArgs(
                new RemoteServerCommandData(new RemoteServerData(), ServerConnectivityCommand.LocalSoftware, "Local")));

            Assert.True(carriedOut.Wait(10000));
        }
    }
}
