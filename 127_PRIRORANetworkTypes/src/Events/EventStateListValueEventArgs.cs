/*
 * Wraps a list of event states so they are sent as one value. Elements may be plain event states
 * or module states, because the element type is the concrete state base with its include tag.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class EventStateListValueEventArgs : ValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private List<EventStateValueEventArgs> m_states;

        /// <summary>
        /// Keeps the caller's list itself, not a copy.
        /// </summary>
        public EventStateListValueEventArgs(List<EventStateValueEventArgs> stateList) {
            this.m_states = stateList;
        }

        public EventStateListValueEventArgs()
            :
            base() {
            this.m_states = new List<EventStateValueEventArgs>();
        }

        public List<EventStateValueEventArgs> States {
            get {
                return this.m_states;
            }
        }
    }
}
