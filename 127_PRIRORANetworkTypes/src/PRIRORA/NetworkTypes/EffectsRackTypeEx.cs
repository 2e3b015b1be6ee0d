using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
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
