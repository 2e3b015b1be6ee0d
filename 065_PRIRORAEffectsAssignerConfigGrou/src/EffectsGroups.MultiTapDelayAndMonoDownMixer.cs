/*
 * Builds assigner configuration groups for two effects: a multi-tap delay, whose functions are
 * generated per tap from a tap count, and a mono down-mixer, built both as a control group and as
 * a function group. The function builders pair Display functions read from object output with
 * selection functions from the param-group helpers. The multi-tap builder makes its paged
 * selectors once and passes the same objects into every tap's panel. The mono control group and
 * function group each hold eighteen entries in matching order.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using static PRIRORA.Effects.AssignerConfig.GroupBuilders.EffectsParamsGroups;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Returns the top-level group for the delay effect named by funcId; every group id and
        /// function name is built from funcId's string, so all ids change with funcId.
        /// </summary>
        FunctionGroup QuoteFunction(FunctionGroupSpecifier specifier, EffectsRackType funcId)
        {
            // All three loops below number taps from 1 up to this count; a count of zero or less
            // leaves the group with no select entries and no panel.
            int MultiTapDelayNumTaps = GetMultiTapDelayNumTaps(funcId);

            // For a funcId whose string is D, the group id is FxDFunctions and the visibility key
            // is D.Visible.
            EffectFunctionGroup quoteFunctions = new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + funcId.ToString() + "Functions"), funcId, funcId.ToString() + ".Visible");
            for (int tap = 1; tap <= MultiTapDelayNumTaps; tap++)
            {
                var funcSelect = new NetworkFunctionId("Select" + funcId.ToString() + "Tap" + tap.ToString(), AssignerRegularity.Quote, specifier.Regular, 0, AssignerFunctionLocation.UsbMidiIn);
                // Each tap adds three entries in this order: its Quote-regularity select function
                // read from USB MIDI input, the ResetTap display function with the tap number as
                // its index, and the same select instance again. With three taps this gives nine
                // entries, starting with SelectDTap1.
                quoteFunctions.AddFunction(funcSelect).AddFunction(funcId.ToString() + "ResetTap", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput).AddFunction(funcSelect);
            }

            // Both arrays are 0-based while taps start at 1, hence tap - 1 below; both arrays take
            // their page names from GetMultiTapDelayPageName, so they carry identical names.
            var effectMix = new PageDetails[MultiTapDelayNumTaps];
            var tapDetails = new PageDetails[MultiTapDelayNumTaps];
            for (int tap = 1; tap <= MultiTapDelayNumTaps; tap++)
            {
                var name = GetMultiTapDelayPageName(tap);
                // Mix pages all point at function index 0, while tap pages use the tap number;
                // with four taps effectMix indices are 0,0,0,0 and tapDetails indices are 1,2,3,4.
                effectMix[tap - 1] = new PageDetails { Name = name, FunctionIndex = 0 };
                tapDetails[tap - 1] = new PageDetails { Name = name, FunctionIndex = tap };
            }

            // Only the Mix selector takes effectMix; the other six take the per-tap pages. The
            // variable names do not follow the parameter strings: gainFunc selects Mix and
            // feedbackLevelFunc selects Gain.
            var gainFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "Mix", effectMix);
            var feedbackLevelFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "Gain", tapDetails);
            var delayTimeFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "DspDelayTime", tapDetails);
            var feedbackFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "Feedback", tapDetails);
            var filterFrequencyFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "FilterFrequency", tapDetails);
            var modRateFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "ModRate", tapDetails);
            var modDepthFunc = MakePagedParamSelectionFunction(specifier, funcId, funcId.ToString() + "ModDepth", tapDetails);

            for (int tap = 1; tap <= MultiTapDelayNumTaps; tap++)
            {
                // Each tap gets its own panel group whose id ends in .Panel. plus the tap number,
                // built without a visibility key.
                var FxFunctionGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + funcId.ToString() + "Functions.Panel." + tap.ToString()), funcId);
                if (tap == 1)
                {
                    // The tap 1 panel is attached to the top-level group under the name Panel,
                    // after all the select and reset entries.
                    quoteFunctions.AddFunctionGroup(FxFunctionGroup, "Panel");
                }
                // Each Display function read from object output is followed by its shared
                // selector. Per-tap displays pass tap as their index, while Mix passes 0 to match
                // the Mix pages' function index. Tempo-link, delay-time, note-value and
                // filter-type displays get no selector.
                FxFunctionGroup.AddFunction(funcId.ToString() + "TempoLink", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "DelayTime", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "DelayTime", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "NoteValue", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "Mix", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(gainFunc)
                               .AddFunction(funcId.ToString() + "Gain", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(feedbackLevelFunc)
                               .AddFunction(funcId.ToString() + "DspDelayTime", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(delayTimeFunc)
                               .AddFunction(funcId.ToString() + "Feedback", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(feedbackFunc)
                               .AddFunction(funcId.ToString() + "FilterTypeOff", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "FilterTypeLowPass", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "FilterTypeHighPass", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "FilterTypeBandPass", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(funcId.ToString() + "FilterFrequency", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(filterFrequencyFunc)
                               .AddFunction(funcId.ToString() + "ModRate", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(modRateFunc)
                               .AddFunction(funcId.ToString() + "ModDepth", AssignerRegularity.Display, 0, tap, AssignerFunctionLocation.ObjectOutput)
                               .AddFunction(modDepthFunc);
            }

            return quoteFunctions;
        }

        /// <summary>
        /// Builds the mono down-mixer control group with id index 0. Each control name is prefix
        /// plus a fixed suffix, so prefix M yields M.LeftRightLevel through M.Solo. Four level
        /// controls and the talkback dim each have a Select companion, which brings the total to
        /// eighteen controls.
        /// </summary>
        ControlGroup SplitBitmap(string groupName, string prefix, AssignerControlLocation location) =>
            new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl(prefix + ".LeftRightLevel")
                .AddControl(prefix + ".SelectLeftRightLevel")
                .AddControl(prefix + ".CenterLevel")
                .AddControl(prefix + ".SelectCenterLevel")
                .AddControl(prefix + ".SurroundLevel")
                .AddControl(prefix + ".SelectSurroundLevel")
                .AddControl(prefix + ".OutputLevel")
                .AddControl(prefix + ".SelectOutputLevel")
                .AddControl(prefix + ".Meter1")
                .AddControl(prefix + ".TbDim")
                .AddControl(prefix + ".SelectTbDim")
                .AddControl(prefix + ".TbToOutput")
                .AddControl(prefix + ".Tone")
                .AddControl(prefix + ".DefaultFoldDown")
                .AddControl(prefix + ".AlternateFoldDown")
                .AddControl(prefix + ".M3")
                .AddControl(prefix + ".M6")
                .AddControl(prefix + ".Solo");

        /// <summary>
        /// Builds the function group for rack type DownMixer1, shown under the
        /// MonoDownMixer.Visible key, with every display function at index 0. The three trims, the
        /// output level and the talkback dim are each followed by a simple selection function for
        /// the same parameter name. The meter, enables, folddown choices, attenuation steps and
        /// solo are display-only.
        /// </summary>
        FunctionGroup PrintCommand(FunctionGroupSpecifier specifier) =>
            new EffectFunctionGroup(specifier.ToFunctionGroupId("FxMonoDownMixer"), EffectsRackType.DownMixer1, "MonoDownMixer.Visible")
                .AddFunction("DownMixerMonoFrontTrim", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput).AddFunction(MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer1, "DownMixerMonoFrontTrim", 0))
                .AddFunction("DownMixerMonoCentreTrim", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput).AddFunction(MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer1, "DownMixerMonoCentreTrim", 0))
                .AddFunction("DownMixerMonoSurroundTrim", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput).AddFunction(MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer1, "DownMixerMonoSurroundTrim", 0))
                .AddFunction("DownMixerMonoOutputLevel", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput).AddFunction(MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer1, "DownMixerMonoOutputLevel", 0))
                .AddFunction("DownMixerMonoMeter", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoTalkbackDim", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput).AddFunction(MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer1, "DownMixerMonoTalkbackDim", 0))
                .AddFunction("DownMixerMonoTalkbackEnable", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoToneEnable", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoDefaultFolddown", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoAlternateFolddown", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoMonoAttenuation.Minus3dB", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoMonoAttenuation.Minus6dB", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput)
                .AddFunction("DownMixerMonoSoloEnable", AssignerRegularity.Display, 0, 0, AssignerFunctionLocation.ObjectOutput);
    }
}
