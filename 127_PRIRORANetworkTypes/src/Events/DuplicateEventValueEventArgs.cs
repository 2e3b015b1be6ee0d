/*
 * Command that duplicates one event, named by its unique id; it is serialized as subtype 111 of
 * the event command base.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class DuplicateEventValueEventArgs : EventCmdValueEventArgs
    {
        public DuplicateEventValueEventArgs(int eventUniqueId)
            : base(eventUniqueId)
        {

        }

        public DuplicateEventValueEventArgs()
        {
        }
    }
}
