using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig {
    /// <summary>
    /// Only Bays has DataMember, so the data-contract serializer writes just the bays. Protobuf
    /// also writes both version numbers. XmlSerializer writes every public read/write property,
    /// including ScreenRemappingIndeces.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MeterBridgeConfiguration : FileSerializableObject<MeterBridgeConfiguration>, IXmlDeserializationCallback, ICloneable {

        public const int CurrentMajorVersion = 1;
        public const int CurrentMinorVersion = 0;

        /// <summary>
        /// Versions stay 0 here, so UpdateForCurrentVersion treats an instance built this way as a
        /// pre-1 configuration. Bays starts empty rather than null so Length and ForEach work on a
        /// fresh instance.
        /// </summary>
        public MeterBridgeConfiguration() {
            Bays = Array.Empty<BayConfig>();
        }

        public MeterBridgeConfiguration(BayConfig[] bays, int[] screenRemappingIndices = null) {
            Bays = bays;
            MajorVersion = CurrentMajorVersion;
            MinorVersion = CurrentMinorVersion;
            ScreenRemappingIndeces = screenRemappingIndices;
        }

        [XmlElement, ProtoMember(2)]
        public int MajorVersion { get; set; }
        [XmlElement, ProtoMember(3)]
        public int MinorVersion { get; set; }
        [XmlElement]
        public int[] ScreenRemappingIndeces { get; set; }

        [DataMember, ProtoMember(1)]
        public BayConfig[] Bays { get; set; }
        public void OnXmlDeserialization(object serializer) {
            return;
        }

        /// <summary>
        /// Gets a bay configuration in respect of the screen mapping negotiated between Meter Bridge (managed component) and Logiquarter3 (Network Core)
        /// </summary>
        /// <param name="index">Meter Bridge slot index for the bay in question</param>
        /// <param name="screenRemappingIndices">Screen Remapping indices received from the network core</param>
        /// <returns>BayConfig instance if remappings are sent else null</returns>
        public BayConfig TryGetRemappedBay(int index, [SuppressMessage("ReSharper", "ParameterHidesMember")] int[] screenRemappingIndices) {

            // Returns null unless there is exactly one remapping entry per bay. A null array never
            // matches, because comparing an int with a null int? is always unequal.
            if (Bays.Length != screenRemappingIndices?.Length) {
                return null;
            }
            // Remapping values are 1-based, and the bay chosen is the one at the position that
            // holds index + 1. For example, indices {2, 1} with index 0 find value 1 at position
            // 1, so Bays[1] is used.
            var bayConfig = Bays[Array.IndexOf(screenRemappingIndices, index+1)];
            // Id becomes the 1-based slot number, so index 0 gives Id 1 whatever position the bay
            // came from.
            bayConfig.Id = index + 1;
            return bayConfig;
        }
        /// <summary>
        /// In the event that we are given a configuration generated from a previous version of
        /// the network types, we need to make sure the internal state is updated appropriately.
        /// This is the responsibility of the version changing system that is writing configs
        /// to disk. Changing major versions means that the last major version can no longer
        /// read the file.
        ///
        /// It is currently CURRENT_MINOR_VERSION that has the new fields, but only adding fields
        /// is allowed, so updating past this version should only involve changing the version
        /// fields.
        /// </summary>
        public void UpdateForCurrentVersion() {
            // Major version 0, which is also what a file without version fields yields, still
            // keeps slots in the legacy MeterSlots form, and those are converted to Slots.
            if (MajorVersion < 1) {
                Bays.ForEach(bay => {
                    // Bays without legacy slots are left unchanged.
                    if (bay.MeterSlots == null) return;

                    bay.Slots = bay.MeterSlots
                                   .Select(ConvertToSlotConfig)
                                   .ToArray();
                    // Clearing MeterSlots leaves Slots as the only slot data for the bay, so a
                    // repeated call finds nothing more to convert.
                    bay.MeterSlots = null;
                });
            }

            // Versions are stamped in every case, so an older or newer configuration reports the
            // current version from here on.
            MajorVersion = CurrentMajorVersion;
            MinorVersion = CurrentMinorVersion;
        }

        /// <summary>
        /// Null entries stay null. Every other entry keeps its row, column, spans and source as a
        /// PathMeterSlotConfig.
        /// </summary>
        private static SlotConfig ConvertToSlotConfig(MeterSlotConfig msc) {
            return msc == null ? null : new PathMeterSlotConfig(msc.Row, msc.Column,
                                                                msc.RowSpan, msc.ColumnSpan,
                                                                msc.SourceRegularity, msc.SourceRegular);
        }

        public MeterBridgeConfiguration GetCopy()
        {
            return (MeterBridgeConfiguration)Clone();
        }

        public object Clone()
        {
            // Both arrays are new, so replacing entries in the copy leaves the original's arrays
            // as they were. The elements are carried over as they are.
            return new MeterBridgeConfiguration
            {
                MajorVersion = MajorVersion,
                MinorVersion = MinorVersion,
                ScreenRemappingIndeces = ScreenRemappingIndeces?.ToArray(),
                Bays = Bays?.ToArray()
            };
        }
    }

    /// <summary>
    /// Protobuf-net writes these members inside the subtype's own message under ProtoInclude tag
    /// 100, so numbers 1 to 3 here do not clash with SlotConfig's 1 to 4.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class PathMeterSlotConfig : SlotConfig {

        public PathMeterSlotConfig() { }
        public PathMeterSlotConfig(int row, int column,
                                   int rowSpan = 1, int columnSpan = 1,
                                   AssignerRegularity sourceRegularity = AssignerRegularity.NotSet,
                                   int sourceRegular = 0) {
            Row = row;
            Column = column;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
            SourceRegularity = sourceRegularity;
            SourceRegular = sourceRegular;
        }

        [DataMember, ProtoMember(1), XmlIgnore]
        public AssignerRegularity SourceRegularity { get; set; }

        /// <summary>
        /// In XML the enum travels as its name in an attribute called SourceRegularity, and
        /// Enum.Parse throws on a null or unknown name. Protobuf and data contracts carry the same
        /// value twice, as member 1 and as this string.
        /// </summary>
        [DataMember, ProtoMember(2), XmlAttribute(nameof(SourceRegularity))]
        public string SourceRegularityString {
            get => SourceRegularity.ToString();
            set => SourceRegularity = (AssignerRegularity) Enum.Parse(typeof(AssignerRegularity), value);
        }

        [DataMember, ProtoMember(3), XmlAttribute]
        public int SourceRegular { get; set; }

    }

    /// <summary>
    /// Legacy slot shape found in major-version-0 configurations. ConvertToSlotConfig turns each
    /// one into a PathMeterSlotConfig.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [DataContract]
    public class MeterSlotConfig {
        public MeterSlotConfig() {}
        public MeterSlotConfig(int row, int column,
                               int rowSpan = 1, int columnSpan = 1,
                               AssignerRegularity sourceRegularity = AssignerRegularity.NotSet,
                               int sourceRegular = 0) {
            Row = row;
            Column = column;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
            SourceRegularity = sourceRegularity;
            SourceRegular = sourceRegular;
        }

        [DataMember, ProtoMember(1), XmlAttribute] public int Row { get; set; }
        [DataMember, ProtoMember(2), XmlAttribute] public int Column { get; set; }
        [DataMember, ProtoMember(3), XmlAttribute] public int RowSpan { get; set; }
        [DataMember, ProtoMember(4), XmlAttribute] public int ColumnSpan { get; set; }

        [DataMember, ProtoMember(5), XmlIgnore] public AssignerRegularity SourceRegularity { get; set; }
        [DataMember, ProtoMember(6), XmlAttribute(nameof(SourceRegularity))]
        public string SourceRegularityString {
            get => SourceRegularity.ToString();
            set => SourceRegularity = (AssignerRegularity) Enum.Parse(typeof(AssignerRegularity), value);
        }

        [DataMember, ProtoMember(7), XmlAttribute] public int SourceRegular { get; set; }
    }

    /// <summary>
    /// Tags 100 and 101 identify the concrete slot type on the wire and must stay stable.
    /// XmlInclude lets XmlSerializer write the derived types through this base.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(PathMeterSlotConfig))]
    [ProtoInclude(101, typeof(FxSlotConfig))]
    [XmlInclude( typeof(PathMeterSlotConfig))]
    [XmlInclude(typeof(FxSlotConfig))]
    public abstract class SlotConfig {
        protected SlotConfig() { }
        [DataMember, ProtoMember(1)]
        [XmlAttribute]
        public int Row { get; set; }

        [DataMember, ProtoMember(2)]
        [XmlAttribute]
        public int Column { get; set; }

        [DataMember, ProtoMember(3)]
        [XmlAttribute]
        public int RowSpan { get; set; }

        [DataMember, ProtoMember(4)]
        [XmlAttribute]
        public int ColumnSpan { get; set; }
    }
}
