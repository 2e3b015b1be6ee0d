using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    // Prepare messages that PrepareEventArgs lists among its subtypes. Their own fields are added
    // by the parts that fill them in.

    [DataContract, ProtoContract]
    public class IntPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>The range an int function holds its input to.</summary>
        [DataMember, ProtoMember(1)] public int TravelMin { get; set; }
        [DataMember, ProtoMember(2)] public int TravelMax { get; set; }
    }

    [DataContract, ProtoContract]
    public class MeterPrepareEventArgs : PrepareEventArgs
    {
        [DataContract, ProtoContract]
        public class DspPeakSourceInfo { }
    }

    [DataContract, ProtoContract]
    public class MeterGraphPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class ProcessingOrderPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class BusFeedPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class TimecodeSourcePrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class LissajousGraphPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class JellyfishGraphPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class DeltaPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class DelayedValueRealPrepareEventArgs : RealPrepareEventArgs { }

    /// <summary>Marks prepare data whose control sends scroll steps instead of absolute values.</summary>
    public interface IRequiresScrollInput { }
}
