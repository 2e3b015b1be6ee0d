/*
 * Describes one event source: its unique id, source type, whether it can act as tally, and its
 * settings payload. The settings field is declared as the abstract settings base, so the concrete
 * subtype is carried through that base's include tags.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class EventSourceValueEventArgs : ValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private int m_uniqueId;
        [ProtoMember(2)]
        [DataMember]
        private EventSourceType m_type;
        [ProtoMember(3)]
        [DataMember]
        private EventSourceSettingsValueEventArgs m_settings;

        [ProtoMember(4)]
        [DataMember]
        private bool m_eventSourceCanBeTally;

        /// <summary>
        /// Stores all four values as given. The source type and the settings subtype are not
        /// checked against each other, and null settings are accepted.
        /// </summary>
        public EventSourceValueEventArgs(int uniqueId, EventSourceType type, bool eventSourceCanBeTally,
                                    EventSourceSettingsValueEventArgs settings) {
            this.m_uniqueId = uniqueId;
            this.m_type = type;
            this.m_eventSourceCanBeTally = eventSourceCanBeTally;
            this.m_settings = settings;
        }

        public EventSourceValueEventArgs()
            :
            base() {
        }

        public int UniqueId {
            get {
                return this.m_uniqueId;
            }
        }

        public EventSourceType Type {
            get {
                return this.m_type;
            }
        }

        public EventSourceSettingsValueEventArgs Settings {
            get {
                return this.m_settings;
            }
        }

        public bool EventSourceCanBeTally {
            get {
                return this.m_eventSourceCanBeTally;
            }
        }
    }
}
