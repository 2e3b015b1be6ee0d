using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Tiles by id and name, for a tile list (the graphics assigner's tile configuration, 092).</summary>
    [DataContract, ProtoContract]
    public class TileNamesValueEventArgs : ValueEventArgs
    {
        public TileNamesValueEventArgs()
        {
        }

        public TileNamesValueEventArgs(List<Tuple<int, string>> tiles)
        {
            Tiles = tiles;
        }

        [DataMember, ProtoMember(1)]
        public List<Tuple<int, string>> Tiles { get; private set; }
    }

    /// <summary>What the device manager tells of a channel tile (the graphics assigner, 092, reads its tile id).</summary>
    [DataContract, ProtoContract]
    public class ChanTileValueEventArgs : TileValueEventArgs
    {
        // The strips a channel tile holds, as the broadcast channel tiles (193) fill them in: its bay regular, its
        // number of strips and the number of its first strip.
        [DataMember, ProtoMember(1)]
        public int BayRegular { get; set; }

        [DataMember, ProtoMember(2)]
        public int NumStrips { get; set; }

        [DataMember, ProtoMember(3)]
        public int StripOffset { get; set; }
    }
}
