using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace ViewModel
{
    /// <summary>
    /// Holds fixed lists that the automation store/recall filter works with; both lists are static and shared by
    /// every caller.
    /// </summary>
    internal class StoreRecallFilterLists
    {
        /// <summary>
        /// Processing control types the filter handles. Most entries come in Mic, Line, DIO and
        /// Yamaha variants, with Ms forms listed after them, so a new type usually needs each of
        /// its variants added here. The list is readonly only as a reference; its contents can
        /// still be changed at run time by any caller, which would affect every user of it.
        /// </summary>
        public static readonly List<AssignerRegularity> captionSet = new List<AssignerRegularity>{
            AssignerRegularity.AttenuatorMic,
            AssignerRegularity.AttenuatorLine,
            AssignerRegularity.AttenuatorDIO,
            AssignerRegularity.AttenuatorYamaha,
            AssignerRegularity.DelayMic,
            AssignerRegularity.DelayLine,
            AssignerRegularity.DelayDIO,
            AssignerRegularity.DelayYamaha,
            AssignerRegularity.DelayLowFrequencyMic,
            AssignerRegularity.DelayLowFrequencyLine,
            AssignerRegularity.DelayLowFrequencyDIO,
            AssignerRegularity.DelayLowFrequencyYamaha,
            AssignerRegularity.LevelTrimMic,
            AssignerRegularity.LevelTrimLine,
            AssignerRegularity.LevelTrimDIO,
            AssignerRegularity.LevelTrimYamaha,
            AssignerRegularity.StereoWidthMic,
            AssignerRegularity.StereoWidthLine,
            AssignerRegularity.StereoWidthDIO,
            AssignerRegularity.StereoWidthYamaha,
            AssignerRegularity.LFOLocalAdvancedMic,
            AssignerRegularity.LFOLocalAdvancedLine,
            AssignerRegularity.MidsideMic,
            AssignerRegularity.Attenuator,
            AssignerRegularity.DelayMs,
            AssignerRegularity.DelayLowFrequencyMs,
            AssignerRegularity.LevelTrimMs,
            AssignerRegularity.StereoWidthMs,
            AssignerRegularity.MidsideCoincidenceMic,
            AssignerRegularity.MidsideCoincidenceLine,
            AssignerRegularity.FourBandParametricEqualizerMic,
            AssignerRegularity.FourBandParametricEqualizerLine,
            AssignerRegularity.FourBandParametricEqualizerDIO,
            AssignerRegularity.FourBandParametricEqualizerYamaha,
            AssignerRegularity.GraphicEqualizerMic,
            AssignerRegularity.GraphicEqualizerLine,
            AssignerRegularity.GraphicEqualizerDIO,
            AssignerRegularity.GraphicEqualizerYamaha,
            AssignerRegularity.FourBandParametricEqualizerRetroMic,
            AssignerRegularity.FourBandParametricEqualizerRetroLine,
            AssignerRegularity.FourBandParametricEqualizerRetroDIO,
            AssignerRegularity.FourBandParametricEqualizerRetroYamaha,
            AssignerRegularity.GraphicEqualizerRetroMic,
            AssignerRegularity.GraphicEqualizerRetroLine,
            AssignerRegularity.GraphicEqualizerRetroDIO,
            AssignerRegularity.GraphicEqualizerRetroYamaha,
            AssignerRegularity.FourBandParametricEqualizerMs,
            AssignerRegularity.FourBandParametricEqualizerRetroMs,
            AssignerRegularity.GraphicEqualizerRetroMs,
            AssignerRegularity.GraphicEqualizerMs,
            AssignerRegularity.VariableHighPassFilterMic,
            AssignerRegularity.VariableHighPassFilterLine,
            AssignerRegularity.LowPassFilter,
            AssignerRegularity.HighPassFilter,
            AssignerRegularity.VariableHighPassFilter,
            AssignerRegularity.Phase,
            AssignerRegularity.Invert,
            AssignerRegularity.Polarity,
            AssignerRegularity.HighPassFilterTypeA,
            AssignerRegularity.HighPassFilterTypeB,
            AssignerRegularity.HighPassFilterTypeC,
            AssignerRegularity.Compressor,
            AssignerRegularity.LimiterA,
            AssignerRegularity.NoiseGateA,
            AssignerRegularity.LowerSensitivity
        };

        /// <summary>
        /// Automation sections the filter handles, in a fixed order. Like the list above, the
        /// reference cannot be reassigned but the list itself stays mutable and shared, so callers
        /// are expected to read it and not add or remove entries.
        /// </summary>
        public static readonly List<AutoSection> urlInitialized = new List<AutoSection>{
            AutoSection.ActivationMicPreAttAtten,
            AutoSection.ActivationMicPreAttAtten2,
            AutoSection.ActivationMicInputDelay,
            AutoSection.ActivationMicPolarity,
            AutoSection.ActivationMicLF,
            AutoSection.ActivationLineInputGain,
            AutoSection.ActivationLineInputDelay,
            AutoSection.ActivationLinePolarity,
            AutoSection.ActivationLineLF,
            AutoSection.ActivationMicLowCut,
            AutoSection.ActivationMicHighCut,
            AutoSection.ActivationLineHighCut,
            AutoSection.ActivationLineLowCut,
            AutoSection.ActivationAutomix,
            AutoSection.ActivationDIO,
            AutoSection.ActivationMicNR,
            AutoSection.ActivationMicORFilter,
            AutoSection.ActivationMicInterference,
            AutoSection.ActivationMicForceSpeech,
            AutoSection.ActivationMicNoiseDuck,
            AutoSection.ActivationMicCompressor,
            AutoSection.ActivationLNA,
            AutoSection.ActivationDIOOutAttenNew,
            AutoSection.ActivationDIOOutDelay,
            AutoSection.ActivationOneStepThreshold,
            AutoSection.ActivationOutputDelay,
            AutoSection.ActivationInputLevelLimiter,
            AutoSection.ActivationOutputLevelLimiter,
            AutoSection.ActivationInputDynamics,
            AutoSection.ActivationOutputDynamics,
            AutoSection.ActivationOutputBlend,
            AutoSection.ActivationInputNoiseRed,
            AutoSection.ActivationOutputEQ,
            AutoSection.ActivationDynEQ,
            AutoSection.ActivationMixMinus,
            AutoSection.ActivationDISTRIBUTION,
            AutoSection.ActivationHoldLevels,
            AutoSection.ActivationRemoteMutePreset,
            AutoSection.ActivationClockedLogicInput,
            AutoSection.ActivationMicLDelay,
            AutoSection.ActivationMicAEC,
            AutoSection.ActivationLineAEC,
            AutoSection.ActivationMicPreAttAtten3,
            AutoSection.ActivationLNA2,
            AutoSection.ActivationGeneralPurposeAEC,
            AutoSection.ActivationDIOIn,
            AutoSection.ActivationDanteSubscription,
            AutoSection.ActivationMadiIn,
            AutoSection.ActivationMadiOut,
            AutoSection.ActivationStageBox
        };
    }
}
