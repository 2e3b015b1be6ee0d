using System;
using System.Collections.Generic;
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

        /// <summary>One metered source: its meter and where it sits in the path's format.</summary>
        [DataContract, ProtoContract]
        public class SourceInfo
        {
            public SourceInfo() { }

            public SourceInfo(MeterEntry meterEntry, MeterSourceFormattingInfo formattingInfo)
            {
                MeterEntry = meterEntry;
                FormattingInfo = formattingInfo;
            }

            [DataMember, ProtoMember(1)] public MeterEntry MeterEntry { get; private set; }
            [DataMember, ProtoMember(2)] public MeterSourceFormattingInfo FormattingInfo { get; private set; }
        }

        /// <summary>The sources in source order.</summary>
        [DataMember, ProtoMember(1)] public List<SourceInfo> SourceInfoList { get; set; } = new List<SourceInfo>();

        [DataMember, ProtoMember(2)] public MeterOverloadDisplayMode MeterOverloadDisplayMode { get; set; }

        /// <summary>The values already carry their ballistics (a DAW's meters, 060), so a display must not apply
        /// them again (162 MeterAssignerControl).</summary>
        [DataMember, ProtoMember(3)] public bool BallisticsAlreadyApplied { get; set; }

        /// <summary>The meter values are already in dB, not linear.</summary>
        [DataMember, ProtoMember(4)] public bool ValuesAlreadydB { get; set; }

        /// <summary>How many metered sources the prepare lists.</summary>
        public int NumMeterSources => SourceInfoList.Count;
    }

    [DataContract, ProtoContract]
    [KnownType(typeof(RegularityRegularMeterGraphPrepareEventArgs))]
    [ProtoInclude(100, typeof(RegularityRegularMeterGraphPrepareEventArgs))]
    public class MeterGraphPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>One graphed source: the first of its meters (the rest follow it) and where it sits in the
        /// path's format.</summary>
        [DataContract, ProtoContract]
        public class SourceInfo : ICloneable
        {
            public SourceInfo() { }

            public SourceInfo(MeterEntry firstMeter, int numMeters, MeterSourceFormattingInfo formattingInfo)
            {
                FirstMeter = firstMeter;
                NumMeters = numMeters;
                FormattingInfo = formattingInfo;
            }

            [DataMember, ProtoMember(1)] public MeterEntry FirstMeter { get; private set; }
            [DataMember, ProtoMember(2)] public MeterSourceFormattingInfo FormattingInfo { get; private set; }
            [DataMember, ProtoMember(3)] public int NumMeters { get; private set; }

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>The sources in source order.</summary>
        [DataMember, ProtoMember(1)] public List<SourceInfo> SourceInfoList { get; set; } = new List<SourceInfo>();
    }

    [DataContract, ProtoContract]
    public class ProcessingOrderPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class BusFeedPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>The feed points a control may offer.</summary>
        [DataMember, ProtoMember(1)] public List<BusFeedPoint> AvailableFeedPoints { get; set; } = new List<BusFeedPoint>();
    }

    [DataContract, ProtoContract]
    public class TimecodeSourcePrepareEventArgs : PrepareEventArgs
    {
        /// <summary>The timecode sources a control may offer.</summary>
        [DataMember, ProtoMember(1)] public List<TimecodeLib.TimecodeSource> ValidSources { get; set; } = new List<TimecodeLib.TimecodeSource>();
    }

    [DataContract, ProtoContract]
    public class LissajousGraphPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>The first of the graph's meters and the number of points each meter packet holds, and the
        /// labels of the X and Y axes (067 LissajousGraphViewModel).</summary>
        [DataMember, ProtoMember(1)] public MeterEntry FirstGraphMeterEntry { get; set; }
        [DataMember, ProtoMember(2)] public int NumGraphPoints { get; set; }
        [DataMember, ProtoMember(3)] public string XLabel { get; set; }
        [DataMember, ProtoMember(4)] public string YLabel { get; set; }
    }

    [DataContract, ProtoContract]
    public class JellyfishGraphPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>One leg of the jellyfish phase scope (067 JellyfishGraphViewModel): its number, its label and
        /// the angle it is drawn at.</summary>
        [DataContract, ProtoContract]
        public class NodeInfo
        {
            [DataMember, ProtoMember(1)] public int LegNum { get; set; }
            [DataMember, ProtoMember(2)] public string Label { get; set; }
            [DataMember, ProtoMember(3)] public double DisplayAngle { get; set; }
        }

        /// <summary>The legs the scope draws.</summary>
        [DataMember, ProtoMember(1)] public List<NodeInfo> NodeInfoList { get; set; } = new List<NodeInfo>();
    }

    [DataContract, ProtoContract]
    public class DeltaPrepareEventArgs : PrepareEventArgs { }

    [DataContract, ProtoContract]
    public class DelayedValueRealPrepareEventArgs : RealPrepareEventArgs
    {
        /// <summary>How long (ms) a moved value likely takes to come back (a DAW's echo, 060), which a motor fader
        /// waits before following values again after a touch release (162).</summary>
        [DataMember, ProtoMember(1)] public int LikelyValueDelayMs { get; set; }
    }

    /// <summary>Marks prepare data whose control sends scroll steps instead of absolute values.</summary>
    public interface IRequiresScrollInput { }
}
