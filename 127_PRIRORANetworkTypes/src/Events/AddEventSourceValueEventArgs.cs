/*
 * Command message that targets one event by its unique id; it adds no fields and is serialized as
 * subtype 103 of the event command base.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class AddEventSourceValueEventArgs : EventCmdValueEventArgs
    {
        public AddEventSourceValueEventArgs(int uniqueId)
            : base(uniqueId)
        {

        }

        public AddEventSourceValueEventArgs()
        {
        }
    }
}
