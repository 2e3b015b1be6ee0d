/*
 * Builds the paired control groups and function groups for three effect-rack panels: an Lt/Rt
 * down-mixer, a matrix mixer and a Meq equaliser. Each control-group builder names its UI controls
 * by joining a caller-supplied prefix with fixed suffixes, under an id made from the group name
 * and index 0. Each function-group builder registers assigner functions under an id derived from
 * the FunctionGroupSpecifier, and names the functions after the rack type or Meq type name. The
 * matrix-mixer builders size their loops from GetMatrixMixerSize and
 * GetMatrixMixerMaxNumDisplayedOutputs, so inputs, crosspoints and outputs scale with the rack
 * type. Each builder returns whatever group its fluent AddControl or AddFunction chain yields.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders {
    using AssignerGroups;
    using GraphicsAssignerLib;
    using AssignerLib;

    public partial class EffectsGroups : GroupBuilder {
        /// <summary>
        /// Builds the down-mixer's three controls: an output meter and the input and output leg
        /// labels. With prefix "Mix", the first control is named "Mix.LtRtOutputMeter".
        /// </summary>
        private ControlGroup OpenForm(String groupName, String prefix, AssignerControlLocation location) {
            ControlGroup root = new ControlGroup(GetControlGroupId(groupName, 0), location);
            root.AddControl(prefix + ".LtRtOutputMeter")
                .AddControl(prefix + ".InputLegLabels")
                .AddControl(prefix + ".OutputLegLabels");
            return root;
        }

        /// <summary>
        /// The function names use the fixed "LtRtDownMixer" stem rather than a caller prefix. All
        /// three are Regular with regular 0 and index 0, shown on a rotary control using the
        /// caption set.
        /// </summary>
        private FunctionGroup RemoveStore(FunctionGroupSpecifier specifier) {
            return new EffectFunctionGroup(specifier.ToFunctionGroupId("FxLtRtDownMixer"),
                    EffectsRackType.LtRtDownMixer)

                .AddFunction("LtRtDownMixerOutputMeter", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                .AddFunction("LtRtDownMixerInputLegLabels", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                .AddFunction("LtRtDownMixerOutputLegLabels", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                ;
        }

        /// <summary>
        /// Builds the matrix-mixer controls: header controls, then a block for each input, then one
        /// row for each displayed output.
        /// </summary>
        private ControlGroup JoinBuilder(string groupName, string prefix, AssignerControlLocation location,
            EffectsRackType rackType) {
            int size = GetMatrixMixerSize(rackType);
            int maxNumDisplayedOutputs = GetMatrixMixerMaxNumDisplayedOutputs(rackType);

            ControlGroup root = new ControlGroup(GetControlGroupId(groupName, 0), location);
            // The group returned by this chain, not root, receives every later control and is the
            // value returned.
            ControlGroup grp = root.AddControl(prefix + ".RegReg")
                .AddControl(prefix + ".UsedSize")
                .AddControl(prefix + ".EditNames")
                .AddControl(prefix + ".Lock")
                .AddControl(prefix + ".SelectOutputMutes");

            // Each input n gets a name control, a select control and a MakeInputVisible control
            // that carries n as its index.
            for (int n = 0; n < size; n++) {
                grp.AddControl(prefix + ".In" + n.ToString() + ".Name")
                    .AddControl(prefix + ".In" + n.ToString() + ".Select")
                    .AddControl(prefix + ".MakeInputVisible", null, null, n);

                // The crosspoint grid is size × maxNumDisplayedOutputs cells, with four controls
                // in each. For example, size 8 with 4 displayed outputs gives 32 cells and 128
                // controls, named like "prefix.XP.2.3.Gain".
                for (int c = 0; c < maxNumDisplayedOutputs; c++) {
                    String xpxName = String.Concat(prefix, ".XP.", n.ToString(), ".", c.ToString(), ".");

                    grp.AddControl(xpxName + "In")
                        .AddControl(xpxName + "Gain")
                        .AddControl(xpxName + "SelectGain")
                        .AddControl(xpxName + "Gain.Str");
                }
            }

            // The output rows are bounded by the displayed-output count, not by size, so only
            // displayed outputs get name and mute controls.
            for (int n = 0; n < maxNumDisplayedOutputs; n++) {
                String outXPointName = String.Concat(prefix, ".Out", n.ToString(), ".");
                grp.AddControl(outXPointName + "Name").AddControl(outXPointName + "Mute");
            }

            return grp;
        }

        /// <summary>
        /// Builds the matrix-mixer function group that parallels JoinBuilder's controls. Function
        /// names start with rackType.ToString(), whereas the controls use the caller's prefix.
        /// </summary>
        private FunctionGroup AttachCondition(FunctionGroupSpecifier specifier, EffectsRackType rackType) {
            int size = GetMatrixMixerSize(rackType);
            int maxNumDisplayedOutputs = GetMatrixMixerMaxNumDisplayedOutputs(rackType);

            // A read-only function shows the specifier's regularity and regular, with index 0 and
            // a black LED colour.
            ReadonlyRegularityRegularAssignerFunction editFun = new ReadonlyRegularityRegularAssignerFunction(
                rackType.ToString() + ".RegReg", specifier.Regularity, specifier.Regular, 0,
                new RegularityRegularValueEventArgs(specifier.Regularity, specifier.Regular), LedColourType.Black);

            // Uses the class's editPageNames as its legends. The green base colour marks the edit-names toggle.
            ToggleSwitchFunction editName = new ToggleSwitchFunction(rackType.ToString() + ".EditNames",
                specifier.Regularity, specifier.Regular, specifier.Index, editPageNames);
            editName.SetBaseColour(LedColourType.Green);

            // The group id is "Fx" plus the rack name, and its visibility function is
            // "<rack>.Visible". editFun and editName are added by Id only.
            FunctionGroup grp = new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + rackType.ToString()),
                    rackType, rackType.ToString() + ".Visible")
                .AddFunction(editFun.Id)
                .AddFunction(rackType.ToString() + ".UsedSize", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                .AddFunction(editName.Id)
                .AddFunction(rackType.ToString() + ".Lock", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet);

            // Adds the mutes-selection function, which is controlled from within the group. The
            // group yielded here collects every function added later and is the one returned.
            FunctionGroup grpNames = grp.AddFunction("Select" + rackType.ToString() + "Mutes", null, null, null,
                AssignerFunctionLocation.ControlledFromWithinGroup);

            // Each input gets an InputName function indexed by n, a select-and-make-visible
            // function and a MakeInputVisible function indexed by n.
            for (int n = 0; n < size; n++) {
                grpNames.AddFunction(rackType.ToString() + ".InputName", AssignerRegularity.Regular, 0, n, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction("Select" + rackType.ToString() + "Input" + n.ToString() + "AndMakeVisible",
                        null, null, null, AssignerFunctionLocation.ControlledFromWithinGroup)
                    .AddFunction(rackType.ToString() + ".MakeInputVisible", null, null, n,
                        AssignerFunctionLocation.ControlledFromWithinGroup);

                // The crosspoint functions use index 0 whatever n and c are, so a cell is
                // identified only by the "XP.n.c." part of its name. Each cell adds In, Gain, a
                // selection function for that Gain, and then Gain again.
                for (int c = 0; c < maxNumDisplayedOutputs; c++) {
                    String xpxName = rackType.ToString() + ".XP." + n.ToString() + "." + c.ToString() + ".";

                    grpNames.AddFunction(xpxName + "In", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                        .AddFunction(xpxName + "Gain", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                        .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier,
                            rackType,
                            xpxName + "Gain"))
                        .AddFunction(xpxName + "Gain", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet);
                }
            }

            // Output name and mute functions are indexed by c, for each displayed output.
            for (int c = 0; c < maxNumDisplayedOutputs; c++) {
                grpNames.AddFunction(rackType.ToString() + ".OutputName", AssignerRegularity.Regular, 0, c, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(rackType.ToString() + ".Mute", AssignerRegularity.Regular, 0, c, AssignerFunctionLocation.RotaryControlUsingCaptionSet);
            }

            return grpNames;
        }

        /// <summary>
        /// Builds the Meq controls: a DSP usage bar and label, Q-type buttons, 6, 12 and 18 dB
        /// range buttons, the input gain fader controls and three group selectors.
        /// </summary>
        private ControlGroup EnableTreeNode(string groupName, string prefix, EffectsRackType rackType,
            AssignerControlLocation location) {
            ControlGroup grp;
            grp = new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl(prefix + ".DspUsageBar")
                .AddControl(prefix + ".DspUsageLabel")
                .AddControl(prefix + ".ConstButton")
                .AddControl(prefix + ".PropButton")
                .AddControl(prefix + ".6dBButton")
                .AddControl(prefix + ".12dBButton")
                .AddControl(prefix + ".18dBButton")
                .AddControl(prefix + ".GainFader")
                .AddControl(prefix + ".GainFaderDisplay")
                .AddControl(prefix + ".SelectGainFader")
                .AddControl(prefix + ".GainLabel")
                .AddControl(prefix + ".Group1Select")
                .AddControl(prefix + ".Group2Select")
                .AddControl(prefix + ".Group3Select");

            // Bands run from 1 to 32 inclusive and are numbered from 1 in their names. Each band
            // has five controls, giving 160 in all, such as "prefix.EQGainFader1".
            for (int n = 1; n <= 32; ++n) {
                grp.AddControl(prefix + ".EQGainFader" + n.ToString())
                    .AddControl(prefix + ".EQGainLabel" + n.ToString())
                    .AddControl(prefix + ".EQFrequencyLabel" + n.ToString())
                    .AddControl(prefix + ".SelectEQGainFader" + n.ToString())
                    .AddControl(prefix + ".BandIsNode" + n.ToString());
            }

            return grp;
        }

        /// <summary>
        /// Builds the Meq function group. GetMeqTypeName gives the name stem, and the group id is
        /// "Fx" plus that name plus "Functions".
        /// </summary>
        private FunctionGroup CleanFunction(FunctionGroupSpecifier specifier, EffectsRackType rackType) {
            String meqTypeName = GetMeqTypeName(rackType);
            FunctionGroup grp =
                new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + meqTypeName + "Functions"),
                        rackType,
                        meqTypeName + ".Visible")
                    .AddFunction(meqTypeName + "BiquadUsage", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "BiquadUsage", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "TypeConstantQ", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "TypeProportionalQ", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "GainRange6dB", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "GainRange12dB", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "GainRange18dB", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "InputGain", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "InputGain", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType,
                        meqTypeName + "InputGain"))
                    .AddFunction(CommonFunctionStore.GetLegendFunctionId(meqTypeName + "InputGain", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.RotaryControlUsingCaptionSet));
            // Three selection functions are attached with AttachFunction. They are numbered 1 to
            // 3, like the Group1Select to Group3Select controls in EnableTreeNode.
            grp.AddFunction("Select" + meqTypeName + "1", null, null, null, AssignerFunctionLocation.AttachFunction)
                .AddFunction("Select" + meqTypeName + "2", null, null, null, AssignerFunctionLocation.AttachFunction)
                .AddFunction("Select" + meqTypeName + "3", null, null, null, AssignerFunctionLocation.AttachFunction);

            // Band functions use the band number n (1 to 32) as their index, matching the 1-based
            // numbering of the control names. Each band adds Gain twice, a frequency label, a Gain
            // selection function for band n and a band switch.
            for (int n = 1; n <= 32; ++n) {
                grp.AddFunction(meqTypeName + "Gain", AssignerRegularity.Regular, 0, n, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "Gain", AssignerRegularity.Regular, 0, n, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(meqTypeName + "FreqLabel", AssignerRegularity.Regular, 0, n, AssignerFunctionLocation.RotaryControlUsingCaptionSet)
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType,
                        meqTypeName + "Gain", n))
                    .AddFunction(meqTypeName + "BandSwitch", AssignerRegularity.Regular, 0, n, AssignerFunctionLocation.RotaryControlUsingCaptionSet);
            }

            // Returns the group that holds the fixed, selection and band functions.
            return grp;
        }
    }
}
