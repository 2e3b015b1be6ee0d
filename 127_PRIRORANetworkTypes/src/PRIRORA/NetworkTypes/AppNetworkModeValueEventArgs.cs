using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The network mode an application runs in.</summary>
    [DataContract, ProtoContract]
    public class AppNetworkModeValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public AppNetworkMode Mode { get; set; }

        /// <summary>The connection index that goes with the mode: this node's own when local, the remote one when remote.</summary>
        [DataMember, ProtoMember(2)] public int? ConnectionIndex { get; set; }

        public override string ToDisplayString()
        {
            return Mode.ToString();
        }

        public override string ToString()
        {
            return Mode + " index " + ConnectionIndex;
        }
    }
}
