using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>A timecode value as it travels between processes.</summary>
    [DataContract, ProtoContract]
    public class Timecode
    {
    }
}
