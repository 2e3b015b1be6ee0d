/*
 * Command message that targets one event by its unique id; it adds no fields and is serialized as
 * subtype 104 of the event command base.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class AddEventDestinationValueEventArgs : EventCmdValueEventArgs
    {
        public AddEventDestinationValueEventArgs(int uniqueId)
            : base(uniqueId)
        {

        }

        public AddEventDestinationValueEventArgs()
        {
        }
    }
}
