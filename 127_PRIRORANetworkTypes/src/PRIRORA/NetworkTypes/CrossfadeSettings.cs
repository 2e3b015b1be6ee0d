using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Timing of a crossfade, in seconds: when it starts, how long it lasts and when it switches.</summary>
    [DataContract, ProtoContract]
    public class CrossfadeSettings
    {
        [DataMember, ProtoMember(1)] public double StartTime { get; set; }
        [DataMember, ProtoMember(2)] public double Duration { get; set; }
        [DataMember, ProtoMember(3)] public double SwitchAt { get; set; }
    }
}
