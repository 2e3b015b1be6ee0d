/*
 * Event data pairing a server IP address with a connectivity command; both properties are settable
 * and serialized.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ServerConnectionChangeValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        public string ServerIpAddress { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public ServerConnectivityCommand Command { get; set; }
    }
}
