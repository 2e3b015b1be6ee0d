using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    /// <summary>One bay of the meter bridge and the slots laid out on it.</summary>
    [DataContract, ProtoContract]
    public class BayConfig
    {
        public BayConfig()
        {
        }

        /// <summary>A bay with its slots and its focus meter (the setup menu's meter bridge builder, 151).</summary>
        public BayConfig(SlotConfig[] slots, AssignerRegularity focusMeterRegularity, int focusMeterRegular, int id)
        {
            Slots = slots;
            FocusMeterRegularity = focusMeterRegularity;
            FocusMeterRegular = focusMeterRegular;
            Id = id;
        }

        [DataMember, ProtoMember(1)]
        [XmlAttribute]
        public int Id { get; set; }

        [DataMember, ProtoMember(2)]
        public SlotConfig[] Slots { get; set; }

        /// <summary>Slots in the legacy shape of major-version-0 files, converted into Slots on load.</summary>
        [DataMember, ProtoMember(3)]
        public MeterSlotConfig[] MeterSlots { get; set; }

        /// <summary>The path whose meter the bay's focus meter shows (the setup menu's meter bridge screens, 151).</summary>
        [DataMember, ProtoMember(4)]
        [XmlAttribute]
        public AssignerRegularity FocusMeterRegularity { get; set; }

        [DataMember, ProtoMember(5)]
        [XmlAttribute]
        public int FocusMeterRegular { get; set; }
    }

    /// <summary>A slot of the meter bridge that shows an effects rack.</summary>
    [DataContract, ProtoContract]
    public class FxSlotConfig : SlotConfig
    {
        /// <summary>The effects rack slot the meter shows (the setup menu's meter bridge screens, 151).</summary>
        [DataMember, ProtoMember(1)]
        [XmlAttribute]
        public int RackSlot { get; set; }
    }
}
