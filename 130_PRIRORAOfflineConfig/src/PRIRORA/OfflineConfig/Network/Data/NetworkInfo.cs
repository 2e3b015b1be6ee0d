using System.Runtime.Serialization;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.OfflineConfig.Network.Data
{
    /// <summary>Where a machine stands on the network: its group, rank and index.</summary>
    [DataContract]
    public class NetworkInfo
    {
        public NetworkInfo(string networkGroup, MachineRank rank, int networkIndex, bool partOfMainControlSurface)
        {
            NetworkGroup = networkGroup;
            Rank = rank;
            NetworkIndex = networkIndex;
            PartOfMainControlSurface = partOfMainControlSurface;
        }

        [DataMember]
        public string NetworkGroup { get; private set; }

        [DataMember]
        public MachineRank Rank { get; private set; }

        [DataMember]
        public int NetworkIndex { get; private set; }

        [DataMember]
        public bool PartOfMainControlSurface { get; private set; }

        public override string ToString()
        {
            return string.Format("Group {0} Rank {1} Index {2} MainSurface {3}", NetworkGroup, Rank, NetworkIndex, PartOfMainControlSurface);
        }
    }
}
