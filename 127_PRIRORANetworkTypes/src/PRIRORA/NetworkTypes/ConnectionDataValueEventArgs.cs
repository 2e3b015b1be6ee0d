using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.Connectivity;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The states of the remote clients, one per client in the order they are listed (038, 196).</summary>
    [DataContract, ProtoContract]
    public class ConnectionDataValueEventArgs : ValueEventArgs
    {
        public ConnectionDataValueEventArgs()
        {
            Connections = new List<ConnectivityClientConnectionData>();
        }

        [DataMember, ProtoMember(1)] public List<ConnectivityClientConnectionData> Connections { get; set; }
    }
}
