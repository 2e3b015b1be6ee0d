/*
 * Server-specific remote machine data: a model name plus flags for whether the server is connected
 * and whether it awaits a password. Under protobuf-net these members are numbered apart from the
 * base members.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [DataContract]
    public class RemoteServerData : RemoteMachineData
    {
        public RemoteServerData()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public string ModelName { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public bool Connected { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public bool AwaitingPassword { get; set; }
    }
}
