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
    }
}
