using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>One tile of the control surface: its ID and type (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class TileValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public int TileId { get; set; }

        [DataMember, ProtoMember(2)]
        public TileType TileType { get; set; }
    }

    /// <summary>The list of tiles the control surface has found (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class TileListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public List<TileValueEventArgs> TileList { get; set; }
    }
}
