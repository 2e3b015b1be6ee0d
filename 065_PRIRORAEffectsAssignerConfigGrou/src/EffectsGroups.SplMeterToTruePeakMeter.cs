/*
 * Builds the assigner layouts for four effects rack types (tape echo, SPL meter, transient shaper
 * and peak hold meter). Each control-group builder takes a group name, a control prefix and a
 * location. It appends dotted control names to a new ControlGroup whose id comes from
 * GetControlGroupId with index 0. Each function-group builder derives its id from the specifier
 * and binds the group to an EffectsRackType and a visibility key. For tape echo, SPL meter and
 * transient shaper, the control list and the function list have equal lengths (22, 16 and 10), so
 * entries correspond by position.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Produces 22 controls: eight parameter/Select pairs, two dummy placeholders, then four
        /// tempo controls. Every name is the prefix plus a suffix, so prefix "Fx1.TapeEcho" gives
        /// "Fx1.TapeEcho.Mix" first. The two dummies keep this list at 22 entries to match
        /// MakeTapeEchoFunctionGroup. Removing them would shift TempoLink, DelayTimeTempo, BPM and
        /// NoteValue against the functions at the same positions.
        /// </summary>
        private ControlGroup MakeTapeEchoControlGroup(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            return new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix")
                .AddControl($"{controlPrefix}.Time")
                .AddControl($"{controlPrefix}.SelectTime")
                .AddControl($"{controlPrefix}.Repeats")
                .AddControl($"{controlPrefix}.SelectRepeats")
                .AddControl($"{controlPrefix}.WowAndFlutter")
                .AddControl($"{controlPrefix}.SelectWowAndFlutter")
                .AddControl($"{controlPrefix}.Drive")
                .AddControl($"{controlPrefix}.SelectDrive")
                .AddControl($"{controlPrefix}.Bass")
                .AddControl($"{controlPrefix}.SelectBass")
                .AddControl($"{controlPrefix}.Treble")
                .AddControl($"{controlPrefix}.SelectTreble")
                .AddControl($"{controlPrefix}.OutputGain")
                .AddControl($"{controlPrefix}.SelectOutputGain")
                .AddDummyControl()
                .AddDummyControl()
                .AddControl($"{controlPrefix}.TempoLink")
                .AddControl($"{controlPrefix}.DelayTimeTempo")
                .AddControl($"{controlPrefix}.BPM")
                .AddControl($"{controlPrefix}.NoteValue")
                ;
        }
        /// <summary>
        /// Yields 22 functions in the same order as MakeTapeEchoControlGroup. Each parameter is
        /// followed by a selection function built from the same specifier, rack type and parameter
        /// name, which sits at the slot of the matching Select control. By position, the Time
        /// control at slot 3 meets TapeEchoDspDelayTime. TapeEchoTempoLink fills slots 17 to 19,
        /// covering the two dummies and TempoLink. TapeEchoTime fills slots 20 and 21, covering
        /// DelayTimeTempo and BPM.
        /// </summary>
        private FunctionGroup MakeTapeEchoFunctionGroup(FunctionGroupSpecifier specifier)
        {
            return new EffectFunctionGroup(specifier.ToFunctionGroupId("FxTapeEchoFunctions"), EffectsRackType.TapeEcho, "TapeEcho.Visible")
                .AddFunction("TapeEchoMix")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoMix"))
                .AddFunction("TapeEchoDspDelayTime")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoDspDelayTime"))
                .AddFunction("TapeEchoRepeats")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoRepeats"))
                .AddFunction("TapeEchoWowAndFlutter")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoWowAndFlutter"))
                .AddFunction("TapeEchoDrive")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoDrive"))
                .AddFunction("TapeEchoBass")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoBass"))
                .AddFunction("TapeEchoTreble")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoTreble"))
                .AddFunction("TapeEchoOutputGain")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.TapeEcho, "TapeEchoOutputGain"))
                .AddFunction("TapeEchoTempoLink")
                .AddFunction("TapeEchoTempoLink")
                .AddFunction("TapeEchoTempoLink")
                .AddFunction("TapeEchoTime")
                .AddFunction("TapeEchoTime")
                .AddFunction("TapeEchoNoteValue")
                ;
        }
        /// <summary>
        /// Lists 16 controls in the order of MakeSplMeterFunctionGroup. The calibration-mode
        /// options and their settings come first, then the Fast/Slow/Impulse and Z/A/C choices,
        /// then three readouts. Reordering entries here without reordering the function list
        /// changes which function each control meets.
        /// </summary>
        private ControlGroup MakeSplMeterControlGroup(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            return new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl($"{controlPrefix}.Auto")
                .AddControl($"{controlPrefix}.AutoCalib")
                .AddControl($"{controlPrefix}.AutoCalibLevel")
                .AddControl($"{controlPrefix}.Sens")
                .AddControl($"{controlPrefix}.MicSensitivity")
                .AddControl($"{controlPrefix}.CalibrationGain")
                .AddControl($"{controlPrefix}.UnCal")
                .AddControl($"{controlPrefix}.Fast")
                .AddControl($"{controlPrefix}.Slow")
                .AddControl($"{controlPrefix}.Impulse")
                .AddControl($"{controlPrefix}.Z")
                .AddControl($"{controlPrefix}.A")
                .AddControl($"{controlPrefix}.C")
                .AddControl($"{controlPrefix}.Meter")
                .AddControl($"{controlPrefix}.MeterText")
                .AddControl($"{controlPrefix}.FsMeterText")
                ;
        }
        /// <summary>
        /// Unlike the tape echo and transient shaper groups, it holds no selection functions, so
        /// every entry is a plain name. SPLMeterSpl appears twice so that both the Meter and
        /// MeterText controls (slots 14 and 15) line up with it. FsMeterText, at slot 16, lines up
        /// with SPLMeterFs.
        /// </summary>
        private FunctionGroup MakeSplMeterFunctionGroup(FunctionGroupSpecifier specifier)
        {
            return new EffectFunctionGroup(specifier.ToFunctionGroupId("FxSplMeterFunctions"), EffectsRackType.SplMeter, "SplMeter.Visible")
                .AddFunction("SPLMeterCalibModeAuto")
                .AddFunction("SPLMeterAutoCalib")
                .AddFunction("SPLMeterAutoCalibLevel")
                .AddFunction("SPLMeterCalibModeSensitivity")
                .AddFunction("SPLMeterMicSensitivity")
                .AddFunction("SPLSensitivityCalibGain")
                .AddFunction("SPLMeterCalibModeUncalibrated")
                .AddFunction("SPLMeterTWeightFast")
                .AddFunction("SPLMeterTWeightSlow")
                .AddFunction("SPLMeterTWeightImpulse")
                .AddFunction("SPLMeterFWeightZ")
                .AddFunction("SPLMeterFWeightA")
                .AddFunction("SPLMeterFWeightC")
                .AddFunction("SPLMeterSpl")
                .AddFunction("SPLMeterSpl")
                .AddFunction("SPLMeterFs")
                ;
        }
        /// <summary>
        /// Lists 10 controls. Invert and Audition have no Select partner, so the function list puts
        /// a single plain function at each of those two slots.
        /// </summary>
        private ControlGroup MakeTransientShaperControlGroup(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            return new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl($"{controlPrefix}.Gain")
                .AddControl($"{controlPrefix}.SelectGain")
                .AddControl($"{controlPrefix}.Amount")
                .AddControl($"{controlPrefix}.SelectAmount")
                .AddControl($"{controlPrefix}.Speed")
                .AddControl($"{controlPrefix}.SelectSpeed")
                .AddControl($"{controlPrefix}.Invert")
                .AddControl($"{controlPrefix}.Audition")
                .AddControl($"{controlPrefix}.OutGain")
                .AddControl($"{controlPrefix}.SelectOutGain")
                ;
        }
        /// <summary>
        /// Matches MakeTransientShaperControlGroup entry for entry. The Audition control at slot 8
        /// lines up with TransientShaperSolo. Selection functions follow only Gain, Amount, Speed
        /// and OutGain, mirroring the four Select controls.
        /// </summary>
        private FunctionGroup MakeTransientShaperFunctionGroup(FunctionGroupSpecifier specifier)
        {
            return new EffectFunctionGroup(specifier.ToFunctionGroupId("FxTransientShaperFunctions"), EffectsRackType.Transient, "TransientShaper.Visible")
                .AddFunction("TransientShaperGain")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Transient, "TransientShaperGain"))
                .AddFunction("TransientShaperAmount")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Transient, "TransientShaperAmount"))
                .AddFunction("TransientShaperSpeed")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Transient, "TransientShaperSpeed"))
                .AddFunction("TransientShaperInvert")
                .AddFunction("TransientShaperSolo")
                .AddFunction("TransientShaperOutGain")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Transient, "TransientShaperOutGain"))
                ;
        }
        private ControlGroup MakePeakHoldMeterControlGroup(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            // Adds five fixed controls before the per-meter entries. The loop below brings the
            // group to 17 controls in all.
            var result = new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl($"{controlPrefix}.ResetPeakHold")
                .AddControl($"{controlPrefix}.TargetReal")
                .AddControl($"{controlPrefix}.TargetValueDisplayString")
                .AddControl($"{controlPrefix}.ReleaseReal")
                .AddControl($"{controlPrefix}.ReleaseValueDisplayString")
                ;

            // Appends meter controls interleaved by index: SignalMeter0, PeakHoldMeter0,
            // SignalMeter1 and so on, up to PeakHoldMeter5. The bound 6 sets the number of
            // signal/peak-hold pairs, and changing it changes the group size.
            for (int i = 0; i < 6; i++)
            {
                // These calls do not reassign result, unlike the chained calls above, so the loop
                // relies on the value returned by AddControl being discarded.
                result.AddControl($"{controlPrefix}.SignalMeter{i}");
                result.AddControl($"{controlPrefix}.PeakHoldMeter{i}");
            }

            return result;
        }
    }
}
