/*
 * Settings payload for a cue-driven event source. It stores a cue id and an output action index on
 * top of the shared source settings and reports a fixed settings class name.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class CueEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private int m_cueUniqueId;
        [ProtoMember(2)]
        [DataMember]
        private int m_outputActionIndex;

        /// <summary>
        /// Forwards only the ignore-status flag by name, so both tally flags of the base stay false
        /// for cue sources. The two cue values are stored as given, with no range check.
        /// </summary>
        public CueEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId,
                                    bool isEnabled, bool state, int cueUniqueId, int outputActionIndex, bool sourceStatusIsIgnored) :

                base(eventRoutingId, sourceRoutingId, isEnabled, state, sourceStatusIsIgnored: sourceStatusIsIgnored) {
            this.m_cueUniqueId = cueUniqueId;
            this.m_outputActionIndex = outputActionIndex;
        }

        public CueEventSourceSettingsValueEventArgs()
            :
            base() {
        }

        public override string SettingsClassName {
            get {
                return "CueEventSourceSettings";
            }
        }

        public int CueUniqueId {
            get {
                return this.m_cueUniqueId;
            }
        }

        public int OutputActionIndex {
            get {
                return this.m_outputActionIndex;
            }
        }
    }
}
