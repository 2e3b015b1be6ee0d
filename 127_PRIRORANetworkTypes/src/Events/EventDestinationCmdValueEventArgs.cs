/*
 * Middle layer for commands aimed at one destination of an event. It adds the destination id to
 * the event id held by the base, and is itself subtype 106 of that base. Its own ProtoInclude and
 * KnownType lists name the destination commands, so both serializers can resolve them two levels
 * down.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(SetEventDestinationTypeValueEventArgs))]
    [ProtoInclude(101, typeof(DeleteEventDestinationValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventDestinationValueEventArgs))]
    [ProtoInclude(103, typeof(ConfigureEventDestinationValueEventArgs))]
    [ProtoInclude(104, typeof(TestEventDestinationValueEventArgs))]
    [KnownType(typeof(SetEventDestinationTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventDestinationValueEventArgs))]
    [KnownType(typeof(SelectEventDestinationValueEventArgs))]
    [KnownType(typeof(ConfigureEventDestinationValueEventArgs))]
    [KnownType(typeof(TestEventDestinationValueEventArgs))]
    public class EventDestinationCmdValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// Tag 1 does not collide with the base's tag 1, because protobuf-net writes each
        /// inheritance level as its own nested message.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        private int m_destinationUniqueId;
        public EventDestinationCmdValueEventArgs(Int32 eventUniqueId, Int32 destinationUniqueId)
            : base(eventUniqueId)
        {
            m_destinationUniqueId = destinationUniqueId;
        }

        /// <summary>
        /// Protected, so code outside the hierarchy must supply both ids.
        /// </summary>
        protected EventDestinationCmdValueEventArgs()
        {
        }

        public Int32 DestinationUniqueId { get { return m_destinationUniqueId; } }
    }
}
