/*
 * Base state message pairing an event id with a boolean state. It is concrete, so a plain event
 * state can be sent, and include tag 100 lets the abstract module-state layer extend it with a
 * module id.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    [ProtoInclude(100, typeof(EventModuleStateValueEventArgs))]
    [KnownType(typeof(EventModuleStateValueEventArgs))]
    public class EventStateValueEventArgs : ValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private int m_eventUniqueId;
        [ProtoMember(2)]
        [DataMember]
        private bool m_state;

        public EventStateValueEventArgs(int uniqueId, bool state) {
            this.m_eventUniqueId = uniqueId;
            this.m_state = state;
        }

        public EventStateValueEventArgs()
            :
            base() {
        }

        public int EventUniqueId {
            get {
                return this.m_eventUniqueId;
            }
        }

        public bool State {
            get {
                return this.m_state;
            }
        }
    }
}
