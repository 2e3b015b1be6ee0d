/*
 * Middle layer for commands aimed at one source of an event. It adds the source id to the event id
 * held by the base, and is subtype 105 of that base. Its ProtoInclude and KnownType lists name the
 * source commands, so both serializers can resolve them two levels down.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(SetEventSourceTypeValueEventArgs))]
    [ProtoInclude(101, typeof(DeleteEventSourceValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventSourceValueEventArgs))]
    [ProtoInclude(103, typeof(ConfigureEventSourceValueEventArgs))]
    [ProtoInclude(104, typeof(TestEventSourceValueEventArgs))]
    [KnownType(typeof(SetEventSourceTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventSourceValueEventArgs))]
    [KnownType(typeof(SelectEventSourceValueEventArgs))]
    [KnownType(typeof(ConfigureEventSourceValueEventArgs))]
    [KnownType(typeof(TestEventSourceValueEventArgs))]
    public class EventSourceCmdValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// Tag 1 here is separate from the base's tag 1, since each inheritance level is its own
        /// protobuf-net message.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        private int m_sourceUniqueId;

        public EventSourceCmdValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId)
            : base(eventUniqueId)
        {
            m_sourceUniqueId = sourceUniqueId;
        }

        /// <summary>
        /// Leaves both ids at 0.
        /// </summary>
        public EventSourceCmdValueEventArgs()
        {
        }

        public Int32 SourceUniqueId
        {
            get { return m_sourceUniqueId; }
        }
    }
}
