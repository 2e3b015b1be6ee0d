/*
 * Abstract base for every source settings payload. It adds three flags to the module settings
 * base. Its ProtoInclude and KnownType lists name the eight concrete subtypes, so protobuf-net and
 * DataContractSerializer can restore the right derived type from a base-typed reference, such as
 * the Settings field of a source value.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    /// <summary>
    /// Include tags 100 to 107 each map to one subtype, and the order of the attributes does not
    /// matter. A tag must keep its subtype, because protobuf-net writes the tag as the subtype's
    /// field number inside the base message, and remapping it breaks reading data written earlier.
    /// </summary>
    [ProtoContract()]
    [DataContract()]
    [ProtoInclude(100, typeof(CueEventSourceSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(GpiEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(MidiEventSourceSettingsValueEventArgs))]
    [ProtoInclude(102, typeof(MidiEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(GpiEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(CueEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(FaderEventSourceSettingsValueEventArgs))]
    [ProtoInclude(103, typeof(UserKeyEventSourceSettingsValueEventArgs))]
    [ProtoInclude(107, typeof(FaderEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(UserKeyEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(PathControlEventSourceSettingsValueEventArgs))]
    [ProtoInclude(106, typeof(PathControlEventSourceSettingsValueEventArgs))]
    [ProtoInclude(104, typeof(FunctionEventSourceSettingsValueEventArgs))]
    [ProtoInclude(105, typeof(FaderStartEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(FaderStartEventSourceSettingsValueEventArgs))]
    [KnownType(typeof(FunctionEventSourceSettingsValueEventArgs))]
    public abstract class EventSourceSettingsValueEventArgs : EventModuleSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private bool m_sourceStatusIsIgnored;
        [ProtoMember(2)]
        [DataMember]
        private bool m_sourceIsEventTally;
        [ProtoMember(3)]
        [DataMember]
        private bool m_switchFollowsEventTally;

        /// <summary>
        /// All three flags default to false, and each subtype forwards by name only the ones it
        /// uses. The sourceRoutingId value goes to the base's module routing position alongside the
        /// creation type.
        /// </summary>
        protected EventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled, bool state,
                ModuleCreationType creationType = ModuleCreationType.Unknown, bool sourceStatusIsIgnored = false,
                bool sourceIsEventTally = false, bool switchFollowsEventTally = false) :
                base(eventRoutingId, sourceRoutingId, isEnabled, state, creationType) {

            this.m_sourceStatusIsIgnored = sourceStatusIsIgnored;
            this.m_sourceIsEventTally = sourceIsEventTally;
            this.m_switchFollowsEventTally = switchFollowsEventTally;
        }

        protected EventSourceSettingsValueEventArgs()
            :
            base() {
        }

        public bool SourceStatusIsIgnored {
            get {
                return this.m_sourceStatusIsIgnored;
            }
        }

        public bool SourceIsEventTally {
            get {
                return this.m_sourceIsEventTally;
            }
        }

        public bool SwitchFollowsEventTally {
            get {
                return this.m_switchFollowsEventTally;
            }
        }
    }
}
