/*
 * Root of the event command messages: it holds the id of the event a command targets. The add,
 * delete, duplicate, select and configure commands derive from it, either directly or through the
 * source and destination command bases. The ProtoInclude tags let protobuf-net write and read the
 * concrete subtype, and the KnownType list does the same for DataContractSerializer. A new command
 * type needs an entry in both lists, with a tag not used before.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(SetEventNameValueEventArgs))]
    [ProtoInclude(101, typeof(SetEventTypeValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventValueEventArgs))]
    [ProtoInclude(103, typeof(AddEventSourceValueEventArgs))]
    [ProtoInclude(104, typeof(AddEventDestinationValueEventArgs))]
    [ProtoInclude(105, typeof(EventSourceCmdValueEventArgs))]
    [ProtoInclude(106, typeof(EventDestinationCmdValueEventArgs))]
    [ProtoInclude(107, typeof(SetEventTriggerTypeValueEventArgs))]
    [ProtoInclude(108, typeof(DeleteEventValueEventArgs))]
    [ProtoInclude(109, typeof(SetEventTallySourceIdValueEventArgs))]
    [ProtoInclude(110, typeof(SetEventEnabledValueEventArgs))]
    [ProtoInclude(111, typeof(DuplicateEventValueEventArgs))]
    [KnownType(typeof(SetEventNameValueEventArgs))]
    [KnownType(typeof(SetEventTypeValueEventArgs))]
    [KnownType(typeof(SelectEventValueEventArgs))]
    [KnownType(typeof(EventDestinationCmdValueEventArgs))]
    [KnownType(typeof(AddEventDestinationValueEventArgs))]
    [KnownType(typeof(AddEventSourceValueEventArgs))]
    [KnownType(typeof(SetEventTriggerTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventValueEventArgs))]
    [KnownType(typeof(SetEventTallySourceIdValueEventArgs))]
    [KnownType(typeof(SetEventEnabledValueEventArgs))]
    [KnownType(typeof(DuplicateEventValueEventArgs))]
    [KnownType(typeof(EventSourceCmdValueEventArgs))]
    public class EventCmdValueEventArgs : ValueEventArgs
    {
        // This is field 1 of this type. The subtype tags start at 100 so they stay clear of this
        // member number.
        [ProtoMember(1)]
        [DataMember]
        int m_uniqueId;
        public EventCmdValueEventArgs(Int32 uniqueId)
        {
            m_uniqueId = uniqueId;
        }

        // For serializers; the id stays 0 until the data fills it.
        public EventCmdValueEventArgs()
        {
        }

        public Int32 UniqueId { get { return m_uniqueId; } }
    }
}
