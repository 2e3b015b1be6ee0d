/*
 * Command that deletes one source of an event, named by both ids; it adds no fields to the source
 * command base.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DeleteEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public DeleteEventSourceValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId)
            : base(eventUniqueId, sourceUniqueId)
        {}

        public DeleteEventSourceValueEventArgs()
        {
        }
    }
}
