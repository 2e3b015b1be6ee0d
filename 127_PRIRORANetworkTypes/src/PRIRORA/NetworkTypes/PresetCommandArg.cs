using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>What a preset holds: a path's dynamics section, a whole effects rack or one effects slot.</summary>
    public enum PresetDataType
    {
        PathDynamics,
        EffectsRack,
        EffectSlot,
    }

    /// <summary>
    /// The preset a preset command loads or stores: its kind, the path or rack slot it belongs to and, for a whole
    /// rack, the racks and slots it covers.
    /// </summary>
    [DataContract, ProtoContract]
    public class PresetCommandArg
    {
        [DataMember, ProtoMember(1)] public PresetDataType DataType { get; set; }
        [DataMember, ProtoMember(2)] public AssignerRegularity PresetRegularity { get; set; }
        [DataMember, ProtoMember(3)] public int PresetRegular { get; set; }
        [DataMember, ProtoMember(4)] public PresetUISection PathSectionType { get; set; }
        [DataMember, ProtoMember(5)] public bool TransformPreset { get; set; }
        [DataMember, ProtoMember(6)] public EffectsRackType FxRackEffectType { get; set; }
        [DataMember, ProtoMember(7)] public List<int> FxRackRegulars { get; set; }
        [DataMember, ProtoMember(8)] public List<int> FxRackSlotRegulars { get; set; }

        public override string ToString()
        {
            return DataType + " " + PresetRegularity + " " + PresetRegular;
        }
    }
}
