/*
 * Builds the meter-bridge effects layout for the assigner. For each sidechain-physical specifier
 * it makes a control group of layout-panel controls and a function group of signal functions. Each
 * of the two groups holds one child group per rack type that the meter bridge accepts.
 * BuildControlGroups and BuildFunctionGroups walk the same static list of rack types in the same
 * order. Each per-type control builder has a function builder whose entries come in the same order
 * and number; for example, BbcPpm has three setting entries and then four meter entries on both
 * sides. The public BuildControlGroup and BuildFunctionGroup switches build the group for a single
 * type, and they throw for any type outside the six they handle.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.Effects.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;
using static PRIRORA.NetworkTypes.MeterBridgeConfig.Helpers;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders.Broadcast
{
    /// <summary>
    /// Holds no instance state. Every builder below is static except the two overrides, and those
    /// read only the shared rack-type array and the specifier lists from GroupBuilder.
    /// </summary>
    public class EffectsMeterBridgeGroups : GroupBuilder
    {
        /// <summary>
        /// Id stems passed to ToControlGroupId and ToFunctionGroupId for the top-level groups. They
        /// are public const, so other assemblies that use them compile the string value in and need
        /// a rebuild if it changes.
        /// </summary>
        public const string TopLevelControlGroupName = "MeterBridgeEffectsControls";
        public const string TopLevelFunctionGroupName = "MeterBridgeEffectsFunctions";

        /// <summary>
        /// Computed once, at type initialization, from the statically imported
        /// ValidEffectsRackTypesForMeterBridge. Both build loops read this same array, so the
        /// per-type child groups appear in identical order on the control and function sides. Any
        /// entry other than the six handled types makes the switches below throw
        /// InvalidOperationException during building.
        /// </summary>
        private static readonly EffectsRackType[] effectsRackTypes = ValidEffectsRackTypesForMeterBridge.ToArray();

        /// <summary>
        /// For each specifier, builds a layout-panel group named from TopLevelControlGroupName. The
        /// group holds CurrentEffectType first, then one child group per rack type, then FxName. An
        /// empty specifier list builds nothing.
        /// </summary>
        protected override void BuildControlGroups()
        {
            foreach (ControlGroupSpecifier control in GetControlGroupSpecifiers(AssignerRegularity.EffectsTypeSidechainPhysical))
            {
                ControlGroup tokenGroup = new ControlGroup(control.ToControlGroupId(TopLevelControlGroupName), AssignerControlLocation.LayoutPanel);
                tokenGroup.AddControl("CurrentEffectType");
                foreach (var et in effectsRackTypes)
                {
                    tokenGroup.AddControlGroup(BuildControlGroup(et, control));
                }
                tokenGroup.AddControl("FxName");
            }
        }

        /// <summary>
        /// Mirrors BuildControlGroups entry for entry. FXRackSlotContent stands where
        /// CurrentEffectType does, the per-type children follow in the same order, and Name at
        /// index 0 comes last, in the place of FxName.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            foreach (FunctionGroupSpecifier group in GetFunctionGroupSpecifiers(AssignerRegularity.EffectsTypeSidechainPhysical))
            {
                FunctionGroup groupTokenGroup = new FunctionGroup(group.ToFunctionGroupId(TopLevelFunctionGroupName));
                // The per-type children and Name go into the group returned by this AddFunction
                // call, held here as category, not straight into groupTokenGroup by name.
                FunctionGroup category = groupTokenGroup.AddFunction("FXRackSlotContent");
                foreach (var et in effectsRackTypes)
                {
                    category.AddFunctionGroup(BuildFunctionGroup(et, group));
                }
                category.AddFunction("Name", index: 0);
            }
        }

        /// <summary>
        /// Dispatches on the rack type to one of six private builders. Any other value throws
        /// InvalidOperationException, including an integer cast to the enum that names no member.
        /// It is public and static, so callers can build one type's group without an instance.
        /// </summary>
        public static ControlGroup BuildControlGroup(EffectsRackType type, ControlGroupSpecifier groupSpecifier)
        {
            switch (type)
            {
                case EffectsRackType.BbcPpm:
                    return BuildBbcPpmControlGroup(groupSpecifier);
                case EffectsRackType.FFTAnalyser:
                    return BuildFftAnalyserControlGroup(groupSpecifier);
                case EffectsRackType.JellyfishPhaseScope:
                    return BuildJellyfishPhaseScopeControlGroup(groupSpecifier);
                case EffectsRackType.LissajousPhaseScope:
                    return BuildLissajousPhaseScopeControlGroup(groupSpecifier);
                case EffectsRackType.LoudnessMeter:
                    return BuildLoudnessMeterControlGroup(groupSpecifier);
                case EffectsRackType.TruePeakMeter:
                    return BuildTruePeakMeterControlGroup(groupSpecifier);
                default:
                    throw new InvalidOperationException("Invalid Effect type.");
            }
        }

        /// <summary>
        /// Has the same six cases as BuildControlGroup. A newly supported rack type needs a case in
        /// both switches; otherwise building throws on the side that lacks it.
        /// </summary>
        public static FunctionGroup BuildFunctionGroup(EffectsRackType type, FunctionGroupSpecifier groupSpecifier)
        {
            switch (type)
            {
                case EffectsRackType.BbcPpm:
                    return BuildBbcPpmFunctionGroup(groupSpecifier);
                case EffectsRackType.FFTAnalyser:
                    return BuildFftAnalyserFunctionGroup(groupSpecifier);
                case EffectsRackType.JellyfishPhaseScope:
                    return BuildJellyfishPhaseScopeFunctionGroup(groupSpecifier);
                case EffectsRackType.LissajousPhaseScope:
                    return BuildLissajousPhaseScopeFunctionGroup(groupSpecifier);
                case EffectsRackType.LoudnessMeter:
                    return BuildLoudnessMeterFunctionGroup(groupSpecifier);
                case EffectsRackType.TruePeakMeter:
                    return BuildTruePeakMeterFunctionGroup(groupSpecifier);
                default:
                    throw new InvalidOperationException("Invalid Effect type.");
            }
        }

        /// <summary>
        /// Three setting controls, then meter controls Meter0 to Meter3. Seven entries in all,
        /// matching the seven functions in BuildBbcPpmFunctionGroup.
        /// </summary>
        static ControlGroup BuildBbcPpmControlGroup(ControlGroupSpecifier groupSpecifier)
        {
            var controlGroup = new ControlGroup(groupSpecifier.ToControlGroupId("BbcPpmMeter"), AssignerControlLocation.LayoutPanel)
                .AddControl("FxBbcPpm.S20")
                .AddControl("FxBbcPpm.NumLegs")
                .AddControl("FxBbcPpm.ShowMS");

            // The bound of 4 matches the four BbcPpmMeter functions, indices 0 to 3, that the
            // function builder adds.
            for (int i = 0; i < 4; i++)
                controlGroup.AddControl("FxBbcPpm.Meter" + i);

            return controlGroup;
        }

        /// <summary>
        /// Ties the group to BbcPpm with the visibility name "BbcPpm.Visible". The named arguments
        /// show the parameter order used positionally elsewhere in this class: regularity, regular,
        /// index. All three settings use regular 0 and index 0.
        /// </summary>
        static FunctionGroup BuildBbcPpmFunctionGroup(FunctionGroupSpecifier groupSpecifier)
        {
            var functionGroup = ((FunctionGroup)new EffectFunctionGroup(groupSpecifier.ToFunctionGroupId("FxBbcPpmMeterFunctions"), EffectsRackType.BbcPpm, "BbcPpm.Visible"))
                .AddFunction("BbcPpmS20", regularity: AssignerRegularity.SignalTypeData, regular: 0, index: 0)
                .AddFunction("BbcPpmNumLegs", regularity: AssignerRegularity.SignalTypeData, regular: 0, index: 0)
                .AddFunction("BbcPpmMeterBridgeShowMS", regularity: AssignerRegularity.SignalTypeData, regular: 0, index: 0);

            // Adds one function name, BbcPpmMeter, four times with index i = 0..3, where the
            // controls use the four names Meter0 to Meter3.
            for (int i = 0; i < 4; i++)
                functionGroup.AddFunction("BbcPpmMeter", regularity: AssignerRegularity.SignalTypeData, regular: 0, index: i);

            return functionGroup;
        }

        /// <summary>
        /// 18 controls in the same order as the 18 FFT functions. OffsetLabel is opposite the
        /// second FFTAnalyserOffset entry, SelectOffset is opposite the parameter-selection
        /// function, and the UserFreq and UserTime labels sit opposite repeated UserFreq and
        /// UserTime entries.
        /// </summary>
        private static ControlGroup BuildFftAnalyserControlGroup(ControlGroupSpecifier groupSpecifier)
        {
            return new ControlGroup(groupSpecifier.ToControlGroupId("FxFFTAnalyser"), AssignerControlLocation.LayoutPanel)
                .AddControl("FxFFTAnalyser.Offset")
                .AddControl("FxFFTAnalyser.OffsetLabel")
                .AddControl("FxFFTAnalyser.SelectOffset")
                .AddControl("FxFFTAnalyser.SpeedSlow")
                .AddControl("FxFFTAnalyser.SpeedFast")
                .AddControl("FxFFTAnalyser.Graph")
                .AddControl("FxFFTAnalyser.MasterGraph")
                .AddControl("FxFFTAnalyser.ShowMax")
                .AddControl("FxFFTAnalyser.ShowUser")
                .AddControl("FxFFTAnalyser.UserFreq")
                .AddControl("FxFFTAnalyser.UserFreqLabel")
                .AddControl("FxFFTAnalyser.UserSlotIndex")
                .AddControl("FxFFTAnalyser.UserTime")
                .AddControl("FxFFTAnalyser.UserTimeLabel")
                .AddControl("FxFFTAnalyser.SlotFreqs")
                .AddControl("FxFFTAnalyser.SlotFreqLabels")
                .AddControl("FxFFTAnalyser.Difference")
                .AddControl("FxFFTAnalyser.Play");
        }

        /// <summary>
        /// Names here come from the enum member's text. For example, "Fx" + FFTAnalyser +
        /// "Functions" gives "FxFFTAnalyserFunctions", and effect + "Offset" gives
        /// "FFTAnalyserOffset". Renaming the enum member therefore renames every function here
        /// except the literal "FFTAnalyserPlay".
        /// </summary>
        static FunctionGroup BuildFftAnalyserFunctionGroup(FunctionGroupSpecifier groupSpecifier)
        {
            // Every name built below is derived from this one local, apart from FFTAnalyserPlay.
            var effect = EffectsRackType.FFTAnalyser;
            string groupName = "Fx" + effect + "Functions";

            // The visibility name is the enum text plus ".Visible", giving "FFTAnalyser.Visible".
            // That is the same form that the BbcPpm, LoudnessMeter and TruePeakMeter builders
            // write as literals.
            return ((FunctionGroup)new EffectFunctionGroup(groupSpecifier.ToFunctionGroupId(groupName), effect, effect + ".Visible"))
                .AddFunction(effect + "Offset", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "Offset", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(groupSpecifier, effect, effect + "Offset", 0))
                .AddFunction(effect + "SpeedSlow", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "SpeedFast", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "Graph", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "MasterGraph", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "ShowMax", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "ShowUser", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "UserFreq", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "UserFreq", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "UserFreq.SlotIndex", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "UserTime", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "UserTime", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction(effect + "SlotFreqs", AssignerRegularity.SignalTypeString, 0, 0)
                .AddFunction(effect + "SlotFreqLabels", AssignerRegularity.SignalTypeString, 0, 0)
                .AddFunction(effect + "Difference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("FFTAnalyserPlay", AssignerRegularity.SignalTypeData, 0, 0);
        }

        /// <summary>
        /// 14 BasicPanel controls, then Graph and Zoom, then eight leg buttons: 24 controls,
        /// matching the 24 Jellyfish functions.
        /// </summary>
        static ControlGroup BuildJellyfishPhaseScopeControlGroup(ControlGroupSpecifier groupSpecifier)
        {
            var controlGroup = new ControlGroup(groupSpecifier.ToControlGroupId("FxJellyfishPhaseScope"), AssignerControlLocation.LayoutPanel)
                .AddControl("FxJellyfishPhaseScope.BasicPanel.ReferenceBar")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.ReferenceDisplay")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.CorrelationMeter")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.LeqMeter")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.MeterTypeInput")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.PeakHoldTimeInput")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.LeqIntegrationInput")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.ReferenceMarker")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.SignalMeter")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.SignalMeterAttack")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.SignalMeterRelease")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.SignalMeterReference")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.SignalMeterType")
                .AddControl("FxJellyfishPhaseScope.BasicPanel.SignalMeterPeakHoldTime")
                .AddControl("FxJellyfishPhaseScope.JellyfishGraph.Graph")
                .AddControl("FxJellyfishPhaseScope.JellyfishGraph.Zoom");

            // Adds LegSelectButton0 to LegSelectButton7, opposite the JellyfishPhaseScopeLegSelect
            // functions at indices 0 to 7.
            for (int i = 0; i < 8; i++)
                controlGroup.AddControl("FxJellyfishPhaseScope.JellyfishGraph.LegSelectButton" + i);

            return controlGroup;
        }

        static FunctionGroup BuildJellyfishPhaseScopeFunctionGroup(FunctionGroupSpecifier groupSpecifier)
        {
            // Passes null for the visibility name, as the Lissajous builder does and the other
            // four do not. Names repeat to follow the control order: Reference appears four times
            // (ReferenceBar, ReferenceDisplay, ReferenceMarker, SignalMeterReference), and
            // MeterType and PeakHoldTime appear twice each, for the input and signal-meter
            // controls.
            var functionGroup = ((FunctionGroup)new EffectFunctionGroup(groupSpecifier.ToFunctionGroupId("FxJellyfishPhaseScopeFunctions"), EffectsRackType.JellyfishPhaseScope, null))
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeCorrelationMeter", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeLeqMeter", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeMeterType", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopePeakHoldTime", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeLeqIntegration", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeSignalMeter", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeAttackRate", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeReleaseRate", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeMeterType", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopePeakHoldTime", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeGraph", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("JellyfishPhaseScopeZoom", AssignerRegularity.SignalTypeData, 0, 0);

            // One name added eight times, varying only in the last argument, i = 0..7, so each leg
            // button has its own entry.
            for (int i = 0; i < 8; i++)
                functionGroup.AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.SignalTypeData, 0, i);

            return functionGroup;
        }

        /// <summary>
        /// Repeats the Jellyfish BasicPanel and graph controls under the Lissajous prefix, without
        /// leg buttons. It then adds YPhaseInvert, XPhaseInvert and ZoomBar, for 19 controls in
        /// all.
        /// </summary>
        static ControlGroup BuildLissajousPhaseScopeControlGroup(ControlGroupSpecifier groupSpecifier)
        {
            var controlGroup = new ControlGroup(groupSpecifier.ToControlGroupId("FxLissajousPhaseScope"), AssignerControlLocation.LayoutPanel)
                .AddControl("FxLissajousPhaseScope.BasicPanel.ReferenceBar")
                .AddControl("FxLissajousPhaseScope.BasicPanel.ReferenceDisplay")
                .AddControl("FxLissajousPhaseScope.BasicPanel.CorrelationMeter")
                .AddControl("FxLissajousPhaseScope.BasicPanel.LeqMeter")
                .AddControl("FxLissajousPhaseScope.BasicPanel.MeterTypeInput")
                .AddControl("FxLissajousPhaseScope.BasicPanel.PeakHoldTimeInput")
                .AddControl("FxLissajousPhaseScope.BasicPanel.LeqIntegrationInput")
                .AddControl("FxLissajousPhaseScope.BasicPanel.ReferenceMarker")
                .AddControl("FxLissajousPhaseScope.BasicPanel.SignalMeter")
                .AddControl("FxLissajousPhaseScope.BasicPanel.SignalMeterAttack")
                .AddControl("FxLissajousPhaseScope.BasicPanel.SignalMeterRelease")
                .AddControl("FxLissajousPhaseScope.BasicPanel.SignalMeterReference")
                .AddControl("FxLissajousPhaseScope.BasicPanel.SignalMeterType")
                .AddControl("FxLissajousPhaseScope.BasicPanel.SignalMeterPeakHoldTime")
                .AddControl("FxLissajousPhaseScope.LissajousGraph.Graph")
                .AddControl("FxLissajousPhaseScope.LissajousGraph.Zoom")
                .AddControl("FxLissajousPhaseScope.YPhaseInvert")
                .AddControl("FxLissajousPhaseScope.XPhaseInvert")
                .AddControl("FxLissajousPhaseScope.ZoomBar");
            return controlGroup;
        }

        static FunctionGroup BuildLissajousPhaseScopeFunctionGroup(FunctionGroupSpecifier groupSpecifier)
        {
            // The first 16 functions match the Jellyfish list with the Lissajous prefix and, like
            // it, pass a null visibility name. Three more follow, opposite the phase-invert and
            // zoom-bar controls.
            var functionGroup = ((FunctionGroup)new EffectFunctionGroup(groupSpecifier.ToFunctionGroupId("FxLissajousPhaseScopeFunctions"), EffectsRackType.LissajousPhaseScope, null))
                .AddFunction("LissajousPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeCorrelationMeter", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeLeqMeter", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeMeterType", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopePeakHoldTime", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeLeqIntegration", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeSignalMeter", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeAttackRate", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeReleaseRate", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeReference", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeMeterType", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopePeakHoldTime", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeGraph", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopeZoom", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopePhaseInvert", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LissajousPhaseScopePhaseInvert", AssignerRegularity.SignalTypeData, 0, 1)
                .AddFunction("LissajousPhaseScopeZoom", AssignerRegularity.SignalTypeData, 0, 0);
            return functionGroup;
        }

        /// <summary>
        /// 18 controls: eight power and range readouts, two timer controls, five mode and transport
        /// buttons, a global control and two history indices.
        /// </summary>
        static ControlGroup BuildLoudnessMeterControlGroup(ControlGroupSpecifier groupSpecifier)
        {
            var controlGroup = new ControlGroup(groupSpecifier.ToControlGroupId("FxLoudnessMeter"), AssignerControlLocation.LayoutPanel)
                .AddControl("FxLoudnessMeter.MomentaryPower")
                .AddControl("FxLoudnessMeter.ShortTermPower")
                .AddControl("FxLoudnessMeter.PeakMomentaryPower")
                .AddControl("FxLoudnessMeter.PeakShortTermPower")
                .AddControl("FxLoudnessMeter.IntegratedPower")
                .AddControl("FxLoudnessMeter.LoudnessRange")
                .AddControl("FxLoudnessMeter.LoudnessRangeMin")
                .AddControl("FxLoudnessMeter.LoudnessRangeMax")
                .AddControl("FxLoudnessMeter.Timer.Meter")
                .AddControl("FxLoudnessMeter.Timer.SampleRateEnum")
                .AddControl("FxLoudnessMeter.Mode")
                .AddControl("FxLoudnessMeter.Start")
                .AddControl("FxLoudnessMeter.Stop")
                .AddControl("FxLoudnessMeter.Reset")
                .AddControl("FxLoudnessMeter.Settings")
                .AddControl("FxLoudnessMeter.GlobalControl")
                .AddControl("FxLoudnessMeter.MomentaryHistory.MeterIndex")
                .AddControl("FxLoudnessMeter.ShortTermHistory.MeterIndex");

            return controlGroup;
        }

        static FunctionGroup BuildLoudnessMeterFunctionGroup(FunctionGroupSpecifier groupSpecifier)
        {
            // 18 functions in the same order as the controls. The two Timer controls are opposite
            // LoudnessMeterRunningSamples and SampleRate.
            var functionGroup = ((FunctionGroup)new EffectFunctionGroup(groupSpecifier.ToFunctionGroupId("FxLoudnessMeterFunctions"), EffectsRackType.LoudnessMeter, "LoudnessMeter.Visible"))
                .AddFunction("LoudnessMeterMomentaryPower", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterShortTermPower", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterPeakMomentaryPower", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterPeakShortTermPower", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterIntegratedPower", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterLoudnessRange", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterLoudnessRangeMin", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterLoudnessRangeMax", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterRunningSamples", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("SampleRate", AssignerRegularity.SignalTypeString, 0, 0)
                .AddFunction("LoudnessMeterMode", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterStart", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterStop", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterResetMeters", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterSettings", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterGlobalControl", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterMomentaryHistoryIndex", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("LoudnessMeterShortTermHistoryIndex", AssignerRegularity.SignalTypeData, 0, 0)
                ;
            return functionGroup;
        }

        /// <summary>
        /// Five setting controls, then six signal and peak-hold meter pairs: 17 controls in all.
        /// </summary>
        static ControlGroup BuildTruePeakMeterControlGroup(ControlGroupSpecifier groupSpecifier)
        {
            var controlGroup = new ControlGroup(groupSpecifier.ToControlGroupId("FxTruePeakMeter"), AssignerControlLocation.LayoutPanel)
                .AddControl("FxTruePeakMeter.ResetPeakHold")
                .AddControl("FxTruePeakMeter.TargetReal")
                .AddControl("FxTruePeakMeter.TargetLabel")
                .AddControl("FxTruePeakMeter.ReleaseReal")
                .AddControl("FxTruePeakMeter.ReleaseLabel");

            // Interleaves the names: SignalMeter0, PeakHoldMeter0, SignalMeter1 and so on, up to
            // index 5. The function loop below adds its pairs in the same order.
            for (int i = 0; i < 6; i++)
            {
                controlGroup.AddControl($"FxTruePeakMeter.SignalMeter{i}");
                controlGroup.AddControl($"FxTruePeakMeter.PeakHoldMeter{i}");
            }

            return controlGroup;
        }

        static FunctionGroup BuildTruePeakMeterFunctionGroup(FunctionGroupSpecifier groupSpecifier)
        {
            // TruePeakMeterTarget and TruePeakMeterRelease each appear twice, opposite the Real
            // and Label controls for target and release.
            var functionGroup = ((FunctionGroup)new EffectFunctionGroup(groupSpecifier.ToFunctionGroupId("FxTruePeakMeterFunctions"), EffectsRackType.TruePeakMeter, "TruePeakMeter.Visible"))
                .AddFunction("TruePeakMeterResetPeakHold", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("TruePeakMeterTarget", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("TruePeakMeterTarget", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("TruePeakMeterRelease", AssignerRegularity.SignalTypeData, 0, 0)
                .AddFunction("TruePeakMeterRelease", AssignerRegularity.SignalTypeData, 0, 0)
                ;

            // Each pass adds a signal-meter and a peak-hold function with the same last argument
            // i. The twelve entries, with i from 0 to 5, match the interleaved control names.
            for (int i = 0; i < 6; i++)
            {
                functionGroup.AddFunction("TruePeakMeterSignalMeter", AssignerRegularity.SignalTypeData, 0, i);
                functionGroup.AddFunction("TruePeakMeterPeakHoldMeter", AssignerRegularity.SignalTypeData, 0, i);
            }

            return functionGroup;
        }

    }
}
