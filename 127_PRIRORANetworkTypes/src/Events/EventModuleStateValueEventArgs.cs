/*
 * Abstract middle layer of the state hierarchy that adds a module id to the event id and boolean
 * state. protobuf-net writes it as include tag 100 inside the event-state message. Tags 100 and
 * 101 here then pick the concrete source or destination subtype.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    [ProtoInclude(100, typeof(EventSourceStateValueEventArgs))]
    [ProtoInclude(101, typeof(EventDestinationStateValueEventArgs))]
    [KnownType(typeof(EventSourceStateValueEventArgs))]
    [KnownType(typeof(EventDestinationStateValueEventArgs))]
    public abstract class EventModuleStateValueEventArgs : EventStateValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private int m_moduleUniqueId;

        protected EventModuleStateValueEventArgs(int eventUniqueId, int moduleUniqueId, bool state) : base(eventUniqueId, state) {
            this.m_moduleUniqueId = moduleUniqueId;
        }

        protected EventModuleStateValueEventArgs() {
        }

        public int ModuleUniqueId {
            get {
                return this.m_moduleUniqueId;
            }
        }
    }
}
