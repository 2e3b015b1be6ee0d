using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The names of the layers a bay steps through and which of them is cued (the graphics assigner, 092).</summary>
    [DataContract, ProtoContract]
    public class LayerCueEventArgs : ValueEventArgs
    {
        public LayerCueEventArgs()
        {
        }

        public LayerCueEventArgs(List<string> layerNames, int cuedLayerIndex)
        {
            LayerNames = layerNames;
            CuedLayerIndex = cuedLayerIndex;
        }

        [DataMember, ProtoMember(1)]
        public List<string> LayerNames { get; private set; }

        /// <summary>The position of the cued layer in LayerNames.</summary>
        [DataMember, ProtoMember(2)]
        public int CuedLayerIndex { get; private set; }
    }

    /// <summary>A bank of a layer: the layer's id and the bank's regular (the graphics assigner, 092).</summary>
    [DataContract, ProtoContract]
    public class LayerBankEventArgs : ValueEventArgs
    {
        public LayerBankEventArgs()
        {
        }

        public LayerBankEventArgs(string layerId, int bankIndex)
        {
            LayerId = layerId;
            BankIndex = bankIndex;
        }

        [DataMember, ProtoMember(1)]
        public string LayerId { get; private set; }

        [DataMember, ProtoMember(2)]
        public int BankIndex { get; private set; }
    }

    /// <summary>The paths of a tile's layer, with the bay regular the tile is on (the graphics assigner, 092).</summary>
    [DataContract, ProtoContract]
    public class TileLayerEventArgs : ValueEventArgs
    {
        public TileLayerEventArgs()
        {
        }

        public TileLayerEventArgs(string layerId, int bayRegular, List<RegularAndRegularity> regulars)
        {
            LayerId = layerId;
            BayRegular = bayRegular;
            Regulars = regulars;
        }

        [DataMember, ProtoMember(1)]
        public string LayerId { get; private set; }

        [DataMember, ProtoMember(2)]
        public int BayRegular { get; private set; }

        [DataMember, ProtoMember(3)]
        public List<RegularAndRegularity> Regulars { get; private set; }
    }

    /// <summary>Every layer the layer manager holds, sent to the screens (the graphics assigner, 092).</summary>
    [DataContract, ProtoContract]
    public class LayerMetadataValueEventArgs : ValueEventArgs
    {
        public LayerMetadataValueEventArgs()
        {
        }

        public LayerMetadataValueEventArgs(List<LayerMetadata> metadata)
        {
            Metdata = metadata;
        }

        [DataMember, ProtoMember(1)]
        public List<LayerMetadata> Metdata { get; private set; }
    }

    /// <summary>Whether a tile display shows its bitmap inverted (a bank call that is selected).</summary>
    [DataContract, ProtoContract]
    public class InverseTileBitmapDisplayValueEventArgs : ValueEventArgs
    {
        public InverseTileBitmapDisplayValueEventArgs()
        {
        }

        public InverseTileBitmapDisplayValueEventArgs(bool inverse)
        {
            Inverse = inverse;
        }

        [DataMember, ProtoMember(1)]
        public bool Inverse { get; private set; }
    }
}
