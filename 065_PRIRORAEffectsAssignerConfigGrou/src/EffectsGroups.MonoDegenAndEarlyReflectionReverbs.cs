/*
 * Builds, as data, the reverb pages of the effects assigner. Three builders return control groups
 * of named controls, and two return function groups of assignable functions for the plain reverb
 * and the Degen reverb rack types. Control builders turn a group name into an id through
 * GetControlGroupId and put controlPrefix in front of every control name, so one builder can serve
 * several instances placed at different locations. Function builders derive their id from a
 * FunctionGroupSpecifier and follow each parameter function with a selection function made by
 * EffectsParamsGroups. Each call builds and returns a new group object.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds sixteen controls as eight value/select pairs, each value name directly followed
        /// by its Select twin. For example, controlPrefix "Fx.Er" yields "Fx.Er.Input" then
        /// "Fx.Er.SelectInput", and the list ends with "Fx.Er.Mix" and "Fx.Er.SelectMix". The
        /// prefix is inserted as given, followed by a dot.
        /// </summary>
        private ControlGroup BuildEarlyReflectionControls(string groupName, string controlPrefix,
            AssignerControlLocation location)
        {
            // The chain adds controls in the order written. The group id comes from groupName
            // alone, so two calls with the same groupName but different prefixes ask
            // GetControlGroupId for the same id.
            return new ControlGroup(GetControlGroupId(groupName), location)
                .AddControl($"{controlPrefix}.Input")
                .AddControl($"{controlPrefix}.SelectInput")
                .AddControl($"{controlPrefix}.Pre")
                .AddControl($"{controlPrefix}.SelectPre")
                .AddControl($"{controlPrefix}.Room")
                .AddControl($"{controlPrefix}.SelectRoom")
                .AddControl($"{controlPrefix}.Reflect")
                .AddControl($"{controlPrefix}.SelectReflect")
                .AddControl($"{controlPrefix}.LoCut")
                .AddControl($"{controlPrefix}.SelectLoCut")
                .AddControl($"{controlPrefix}.HiCut")
                .AddControl($"{controlPrefix}.SelectHiCut")
                .AddControl($"{controlPrefix}.Output")
                .AddControl($"{controlPrefix}.SelectOutput")
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix");
        }

        /// <summary>
        /// Builds the plain reverb's function group from eight parameters, each added twice in a
        /// row, giving sixteen entries. The first entry is a named function with
        /// AssignerRegularity.AKAI_S5000, and the second is the selection function that
        /// MakeSimpleParamSelectionFunction makes for the same name. Adding a parameter means
        /// adding both calls with matching name strings.
        /// </summary>
        private FunctionGroup BuildReverbFunctions(FunctionGroupSpecifier specifier)
        {
            // The group id comes from specifier with the fixed key "FxReverbFunctions", and the
            // group carries EffectsRackType.Reverb and the "Reverb.Visible" string. Every
            // selection function gets the same rack type and the same trailing 0, so a rack type
            // change must reach all eight of them.
            return new EffectFunctionGroup(specifier.ToFunctionGroupId("FxReverbFunctions"), EffectsRackType.Reverb,
                "Reverb.Visible")
                    .AddFunction("ReverbInputGain", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbInputGain", 0))
                    .AddFunction("ReverbPreDelay", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbPreDelay", 0))
                    .AddFunction("ReverbRoomSize", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbRoomSize", 0))
                    .AddFunction("ReverbDamp", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbDamp", 0))
                    .AddFunction("ReverbHPFFreq", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbHPFFreq", 0))
                    .AddFunction("ReverbLPFFreq", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbLPFFreq", 0))
                    .AddFunction("ReverbOutputGain", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbOutputGain", 0))
                    .AddFunction("ReverbDryWet", AssignerRegularity.AKAI_S5000 )
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.Reverb, "ReverbDryWet", 0));
        }

        /// <summary>
        /// Builds the Degen reverb's sixteen controls as eight value/select pairs, starting with
        /// Mix and ending with LpfFreq. With controlPrefix "Fx.Degen", the first two names are
        /// "Fx.Degen.Mix" and "Fx.Degen.SelectMix".
        /// </summary>
        private ControlGroup BuildReverbDegenControls(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            // As in the other control builders, the id depends only on groupName, while
            // controlPrefix affects only the control names.
            return new ControlGroup(GetControlGroupId(groupName), location)
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix")
                .AddControl($"{controlPrefix}.PreDelay")
                .AddControl($"{controlPrefix}.SelectPreDelay")
                .AddControl($"{controlPrefix}.Size")
                .AddControl($"{controlPrefix}.SelectSize")
                .AddControl($"{controlPrefix}.Damping")
                .AddControl($"{controlPrefix}.SelectDamping")
                .AddControl($"{controlPrefix}.Texture")
                .AddControl($"{controlPrefix}.SelectTexture")
                .AddControl($"{controlPrefix}.Amount")
                .AddControl($"{controlPrefix}.SelectAmount")
                .AddControl($"{controlPrefix}.HpfFreq")
                .AddControl($"{controlPrefix}.SelectHpfFreq")
                .AddControl($"{controlPrefix}.LpfFreq")
                .AddControl($"{controlPrefix}.SelectLpfFreq");
        }

        /// <summary>
        /// Follows the same two-step pattern as BuildReverbFunctions, with eight parameters giving
        /// sixteen entries. Here the names carry a "Function" suffix, and the group uses the
        /// "FxReverbDegenFunctions" key and the "ReverbDegen.Visible" string. A renamed parameter
        /// must be changed in both the named function and its selection call.
        /// </summary>
        private FunctionGroup BuildReverbDegenFunctions(FunctionGroupSpecifier specifier)
        {
            // The Degen group is built with EffectsRackType.DegenVerb, not Reverb, and every
            // selection function below passes the same rack type; a function group and its
            // selection functions must name one rack type, so changing it here means changing all
            // eight calls.
            return new EffectFunctionGroup(specifier.ToFunctionGroupId("FxReverbDegenFunctions"), EffectsRackType.DegenVerb,
                    "ReverbDegen.Visible")
                .AddFunction("ReverbDegenMixFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenMixFunction", 0))
                .AddFunction("ReverbDegenPreDelayFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenPreDelayFunction", 0))
                .AddFunction("ReverbDegenRoomSizeFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenRoomSizeFunction", 0))
                .AddFunction("ReverbDegenDampingFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenDampingFunction", 0))
                .AddFunction("ReverbDegenTextureFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenTextureFunction", 0))
                .AddFunction("ReverbDegenAmountFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenAmountFunction", 0))
                .AddFunction("ReverbDegenHpfFreqFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenHpfFreqFunction", 0))
                .AddFunction("ReverbDegenLpfFreqFunction", AssignerRegularity.AKAI_S5000)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DegenVerb,
                    "ReverbDegenLpfFreqFunction", 0));
        }

        /// <summary>
        /// Builds thirty-two controls. An unpaired ShowErPage control comes first, then seven
        /// value/select pairs for the Mix, ErVerbMix, PreDelay and Verb-prefixed settings, then
        /// five unpaired ErType controls, then six value/select pairs for the remaining Er-prefixed
        /// settings. The ErType entries are the only parameters in this list with no Select twin.
        /// </summary>
        private ControlGroup BuildEarlyReflectionReverbControls(string groupName, string controlPrefix,
            AssignerControlLocation location)
        {
            // With controlPrefix "Fx.ErVerb", the first entries are "Fx.ErVerb.ShowErPage",
            // "Fx.ErVerb.Mix" and "Fx.ErVerb.SelectMix". As in the other builders, controls are
            // added in the order written, and the id is taken from groupName alone.
            return new ControlGroup(GetControlGroupId(groupName), location)
                .AddControl($"{controlPrefix}.ShowErPage")
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix")
                .AddControl($"{controlPrefix}.ErVerbMix")
                .AddControl($"{controlPrefix}.SelectErVerbMix")
                .AddControl($"{controlPrefix}.PreDelay")
                .AddControl($"{controlPrefix}.SelectPreDelay")
                .AddControl($"{controlPrefix}.VerbSize")
                .AddControl($"{controlPrefix}.SelectVerbSize")
                .AddControl($"{controlPrefix}.VerbDecay")
                .AddControl($"{controlPrefix}.SelectVerbDecay")
                .AddControl($"{controlPrefix}.VerbDampingLow")
                .AddControl($"{controlPrefix}.SelectVerbDampingLow")
                .AddControl($"{controlPrefix}.VerbDampingHigh")
                .AddControl($"{controlPrefix}.SelectVerbDampingHigh")
                .AddControl($"{controlPrefix}.ErTypeRecordingRoom")
                .AddControl($"{controlPrefix}.ErTypeStadium")
                .AddControl($"{controlPrefix}.ErTypeCathedral")
                .AddControl($"{controlPrefix}.ErTypeTight")
                .AddControl($"{controlPrefix}.ErTypeAmbient")
                .AddControl($"{controlPrefix}.ErSize")
                .AddControl($"{controlPrefix}.SelectErSize")
                .AddControl($"{controlPrefix}.ErDensity")
                .AddControl($"{controlPrefix}.SelectErDensity")
                .AddControl($"{controlPrefix}.ErLength")
                .AddControl($"{controlPrefix}.SelectErLength")
                .AddControl($"{controlPrefix}.ErCurve")
                .AddControl($"{controlPrefix}.SelectErCurve")
                .AddControl($"{controlPrefix}.ErDampingLow")
                .AddControl($"{controlPrefix}.SelectErDampingLow")
                .AddControl($"{controlPrefix}.ErDampingHigh")
                .AddControl($"{controlPrefix}.SelectErDampingHigh");
        }
    }
}
