using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A change to add to a value: DeltaValue / Denominator of the value's range (5, 100 is five
    /// percent), with the magnitude of the step that caused it (an encoder's ticks).
    /// </summary>
    [DataContract, ProtoContract]
    public class DeltaValueEventArgs : ValueEventArgs
    {
        public DeltaValueEventArgs() { }

        public DeltaValueEventArgs(int deltaValue, int denominator = 1, int magnitude = 1, short surfaceId = 0)
        {
            DeltaValue = deltaValue;
            Denominator = denominator;
            Magnitude = magnitude;
            SurfaceId = surfaceId;
        }

        [DataMember, ProtoMember(1)] public int DeltaValue { get; private set; }
        [DataMember, ProtoMember(2)] public int Denominator { get; private set; }
        [DataMember, ProtoMember(3)] public int Magnitude { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " " + DeltaValue + "/" + Denominator + " x" + Magnitude;
        }
    }
}
