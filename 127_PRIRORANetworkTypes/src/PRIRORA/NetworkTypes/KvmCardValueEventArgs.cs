using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One KVM card as a surface reports it to the server (109 KvmCard's card information control,
    /// read by 110 KvmCardProxy): the card's serial number and the surface id of its host.
    /// </summary>
    [DataContract, ProtoContract]
    public class KvmCardValueEventArgs : ValueEventArgs
    {
        public KvmCardValueEventArgs()
        {
        }

        public KvmCardValueEventArgs(string serial, short hostSurfaceId)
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
