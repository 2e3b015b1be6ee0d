/*
 * Immutable settings payload for a fader-driven event source. The constructor copies regularity,
 * regular number, fader index, mute and trigger gain options into readonly fields. These serialize
 * as protobuf members 1 to 7 of this subtype's own message level, and the getters hand them back
 * unchanged.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class FaderEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private readonly AssignerRegularity m_regularity;
        [ProtoMember(2)]
        [DataMember]
        private readonly int m_regular;
        [ProtoMember(3)]
        [DataMember]
        private readonly bool m_ignoreRegular;
        [ProtoMember(4)]
        [DataMember]
        private readonly int m_faderIndex;
        [ProtoMember(5)]
        [DataMember]
        private readonly bool m_ignoreMute;
        /// <summary>
        /// This type only carries the value and the flag below together; it performs no comparison
        /// with either.
        /// </summary>
        [ProtoMember(6)]
        [DataMember]
        private readonly double m_triggerGainValue;
        [ProtoMember(7)]
        [DataMember]
        private readonly bool m_triggerGainAbove;

        /// <summary>
        /// The argument named moduleRoutingId is passed to the base in the source routing position.
        /// Only the ignore-status flag is forwarded, so both tally flags default to false. No value
        /// is validated, so a negative fader index or any gain number is kept as is.
        /// </summary>
        public FaderEventSourceSettingsValueEventArgs(int eventRoutingId, int moduleRoutingId, bool isEnabled,
                bool state, AssignerRegularity regularity, int regular, bool ignoreRegular, int faderIndex,
                bool ignoreMute, double triggerGainValue, bool triggerGainAbove, bool sourceStatusIsIgnored) :
                base(eventRoutingId, moduleRoutingId, isEnabled, state, sourceStatusIsIgnored: sourceStatusIsIgnored) {
            this.m_regularity = regularity;
            this.m_regular = regular;
            this.m_ignoreRegular = ignoreRegular;
            this.m_faderIndex = faderIndex;
            this.m_ignoreMute = ignoreMute;
            this.m_triggerGainValue = triggerGainValue;
            this.m_triggerGainAbove = triggerGainAbove;
        }
        public FaderEventSourceSettingsValueEventArgs()
            :
            base() {
        }

        /// <summary>
        /// Fixed name, distinct from the names returned by every other source settings subtype
        /// shown.
        /// </summary>
        public override string SettingsClassName {
            get {
                return "FaderEventSourceSettings";
            }
        }

        public AssignerRegularity Regularity {
            get {
                return this.m_regularity;
            }
        }

        public int Regular {
            get {
                return this.m_regular;
            }
        }
        public bool IgnoreRegular {
            get {
                return this.m_ignoreRegular;
            }
        }

        public int FaderIndex {
            get {
                return this.m_faderIndex;
            }
        }

        public bool IgnoreMute {
            get {
                return this.m_ignoreMute;
            }
        }
        public double TriggerGainValue {
            get {
                return this.m_triggerGainValue;
            }
        }
        public bool TriggerGainAbove {
            get {
                return this.m_triggerGainAbove;
            }
        }
    }
}
