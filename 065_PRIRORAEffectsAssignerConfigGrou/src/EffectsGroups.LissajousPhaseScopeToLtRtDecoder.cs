/*
 * Builds assigner configuration groups for four effects inside the partial EffectsGroups builder:
 * a Lissajous phase scope, a listen-mic compressor, a loudness meter and an Lt/Rt decoder. Each
 * function group method wraps an effect in an EffectFunctionGroup keyed by an id derived from the
 * caption set, then chains AddFunction calls whose order fixes each function's slot. Each control
 * group method creates a ControlGroup under control group id 0 and appends control paths formed
 * from a base path. Three control groups match a function group in count and order (9, 27 and 3
 * entries); the phase scope function group has no control group here. Every call constructs a new
 * group.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;

using CaptionSet = PRIRORA.AssignerGroups.FunctionGroupSpecifier;
using static PRIRORA.NetworkTypes.EffectsRackType;
using static PRIRORA.NetworkTypes.AssignerRegularity;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Lays out 22 slots for the phase scope and passes the string
        /// "LissajousPhaseScope.Visible" to the group. Slot 8 holds NoFunctionId as padding, so the
        /// entries after it keep their positions. Several ids recur: Reference at slots 4, 9 and
        /// 13, MeterType at 1 and 14, PeakHoldTime at 2 and 15, Zoom at 17 and 20, and PhaseInvert
        /// at 18 and 19, where the second use adds the arguments 0 and 1. The last slot is a
        /// selection function built for LissajousPhaseScopeZoom with index 0.
        /// </summary>
        FunctionGroup FormatOptions(CaptionSet captionSet) =>
            new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxLissajousPhaseScopeFunctions"), LissajousPhaseScope, "LissajousPhaseScope.Visible")
                .AddFunction("LissajousPhaseScopeCorrelationMeter", Faders)
                .AddFunction("LissajousPhaseScopeMeterType", Faders)
                .AddFunction("LissajousPhaseScopePeakHoldTime", Faders)
                .AddFunction("LissajousPhaseScopePeakHoldReset", Faders)
                .AddFunction("LissajousPhaseScopeReference", Faders)
                .AddFunction("LissajousPhaseScopeLeqMeter", Faders)
                .AddFunction("LissajousPhaseScopeLeqIntegration", Faders)
                .AddFunction("LissajousPhaseScopeLeqReset", Faders)
                .AddFunction(NoFunctionId) // Padding
                .AddFunction("LissajousPhaseScopeReference", Faders)
                .AddFunction("LissajousPhaseScopeSignalMeter", Faders)
                .AddFunction("LissajousPhaseScopeAttackRate", Faders)
                .AddFunction("LissajousPhaseScopeReleaseRate", Faders)
                .AddFunction("LissajousPhaseScopeReference", Faders)
                .AddFunction("LissajousPhaseScopeMeterType", Faders)
                .AddFunction("LissajousPhaseScopePeakHoldTime", Faders)
                .AddFunction("LissajousPhaseScopeGraph", Faders)
                .AddFunction("LissajousPhaseScopeZoom", Faders)
                .AddFunction("LissajousPhaseScopePhaseInvert", Faders)
                .AddFunction("LissajousPhaseScopePhaseInvert", Faders, 0, 1)
                .AddFunction("LissajousPhaseScopeZoom", Faders)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, LissajousPhaseScope, "LissajousPhaseScopeZoom", 0));

        /// <summary>
        /// Each control path is the base path plus a suffix, so a base of "Fx" gives "Fx.Mix" at
        /// index 2. The nine controls line up by index with the nine functions of CloneProcess, and
        /// the Select controls at 3, 5 and 7 sit where that method puts its selection functions.
        /// Here captionSet is a plain string rather than the CaptionSet alias, and generatorID goes
        /// straight to the ControlGroup constructor.
        /// </summary>
        ControlGroup ExtractIcon(string captionSet, string urlInitialized, AssignerControlLocation generatorID) =>
            new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl($"{urlInitialized}.UseExternalKeyButton")               // 0.
                .AddControl($"{urlInitialized}.SideChainSoloButton")                // 1.
                .AddControl($"{urlInitialized}.Mix")                                // 2.
                .AddControl($"{urlInitialized}.SelectMix")                          // 3.
                .AddControl($"{urlInitialized}.Comp")                               // 4.
                .AddControl($"{urlInitialized}.SelectComp")                         // 5.
                .AddControl($"{urlInitialized}.MakeUp")                             // 6.
                .AddControl($"{urlInitialized}.SelectMakeUp")                       // 7.
                .AddControl($"{urlInitialized}.EQButton")                           // 8.
                ;

        /// <summary>
        /// Nine slots in the same order as the ExtractIcon controls. Mix, Amount and MakeUp are
        /// each followed by a function from EffectsParamsGroups.MakeSimpleParamSelectionFunction
        /// for that parameter name with index 0, filling slots 3, 5 and 7. Inserting or removing an
        /// entry shifts every later slot away from its control index.
        /// </summary>
        FunctionGroup CloneProcess(CaptionSet captionSet) =>
            new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxListenMicCompFunctions"), ListenMicComp, "ListenMicComp.Visible")
                .AddFunction("ListenMicCompUseExternalKey", Faders)
                .AddFunction("ListenMicCompScSolo", Faders)
                .AddFunction("ListenMicCompMix", Faders)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, ListenMicComp, "ListenMicCompMix", 0))
                .AddFunction("ListenMicCompAmount", Faders)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, ListenMicComp, "ListenMicCompAmount", 0))
                .AddFunction("ListenMicCompMakeUp", Faders)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, ListenMicComp, "ListenMicCompMakeUp", 0))
                .AddFunction("ListenMicCompEqIn", Faders)
                ;

        /// <summary>
        /// Lists 27 loudness meter controls, numbered 0 to 26 in the trailing comments. Some
        /// suffixes are nested paths, such as Timer.Meter at 8 and Timer.SampleRateEnum at 9, and
        /// the interpolation appends them after the dot unchanged. The order matches PublishDrive
        /// slot for slot.
        /// </summary>
        ControlGroup DisconnectProcess(string captionSet, string urlInitialized, AssignerControlLocation generatorID) =>
            new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl($"{urlInitialized}.MomentaryPower")                  // 0.
                .AddControl($"{urlInitialized}.ShortTermPower")                  // 1.
                .AddControl($"{urlInitialized}.PeakMomentaryPower")              // 2.
                .AddControl($"{urlInitialized}.PeakShortTermPower")              // 3.
                .AddControl($"{urlInitialized}.IntegratedPower")                 // 4.
                .AddControl($"{urlInitialized}.LoudnessRange")                   // 5.
                .AddControl($"{urlInitialized}.LoudnessRangeMin")                // 6.
                .AddControl($"{urlInitialized}.LoudnessRangeMax")                // 7.
                .AddControl($"{urlInitialized}.Timer.Meter")                     // 8.
                .AddControl($"{urlInitialized}.Timer.SampleRateEnum")            // 9.
                .AddControl($"{urlInitialized}.Mode")                            // 10.
                .AddControl($"{urlInitialized}.Start")                           // 11.
                .AddControl($"{urlInitialized}.Stop")                            // 12.
                .AddControl($"{urlInitialized}.Reset")                           // 13.
                .AddControl($"{urlInitialized}.Settings")                        // 14.
                .AddControl($"{urlInitialized}.GlobalControl")                   // 15.
                .AddControl($"{urlInitialized}.Edit")                            // 16.
                .AddControl($"{urlInitialized}.TargetLoudness")                  // 17.
                .AddControl($"{urlInitialized}.TargetVariance")                  // 18.
                .AddControl($"{urlInitialized}.LiRelativeThreshold")             // 19.
                .AddControl($"{urlInitialized}.LraRelativeThreshold")            // 20.
                .AddControl($"{urlInitialized}.DisplayMode")                     // 21.
                .AddControl($"{urlInitialized}.UnitsStyle")                      // 22.
                .AddControl($"{urlInitialized}.ScaleMax")                        // 23.
                .AddControl($"{urlInitialized}.MomentaryHistory.MeterIndex")     // 24.
                .AddControl($"{urlInitialized}.ShortTermHistory.MeterIndex")     // 25.
                .AddControl($"{urlInitialized}.LRAHistogram.Graph")              // 26.
                ;

        /// <summary>
        /// Builds the 27 loudness meter functions without the visibility string that FormatOptions
        /// and CloneProcess pass. Slot 9 is "SampleRate", the only AddFunction call in this file
        /// that passes Sends instead of Faders. It sits at the same index as the
        /// Timer.SampleRateEnum control.
        /// </summary>
        FunctionGroup PublishDrive(CaptionSet captionSet) =>
               new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxLoudnessMeter"), LoudnessMeter)
                .AddFunction("LoudnessMeterMomentaryPower", Faders)
                .AddFunction("LoudnessMeterShortTermPower", Faders)
                .AddFunction("LoudnessMeterPeakMomentaryPower", Faders)
                .AddFunction("LoudnessMeterPeakShortTermPower", Faders)
                .AddFunction("LoudnessMeterIntegratedPower", Faders)
                .AddFunction("LoudnessMeterLoudnessRange", Faders)
                .AddFunction("LoudnessMeterLoudnessRangeMin", Faders)
                .AddFunction("LoudnessMeterLoudnessRangeMax", Faders)
                .AddFunction("LoudnessMeterRunningSamples", Faders)
                .AddFunction("SampleRate", Sends)
                .AddFunction("LoudnessMeterMode", Faders)
                .AddFunction("LoudnessMeterStart", Faders)
                .AddFunction("LoudnessMeterStop", Faders)
                .AddFunction("LoudnessMeterResetMeters", Faders)
                .AddFunction("LoudnessMeterSettings", Faders)
                .AddFunction("LoudnessMeterGlobalControl", Faders)
                .AddFunction("LoudnessMeterEdit", Faders)
                .AddFunction("LoudnessMeterTargetLoudness", Faders)
                .AddFunction("LoudnessMeterTargetVariance", Faders)
                .AddFunction("LoudnessMeterLIRelativeThresh", Faders)
                .AddFunction("LoudnessMeterLRARelativeThresh", Faders)
                .AddFunction("LoudnessMeterDisplayMode", Faders)
                .AddFunction("LoudnessMeterUnitsStyle", Faders)
                .AddFunction("LoudnessMeterScaleMax", Faders)
                .AddFunction("LoudnessMeterMomentaryHistoryIndex", Faders)
                .AddFunction("LoudnessMeterShortTermHistoryIndex", Faders)
                .AddFunction("LoudnessMeterLRAHistogram", Faders)
                ;

        /// <summary>
        /// Three controls, the output meter and two label sets, under the given base path and group
        /// id 0. They line up with the three LoadConnection functions.
        /// </summary>
        ControlGroup FindDatabase(string captionSet, string urlInitialized, AssignerControlLocation generatorID) =>
            new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl($"{urlInitialized}.OutputMeter")              // 0.
                .AddControl($"{urlInitialized}.InputLegLabels")              // 1.
                .AddControl($"{urlInitialized}.FormatLegLabels")              // 2.
                ;

        /// <summary>
        /// Decoder function group with three Faders functions in the same order as the FindDatabase
        /// controls. Like PublishDrive, it passes no visibility string.
        /// </summary>
        FunctionGroup LoadConnection(CaptionSet captionSet) =>
                new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxLtRtDecoder"), LtRtDecoder)
                .AddFunction("LtRtDecoderOutputMeter", Faders)
                .AddFunction("LtRtDecoderInputLegLabels", Faders)
                .AddFunction("LtRtDecoderFormatLegLabels", Faders)
                ;
    }
}
