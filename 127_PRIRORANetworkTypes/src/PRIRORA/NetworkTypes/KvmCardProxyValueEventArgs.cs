using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One KVM card as the server's card proxy list announces it to the clients (110
    /// KvmCardProxy sends it, 109 KvmCard reads it): the card's serial number and the surface id
    /// of the surface it is assigned to (0 when none).
    /// </summary>
    [DataContract, ProtoContract]
    public class KvmCardProxyValueEventArgs : ValueEventArgs
    {
        public KvmCardProxyValueEventArgs()
        {
        }

        public KvmCardProxyValueEventArgs(string serial, short hostSurfaceId)
        {
            Serial = serial;
            HostSurfaceId = hostSurfaceId;
        }

        [DataMember, ProtoMember(1)]
        public string Serial { get; private set; }

        /// <summary>The host surface as a packed SurfaceId (mode &lt;&lt; 8 | index).</summary>
        [DataMember, ProtoMember(2)]
        public short HostSurfaceId { get; private set; }
    }
}
