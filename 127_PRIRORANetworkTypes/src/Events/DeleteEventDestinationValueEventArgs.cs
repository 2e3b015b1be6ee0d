/*
 * Command that deletes one destination of an event, named by both ids; it adds no fields to the
 * destination command base.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DeleteEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        public DeleteEventDestinationValueEventArgs(Int32 eventUniqueId, Int32 destinationUniqueId)
            : base(eventUniqueId, destinationUniqueId)
        {}

        public DeleteEventDestinationValueEventArgs()
        {
        }
    }
}
