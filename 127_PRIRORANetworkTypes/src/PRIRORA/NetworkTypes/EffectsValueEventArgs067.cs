using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The DSP usage of every effects rack type (the effects screen's per-type usage display, 067
    /// PerEffectTypeDspUsageAssignerControl): one usage record per rack type.
    /// </summary>
    [DataContract, ProtoContract]
    public class EffectsRackTypeDspUsageValueEventArgs : ValueEventArgs
    {
        /// <summary>The DSP blocks and batches one rack type has allocated and uses.</summary>
        [DataContract, ProtoContract]
        public struct TypeDspUsageData
        {
            [DataMember, ProtoMember(1)] public EffectsRackType RackType { get; set; }
            /// <summary>Blocks allocated to the type, spare blocks included.</summary>
            [DataMember, ProtoMember(2)] public int NumDspBlocksAllocatedIncSpare { get; set; }
            [DataMember, ProtoMember(3)] public int NumDspBatchesAllocated { get; set; }
            [DataMember, ProtoMember(4)] public int NumInUseBlocks { get; set; }
            [DataMember, ProtoMember(5)] public int MaxInUseBlocks { get; set; }
            [DataMember, ProtoMember(6)] public int MaxDspBlocks { get; set; }
            /// <summary>Slots in one block.</summary>
            [DataMember, ProtoMember(7)] public int BlockSize { get; set; }
            [DataMember, ProtoMember(8)] public double PercentageDspUsedIncSpare { get; set; }
            /// <summary>The share of the latest batch that is spare.</summary>
            [DataMember, ProtoMember(9)] public double PercentageDspBatchSpare { get; set; }
        }

        [DataMember, ProtoMember(1)] public List<TypeDspUsageData> UsageData { get; set; } = new List<TypeDspUsageData>();

        /// <summary>The usage of a rack type; a type without a record gives the empty (default) usage.</summary>
        public TypeDspUsageData GetData(EffectsRackType rackType)
        {
            return UsageData.FirstOrDefault(data => data.RackType == rackType);
        }
    }

    /// <summary>
    /// The DSP blocks free in the effects racks and, for each rack type, leg count and format kind, the blocks one
    /// instance takes (the effects list menu, 067 FxListDisplayViewModel: it shows every type, enabled where it fits).
    /// </summary>
    [DataContract, ProtoContract]
    public class AvailableEffectsRackBlocksValueEventArgs : ValueEventArgs
    {
        /// <summary>The blocks one instance of a rack type takes for a number of legs, with or without a format.</summary>
        [DataContract, ProtoContract]
        public class EffectBlocks
        {
            [DataMember, ProtoMember(1)] public EffectsRackType RackType { get; set; }
            [DataMember, ProtoMember(2)] public int NumLegs { get; set; }
            [DataMember, ProtoMember(3)] public bool HasFormat { get; set; }
            [DataMember, ProtoMember(4)] public int NumBlocks { get; set; }
        }

        [DataMember, ProtoMember(1)] public int AvailableBlocks { get; set; }

        [DataMember, ProtoMember(2)] public List<EffectBlocks> Effects { get; set; } = new List<EffectBlocks>();
    }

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

    /// <summary>
    /// The control name an effects rack type's panel has in the effects container (067 EffectsContainerViewModel,
    /// 065's effects container control groups): the name its panel view model goes by in the assigner.
    /// </summary>
    public static class EffectsRackTypeEx
    {
        private static readonly Dictionary<EffectsRackType, string> controlGroupNames = new Dictionary<EffectsRackType, string>
        {
            { EffectsRackType.AmbisonicsDecoderNew, "AmbisonicsDecoder2" },
            { EffectsRackType.AmpCabinet, "AmpCab" },
            { EffectsRackType.FFTAnalyser, "Analyzer" },
            { EffectsRackType.BandSplitChorus, "ChorusBandSplit" },
            { EffectsRackType.GuitarChorus, "ChorusGuitar" },
            { EffectsRackType.StereoChorus, "ChorusStereo" },
            { EffectsRackType.VocalChorus, "ChorusVocal" },
            { EffectsRackType.DownMixer1, "MonoDownMixer" },
            { EffectsRackType.DownMixer2, "StereoDownMixer" },
            { EffectsRackType.DynamicEqOneBand, "DynamicEQ1" },
            { EffectsRackType.DynamicEqTwoBand, "DynamicEQ2" },
            { EffectsRackType.DynamicEqFourBand, "DynamicEQ4" },
            { EffectsRackType.BandSplitFlanger, "FlangerBandsplit" },
            { EffectsRackType.ClassicFlanger, "FlangerClassic" },
            { EffectsRackType.EnvelopeFlanger, "FlangerEnvelope" },
            { EffectsRackType.PanningFlanger, "FlangerPanning" },
            { EffectsRackType.FunctionGeneratorPlus, "FuncGenPlus" },
            { EffectsRackType.Graphic, "GraphicEQ" },
            { EffectsRackType.LongBasicDelay, "Long" },
            { EffectsRackType.ShortBasicDelay, "Short" },
            { EffectsRackType.MatrixMixerL, "MatrixMixerLarge" },
            { EffectsRackType.MatrixMixerS, "MatrixMixerSmall" },
            { EffectsRackType.MEq8, "Multi8BandEq" },
            { EffectsRackType.MEq16, "Multi16BandEq" },
            { EffectsRackType.MEq24, "Multi24BandEq" },
            { EffectsRackType.TwoTapMultiTapDelay, "Multi2TapDelay" },
            { EffectsRackType.FourTapMultiTapDelay, "Multi4TapDelay" },
            { EffectsRackType.SixTapMultiTapDelay, "Multi6TapDelay" },
            { EffectsRackType.MultiBandCompressor, "MultiBandComp" },
            { EffectsRackType.Parametric6Eq, "Parametric6EQ" },
            { EffectsRackType.Parametric10Eq, "Parametric10EQ" },
            { EffectsRackType.DegenVerb, "ReverbDegen" },
            { EffectsRackType.BuiltInGatedReverb, "ReverbGated" },
            { EffectsRackType.BuiltInHallReverbAmbient, "ReverbHallAmbient" },
            { EffectsRackType.BuiltInHallReverbCathedral, "ReverbHallCathedral" },
            { EffectsRackType.BuiltInHallReverbRecordingRoom, "ReverbHallRecordingRoom" },
            { EffectsRackType.BuiltInHallReverbStadium, "ReverbHallStadium" },
            { EffectsRackType.BuiltInHallReverbTight, "ReverbHallTight" },
            { EffectsRackType.BuiltInPlateReverb, "ReverbPlate" },
            { EffectsRackType.SimpleShortDelay, "ShortSimpleDelay" },
            { EffectsRackType.SimpleLongDelay, "SimpleDelay" },
            { EffectsRackType.Transient, "TransientShaper" },
            { EffectsRackType.VHDSaturate, "Vhd" },
        };

        /// <summary>The panel's name; a type not listed above goes by its own name.</summary>
        public static string GetEffectsRackTypeControlGroupName(EffectsRackType rackType)
        {
            return controlGroupNames.TryGetValue(rackType, out var name) ? name : rackType.ToString();
        }

        /// <summary>The prefix of the panel's control names, such as "ReverbPlate." for the plate reverb.</summary>
        public static string GetEffectsRackTypeControlNamePrefix(this EffectsRackType rackType)
        {
            return GetEffectsRackTypeControlGroupName(rackType) + ".";
        }
    }
}
