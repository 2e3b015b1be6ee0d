using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.EventLib
{
    /// <summary>The event that an output action fires.</summary>
    [DataContract, ProtoContract]
    public class EventInfo
    {
    }
}
