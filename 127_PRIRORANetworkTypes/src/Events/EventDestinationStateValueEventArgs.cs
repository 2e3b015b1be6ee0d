/*
 * Marks a module state as belonging to an event destination. It adds no data, so only its type
 * separates it from a source state; that type is written as include tag 101 of the module-state
 * base.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class EventDestinationStateValueEventArgs : EventModuleStateValueEventArgs {
        public EventDestinationStateValueEventArgs(int eventUniqueId, int moduleUniqueId, bool state) : base(eventUniqueId, moduleUniqueId, state) {
        }
        public EventDestinationStateValueEventArgs()
            :
            base() {
        }
    }
}
