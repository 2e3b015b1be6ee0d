/*
 * Defines serializable network event payloads for meter configuration, plugin lists, plugin strip
 * moves, plugin instances and NucleusX page selection. Every class carries both DataContract and
 * protobuf attributes, so either serializer can handle it, and the ProtoMember tags fix each
 * field's number on the wire. Values are set through constructors or setters. Each class also has
 * a parameterless constructor that leaves members at their defaults. PluginInformation and the
 * page-selection args define value equality with matching hash codes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    #region Channel Data Message Types

    [DataContract, ProtoContract]
    public class MeterConfigurationValueEventArgs : ValueEventArgs
    {
        public MeterConfigurationValueEventArgs() { }

        public MeterConfigurationValueEventArgs(int meterDataType, int numEnabledValues) {
            MeterDataType = meterDataType;
            NumEnabledValues = numEnabledValues;
        }

        /// <summary>
        /// Tag numbers are the protobuf field numbers. If they are renumbered, messages encoded
        /// with the old numbers no longer decode into the same properties.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public int MeterDataType { get; set; }

        [DataMember, ProtoMember(2)]
        public int NumEnabledValues { get; set; }

        public override string ToString()
        {
            return System.String.Format("Meter Data Config [MeterDataType {0}], [NumEnabledValues {1}]",
                                        MeterDataType, NumEnabledValues);
        }
    }

    [DataContract, ProtoContract]
    public class 
        PluginInformationListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// This private field is the serialized member itself. The read-only property below wraps
        /// this same list instance instead of copying it.
        /// </summary>
        [DataMember, ProtoMember(1)] private List<PluginInformation> m_pluginInfoList;
        public PluginInformationListValueEventArgs(List<PluginInformation> pluginInfoList) {
            m_pluginInfoList = pluginInfoList;
        }

        /// <summary>
        /// Chains to the list constructor with a new empty list, so a default-constructed instance
        /// exposes an empty PluginInfoList rather than a null one.
        /// </summary>
        public PluginInformationListValueEventArgs() : this(new List<PluginInformation>()) { }

        /// <summary>
        /// AsReadOnly builds a new wrapper over m_pluginInfoList on every access. Callers cannot
        /// add or remove items through it, but changes made through the list passed to the
        /// constructor still show through.
        /// </summary>
        public IReadOnlyList<PluginInformation> PluginInfoList => m_pluginInfoList.AsReadOnly();
    }

    [DataContract, ProtoContract]
    public class PluginInformation
    {
        public PluginInformation(AssignerRegularity pluginRegularity, int pluginRegular, string trackName, int pluginSlot)
        {
            PluginRegularity = pluginRegularity;
            PluginRegular = pluginRegular;
            TrackName = trackName;
            PluginSlot = pluginSlot;
        }

        /// <summary>
        /// Unpacks the combined pair into the two separately serialized fields, so this constructor
        /// and the four-argument one produce the same state.
        /// </summary>
        public PluginInformation(RegularAndRegularity pluginRegularAndRegularity, string trackName, int pluginSlot) {
            PluginRegularity = pluginRegularAndRegularity.Regularity;
            PluginRegular = pluginRegularAndRegularity.Regular;
            TrackName = trackName;
            PluginSlot = pluginSlot;
        }

        public PluginInformation() { }

        /// <summary>
        /// The setters are private, so after construction these values change only through
        /// deserialization.
        /// </summary>
        [DataMember, ProtoMember(1)] public AssignerRegularity PluginRegularity { get; private set; }

        [DataMember, ProtoMember(2)] public int PluginRegular { get; private set; }

        [DataMember, ProtoMember(3)] public string TrackName { get; private set; }

        [DataMember, ProtoMember(4)] public int PluginSlot { get; private set; }

        /// <summary>
        /// Compares all four fields and requires the exact same runtime type, so a subclass
        /// instance never equals a base instance even when every field matches. TrackName is
        /// compared with object.Equals, so two null names count as equal.
        /// </summary>
        public bool Equals(PluginInformation other)
        {
            return
                other is not null && // not null &&
                other.GetType() == GetType() && // same type &&
                ( PluginRegularity.Equals(other.PluginRegularity) && // equal assignments...
                  PluginRegular.Equals(other.PluginRegular) &&
                  object.Equals(TrackName, other.TrackName) &&
                  PluginSlot.Equals(other.PluginSlot) );

        }

        /// <summary>
        /// A null or non-PluginInformation obj becomes null through the as cast, and the typed
        /// overload then returns false for it.
        /// </summary>
        public override bool Equals(object obj)
        {
            return 
                ReferenceEquals(obj, this) ||
                Equals(obj as PluginInformation);
        }

        public override int GetHashCode()
        {
            // A null TrackName contributes 0, which fits Equals treating two null names as equal.
            var trackNameHashCode = TrackName is not null ? TrackName.GetHashCode() : 0;
            // Uses only the four fields that Equals compares, so equal instances always produce
            // equal hash codes.
            return (int) PluginRegularity << 20 + PluginRegular << 10 + PluginSlot ^ trackNameHashCode;
        }

        public override string ToString() => $"[{PluginRegularity} {PluginRegular} '{TrackName}' {PluginSlot}]";
    }
    

    [DataContract, ProtoContract]
    public class PluginPositionChangeValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The private fields are what get serialized. The properties below expose them read-only,
        /// so the positions cannot change after construction or deserialization.
        /// </summary>
        [DataMember, ProtoMember(1)] int m_sourceStripPos;

        [DataMember, ProtoMember(2)] int m_destStripPos;

        public PluginPositionChangeValueEventArgs(int sourceStripPos, int destStripPos)
        {
            m_sourceStripPos = sourceStripPos;
            m_destStripPos = destStripPos;
        }

        public PluginPositionChangeValueEventArgs() { }

        public int SourceStripPosition => m_sourceStripPos;

        public int DestinationStripPosition => m_destStripPos;

        public override string ToString()
        {
            return $"Source {SourceStripPosition} Dest {DestinationStripPosition}";
        }
    }

    [DataContract, ProtoContract]
    public class PluginInstanceValueEventArgs : ValueEventArgs
    {
        public PluginInstanceValueEventArgs() { }

        public PluginInstanceValueEventArgs(AssignerRegularity regularity, 
                                            int regular, 
                                            Enums.DawControl.PluginHost host, 
                                            long instantiationTime,
                                            Enums.DawControl.PluginWrapperType wrapperType,
                                            long codeVersion) {
            Regularity = regularity;
            Regular = regular;
            Host = host;
            InstantiationTime = instantiationTime;
            HostWrapper = wrapperType;
            PluginCodeVersion = codeVersion;
        }

        /// <summary>
        /// No member here uses protobuf tag 3. The existing tags must stay as they are for other
        /// ends to decode these fields.
        /// </summary>
        [DataMember, ProtoMember(1)] public AssignerRegularity Regularity { get; set; }

        [DataMember, ProtoMember(2)] public int Regular { get; set; }

        [DataMember, ProtoMember(4)] public Enums.DawControl.PluginHost Host { get; set; }
            
        [DataMember, ProtoMember(5)] public long InstantiationTime { get; set; }

        [DataMember, ProtoMember(6)] public Enums.DawControl.PluginWrapperType HostWrapper { get; set; }
        
        [DataMember, ProtoMember(7)] public long PluginCodeVersion { get; set; }
            
        /// <summary>
        /// Built from Regularity and Regular on every access. It has no DataMember or ProtoMember
        /// attribute, so it is never serialized.
        /// </summary>
        public RegularAndRegularity RegularAndRegularity => new RegularAndRegularity(Regularity, Regular);

        public override string ToString() =>
                $"Plugin Instance [Regularity {Regularity}], " +
                $"[Regular {Regular}], " +
                $"[Host DAW {Host}], " +
                $"[Instantiation time {InstantiationTime}] " +
                $"[Wrapper {HostWrapper}] " +
                $"[Version {PluginCodeVersion}]";
    }

    [DataContract, ProtoContract]
    public class NucleusXPageSelectionValueEventArgs : ValueEventArgs, IEquatable<NucleusXPageSelectionValueEventArgs>
    {
        public NucleusXPageSelectionValueEventArgs() { }

        /// <summary>
        /// softKeyBankChange is false when omitted.
        /// </summary>
        public NucleusXPageSelectionValueEventArgs(int selectedLayer,
                                                   LayerOption selectedLayerOption,
                                                   int selectedSoftKeyBank,
                                                   bool softKeyBankChange = default)
        {
            SelectedLayer = selectedLayer;
            SelectedLayerOption = selectedLayerOption;
            SelectedSoftKeyBank = selectedSoftKeyBank;
            SoftKeyBankChange = softKeyBankChange;
        }

        [DataMember, ProtoMember(1)]
        public int SelectedLayer { get; set; }
        [DataMember, ProtoMember(2)]
        public LayerOption SelectedLayerOption { get; set; }
        [DataMember, ProtoMember(3)]
        public int SelectedSoftKeyBank { get; set; }

        /// <summary>
        /// Has no DataMember or ProtoMember attribute, so it is not sent, and a deserialized
        /// instance holds false here. Equals and GetHashCode still take it into account.
        /// </summary>
        public bool SoftKeyBankChange { get; set; } = false;

        public override string ToString() =>
            $"[SelectedLayer {SelectedLayer}], [SelectedLayerOption {SelectedLayerOption}], " +
            $"[SelectedSoftKeyBank {SelectedSoftKeyBank}], " +
            $"[SoftKeyBankChange {SoftKeyBankChange}]";

        /// <summary>
        /// Compares the four properties one by one. The reference check only short-circuits the
        /// case where both references point to the same instance.
        /// </summary>
        public bool Equals(NucleusXPageSelectionValueEventArgs other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return SelectedLayer == other.SelectedLayer && SelectedLayerOption == other.SelectedLayerOption &&
                   SelectedSoftKeyBank == other.SelectedSoftKeyBank && SoftKeyBankChange == other.SoftKeyBankChange;
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // Requires the exact runtime type before casting, so a derived instance with the same
            // values is not equal through this overload.
            if (obj.GetType() != this.GetType()) {
                return false;
            }

            return Equals((NucleusXPageSelectionValueEventArgs)obj);
        }

        public override int GetHashCode() {
            // unchecked lets each multiply-by-397 step wrap around instead of throwing on
            // overflow. Example: layer 1, an option whose int value is 0, bank 2 and no change
            // give 1 and then 1*397^0=397, then 397*397^2=157611, then 157611*397^0=62571567.
            unchecked
            {
                var hashCode = SelectedLayer;
                hashCode = (hashCode * 397) ^ (int)SelectedLayerOption;
                hashCode = (hashCode * 397) ^ SelectedSoftKeyBank;
                hashCode = (hashCode * 397) ^ SoftKeyBankChange.GetHashCode();
                return hashCode;
            }
        }
    }
    #endregion
}
