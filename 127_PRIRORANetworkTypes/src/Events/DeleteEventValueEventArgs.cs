/*
 * Command that deletes one event, named by its unique id; it is serialized as subtype 108 of the
 * event command base.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DeleteEventValueEventArgs : EventCmdValueEventArgs
    {
        public DeleteEventValueEventArgs(int eventUniqueId)
            : base(eventUniqueId)
        {

        }

        public DeleteEventValueEventArgs()
        {
        }
    }
}
