using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The DSP blocks free in the effects racks and, for each rack type, leg count and format kind, the blocks one
    /// instance takes (the effects list menu, 067 FxListDisplayViewModel: it shows every type, enabled where it fits).
    /// </summary>
    [DataContract, ProtoContract]
    public class AvailableEffectsRackBlocksValueEventArgs : ValueEventArgs
    {
        /// <summary>The blocks one instance of a rack type takes for a number of legs, with or without a format.</summary>
        [DataContract, ProtoContract]
        public class EffectBlocks
        {
            [DataMember, ProtoMember(1)] public EffectsRackType RackType { get; set; }
            [DataMember, ProtoMember(2)] public int NumLegs { get; set; }
            [DataMember, ProtoMember(3)] public bool HasFormat { get; set; }
            [DataMember, ProtoMember(4)] public int NumBlocks { get; set; }
        }

        [DataMember, ProtoMember(1)] public int AvailableBlocks { get; set; }

        [DataMember, ProtoMember(2)] public List<EffectBlocks> Effects { get; set; } = new List<EffectBlocks>();
    }
}
