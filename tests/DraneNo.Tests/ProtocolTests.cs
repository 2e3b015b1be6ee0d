using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes.Redundancy;
using Xunit;

namespace PRIRORA.DraneNo.Tests
{
    public class ProtocolTests
    {
        static readonly ConnectionID Id = new ConnectionID(new Terminal(new HostID(1), 1), new Terminal(new HostID(2), 3), SignalFlows.Tx);

        // A Dante connection is a virtual one of the Dante classification carrying audio,
        // metering, serial and UDP; one built for a subset of those carries only the subset.
        [Fact]
        public void BuildsDanteConnectionsForItsSignalsOrASubset()
        {
            Connection all = DanteCommunicationsProtocol.Instance.BuildConnection(Id);
            Assert.True(all.IsVirtual);
            Assert.Equal("Dante", all.Classification.Name);
            Assert.Equal(Signals.Audio | Signals.Metering | Signals.Serial | Signals.UDP, all.SupportedSignals);
            Assert.Equal(RedundancyRank.Main, all.Redundancy);

            Connection subset = DanteCommunicationsProtocol.Instance.BuildConnection(Id, false, RedundancyRank.Backup, Signals.Audio | Signals.Serial);
            Assert.Equal((false, RedundancyRank.Backup, Signals.Audio | Signals.Serial), (subset.IsVirtual, subset.Redundancy, subset.SupportedSignals));
            Assert.Equal(all.Classification, subset.Classification);
        }

        [Fact]
        public void ASignalTheProtocolCannotCarryIsRefused()
        {
            Assert.Throws<ArgumentException>(() =>
                DanteCommunicationsProtocol.Instance.BuildConnection(Id, supportedSignalsSubSet: Signals.Audio | (Signals)(1 << 8)));
        }
    }
}
