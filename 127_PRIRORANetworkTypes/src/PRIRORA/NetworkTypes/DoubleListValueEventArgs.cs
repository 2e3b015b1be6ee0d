using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A list of real numbers (the FFT overlay's slot frequencies).</summary>
    [DataContract, ProtoContract]
    public class DoubleListValueEventArgs : ValueEventArgs
    {
        public DoubleListValueEventArgs()
        {
            DoubleListValue = new List<double>();
        }

        public DoubleListValueEventArgs(List<double> doubleListValue)
        {
            DoubleListValue = doubleListValue ?? new List<double>();
        }

        [DataMember, ProtoMember(1)] public List<double> DoubleListValue { get; private set; }

        public override string ToDisplayString()
        {
            return string.Join(",", DoubleListValue);
        }
    }
}
