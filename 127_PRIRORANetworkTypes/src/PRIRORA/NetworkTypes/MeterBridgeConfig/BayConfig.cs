using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>One bay of the meter bridge and the slots laid out on it.</summary>
    [DataContract, ProtoContract]
    public class BayConfig
    {
        [DataMember, ProtoMember(1)]
        [XmlAttribute]
        public int Id { get; set; }

        [DataMember, ProtoMember(2)]
        public SlotConfig[] Slots { get; set; }

        /// <summary>Slots in the legacy shape of major-version-0 files, converted into Slots on load.</summary>
        [DataMember, ProtoMember(3)]
        public MeterSlotConfig[] MeterSlots { get; set; }
    }

    /// <summary>A slot of the meter bridge that shows an effects rack.</summary>
    [DataContract, ProtoContract]
    public class FxSlotConfig : SlotConfig
    {
    }
}
