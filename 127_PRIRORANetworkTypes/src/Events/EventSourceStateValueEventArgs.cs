/*
 * Module state for an event source. It adds no data, so only its type, written as include tag 100
 * of the base, separates it from a destination state.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class EventSourceStateValueEventArgs : EventModuleStateValueEventArgs {
        public EventSourceStateValueEventArgs(int eventUniqueId, int moduleUniqueId, bool state) : base(eventUniqueId, moduleUniqueId, state) {
        }
        public EventSourceStateValueEventArgs()
            :
            base() {
        }
    }
}
