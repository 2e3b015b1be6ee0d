using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The layers, banks and (1-based) paths whose tiles are to be deleted.</summary>
    [DataContract, ProtoContract]
    public class TileDeleteContainer
    {
        public TileDeleteContainer()
        {
            LayerRegulars = new List<int>();
            BankRegulars = new List<int>();
            PathRegulars = new List<int>();
        }

        public TileDeleteContainer(List<int> layerRegulars, List<int> bankRegulars, List<int> pathRegulars)
        {
            LayerRegulars = layerRegulars ?? new List<int>();
            BankRegulars = bankRegulars ?? new List<int>();
            PathRegulars = pathRegulars ?? new List<int>();
        }

        [DataMember, ProtoMember(1)] public List<int> LayerRegulars { get; private set; }
        [DataMember, ProtoMember(2)] public List<int> BankRegulars { get; private set; }
        [DataMember, ProtoMember(3)] public List<int> PathRegulars { get; private set; }
    }

    [DataContract, ProtoContract]
    public class TileDeleteContainerValueEventArgs : ValueEventArgs
    {
        public TileDeleteContainerValueEventArgs() { }

        public TileDeleteContainerValueEventArgs(TileDeleteContainer tileDeleteContainer)
        {
            TileDeleteContainer = tileDeleteContainer;
        }

        [DataMember, ProtoMember(1)] public TileDeleteContainer TileDeleteContainer { get; private set; }
    }
}
