using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>The network mode an application runs in.</summary>
    [DataContract, ProtoContract]
    public class AppNetworkModeValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] public AppNetworkMode Mode { get; set; }

        public override string ToDisplayString()
        {
            return Mode.ToString();
        }
    }
}
