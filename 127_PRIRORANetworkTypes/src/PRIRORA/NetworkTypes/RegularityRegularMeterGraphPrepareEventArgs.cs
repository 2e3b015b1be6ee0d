using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A meter graph's sources together with the path (regularity and regular) they are metered on (067's FFT
    /// analyser keeps one history per path).
    /// </summary>
    [DataContract, ProtoContract]
    public class RegularityRegularMeterGraphPrepareEventArgs : MeterGraphPrepareEventArgs
    {
        [DataMember, ProtoMember(1)] public AssignerRegularity Regularity { get; set; }
        [DataMember, ProtoMember(2)] public int Regular { get; set; }
    }
}
