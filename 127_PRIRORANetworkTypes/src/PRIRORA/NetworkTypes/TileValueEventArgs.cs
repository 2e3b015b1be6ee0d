using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>One tile of the control surface: its ID and type (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    // A channel tile's args (193 fills them in) travel as themselves.
    [KnownType(typeof(ChanTileValueEventArgs)), ProtoInclude(100, typeof(ChanTileValueEventArgs))]
    public class TileValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public int TileId { get; set; }

        [DataMember, ProtoMember(2)]
        public TileType TileType { get; set; }

        // What the device manager (162) tells of each tile: whether it is connected, the controls it holds, its
        // serial number and whether its firmware is being updated.
        [DataMember, ProtoMember(3)]
        public bool IsConnected { get; set; }

        [DataMember, ProtoMember(4)]
        public List<ControlId> ControlList { get; set; }

        [DataMember, ProtoMember(5)]
        public string TileSerial { get; set; }

        [DataMember, ProtoMember(6)]
        public bool IsDoingFirmwareUpdate { get; set; }
    }

    /// <summary>The list of tiles the control surface has found (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class TileListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public List<TileValueEventArgs> TileList { get; set; }
    }
}
