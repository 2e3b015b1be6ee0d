using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>An effects rack slot, by its regularity and regular (the graphics assigner's insert selectors, 092).</summary>
    [DataContract, ProtoContract]
    public class EffectsRackSlotIdValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public AssignerRegularity Regularity { get; set; }

        [DataMember, ProtoMember(2)]
        public int Regular { get; set; }
    }

    /// <summary>
    /// What an effects rack slot holds: the effect's rack type and the paths of its master and slave rack objects
    /// (the graphics assigner's effect function groups, 092).
    /// </summary>
    [DataContract, ProtoContract]
    public class EffectsRackSlotContentValueEventArgs : ValueEventArgs
    {
        public EffectsRackSlotContentValueEventArgs()
        {
        }

        public EffectsRackSlotContentValueEventArgs(EffectsRackType effectsRackType, int rack, int slot,
            AssignerRegularity masterRegularity, int masterRegular, AssignerRegularity slaveRegularity, List<int> slaveRegulars,
            double value, string name, string[] legends)
        {
            EffectsRackType = effectsRackType;
            MasterRegularity = masterRegularity;
            MasterRegular = masterRegular;
            SlaveRegularity = slaveRegularity;
            SlaveRegulars = slaveRegulars;
        }

        [DataMember, ProtoMember(1)]
        public EffectsRackType EffectsRackType { get; private set; }

        [DataMember, ProtoMember(2)]
        public AssignerRegularity MasterRegularity { get; private set; }

        [DataMember, ProtoMember(3)]
        public int MasterRegular { get; private set; }

        [DataMember, ProtoMember(4)]
        public AssignerRegularity SlaveRegularity { get; private set; }

        [DataMember, ProtoMember(5)]
        public List<int> SlaveRegulars { get; private set; }

        /// <summary>The effect's format and number of elements (legs), the labels of its elements, the share of
        /// the rack's DSP it uses and its number of secondary (key) input elements (067 FxDisplayViewModel).</summary>
        [DataMember, ProtoMember(6)]
        public string FormatName { get; set; }

        [DataMember, ProtoMember(7)]
        public int NumElements { get; set; }

        [DataMember, ProtoMember(8)]
        public List<string> ElementComponentLabels { get; set; } = new List<string>();

        [DataMember, ProtoMember(9)]
        public double PercentageDspUsage { get; set; }

        [DataMember, ProtoMember(10)]
        public int NumSecondaryInputElements { get; set; }
    }

    /// <summary>
    /// Puts an effect in an effects rack slot: its rack type, the DSP blocks it takes, the legs of each block and its
    /// format (067 FxDisplayViewModel sends it when an effect is picked for a slot).
    /// </summary>
    [DataContract, ProtoContract]
    public class SetEffectsRackSlotValueEventArgs : ValueEventArgs
    {
        public SetEffectsRackSlotValueEventArgs()
        {
        }

        public SetEffectsRackSlotValueEventArgs(EffectsRackType effectsRackType, int numBlocks, int numLegsPerBlock, FormatId formatId)
        {
            EffectsRackType = effectsRackType;
            NumBlocks = numBlocks;
            NumLegsPerBlock = numLegsPerBlock;
            FormatId = formatId;
        }

        [DataMember, ProtoMember(1)]
        public EffectsRackType EffectsRackType { get; private set; }

        [DataMember, ProtoMember(2)]
        public int NumBlocks { get; private set; }

        [DataMember, ProtoMember(3)]
        public int NumLegsPerBlock { get; private set; }

        [DataMember, ProtoMember(4)]
        public FormatId FormatId { get; private set; }
    }
}
