/*
 * Settings payload for a fader-start event source. It keeps a subset of the fader settings
 * (regularity, regular number, fader index and mute handling) without the gain trigger or
 * ignore-regular fields. These sit in readonly members numbered 1 to 4 of this subtype's own
 * protobuf level and are returned through getters.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class FaderStartEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private readonly AssignerRegularity m_regularity;
        [ProtoMember(2)]
        [DataMember]
        private readonly int m_regular;
        [ProtoMember(3)]
        [DataMember]
        private readonly int m_faderIndex;
        [ProtoMember(4)]
        [DataMember]
        private readonly bool m_ignoreMute;

        /// <summary>
        /// Forwards only the ignore-status flag, so both tally flags stay false. The four values
        /// are copied with no checks. Member numbers here do not clash with the base's members 1 to
        /// 3, because protobuf-net writes each class level as a separate nested message.
        /// </summary>
        public FaderStartEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
                        bool state, AssignerRegularity regularity, int regular,
                        int faderIndex, bool ignoreMute, bool sourceStatusIsIgnored) :

                        base(eventRoutingId, sourceRoutingId, isEnabled, state, sourceStatusIsIgnored: sourceStatusIsIgnored) {
            this.m_regularity = regularity;
            this.m_regular = regular;
            this.m_faderIndex = faderIndex;
            this.m_ignoreMute = ignoreMute;
        }

        public FaderStartEventSourceSettingsValueEventArgs()
            :
            base() {
        }

        public override string SettingsClassName {
            get {
                return "FaderStartEventSourceSettings";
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
    }
}
