using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Connectivity
{
    /// <summary>The state of one remote client as a server shows it (038 ServerToClientConnectivity).</summary>
    [DataContract, ProtoContract]
    public class ConnectivityClientConnectionData
    {
        [DataMember, ProtoMember(1)] public ClientConnectionStatus ClientStatus { get; set; }
    }
}
