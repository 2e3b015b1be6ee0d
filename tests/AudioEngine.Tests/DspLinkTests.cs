using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using PRIRORA.AudioEngineLib;
using PRIRORA.DspEngine;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using Xunit;

namespace PRIRORA.AudioEngine.Tests
{
    /// <summary>
    /// The audio engine's link to the DSP engine's nodes (stand-ins listening on loopback addresses, on the
    /// port the link connects to).
    /// </summary>
    [Collection("DSP engine port")]
    public class DspLinkTests
    {
        private const int NodePort = 50000;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private static Connection Link(string displayName)
        {
            return new Connection(displayName, RedundancyRank.Main) { ManagementTrace = new SeverityTraceSource("DspLinkTests") };
        }

        private static bool WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow + Timeout;
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void LinkReachesConnectedAndCarriesAProcessParameter()
        {
            using (var node = new DspEngineNode(IPAddress.Parse("127.0.0.1"), NodePort))
            {
                Connection link = Link("OCP");
                link.Connect(new Dictionary<NetworkRank, string> { { NetworkRank.Primary, "127.0.0.1" } }, 0);
                Assert.True(link.Connected);
                Assert.True(link.NetworkConnectionUp(NetworkRank.Primary));

                link.Publish();
                new SummerProcess(link, 3).InState = true;

                // Plain frame of the summer's in-state: the block number, then the state.
                ReceivedMessage message = node.WaitForMessage(SummerTxMessageHandler.TxMessageID.IN_STATE, Timeout);
                Assert.NotNull(message);
                Assert.Null(message.SequenceNumber);
                Assert.Equal(new byte[] { 3, 0, 0, 0, 1 }, message.Payload);
                link.Disconnect();
            }
        }

        [Fact]
        public void LosingOneNetworkKeepsTheEngineLinkedOverTheOther()
        {
            using (var primary = new DspEngineNode(IPAddress.Parse("127.0.0.1"), NodePort))
            using (var secondary = new DspEngineNode(IPAddress.Parse("127.0.0.2"), NodePort))
            {
                Connection link = Link("T-Engine 1 OCP");
                link.Connect(new Dictionary<NetworkRank, string> { { NetworkRank.Primary, "127.0.0.1" }, { NetworkRank.Secondary, "127.0.0.2" } }, 0);
                Assert.True(WaitUntil(() => link.NetworkConnectionUp(NetworkRank.Primary) && link.NetworkConnectionUp(NetworkRank.Secondary)));
                link.Publish();

                primary.Stop();
                Assert.True(WaitUntil(() => !link.NetworkConnectionUp(NetworkRank.Primary)));

                Assert.True(link.Connected);
                new SummerProcess(link, 2).InState = true;
                ReceivedMessage message = secondary.WaitForMessage(SummerTxMessageHandler.TxMessageID.IN_STATE, Timeout);
                Assert.NotNull(message);
                Assert.Equal(new byte[] { 2, 0, 0, 0, 1 }, message.Payload);

                // With the other network gone too the engine is no longer linked.
                secondary.Stop();
                Assert.True(WaitUntil(() => !link.Connected));
            }
        }
    }
}
