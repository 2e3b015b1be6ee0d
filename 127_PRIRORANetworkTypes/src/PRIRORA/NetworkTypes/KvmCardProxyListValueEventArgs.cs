using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The server's list of KVM card proxies, sent to the clients (110 sends, 109 reads).</summary>
    [DataContract, ProtoContract]
    public class KvmCardProxyListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public List<KvmCardProxyValueEventArgs> KvmCardList { get; set; }
    }
}
