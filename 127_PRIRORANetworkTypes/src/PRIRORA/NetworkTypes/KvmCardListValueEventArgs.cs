using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The KVM cards one surface holds (109 KvmCard sends it; an empty list says it has none).
    /// </summary>
    [DataContract, ProtoContract]
    public class KvmCardListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public List<KvmCardValueEventArgs> KvmCardList { get; set; }
    }
}
