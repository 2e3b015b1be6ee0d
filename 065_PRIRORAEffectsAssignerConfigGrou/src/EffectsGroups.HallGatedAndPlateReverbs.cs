/*
 * Builds assigner groups for three reverb layouts: a two-page hall-style function group keyed on a
 * rack type, and fixed control and function groups for the built-in gated and plate reverbs. Each
 * function group adds one continuous below-LCD parameter function and then a selection function
 * for that same parameter, in alternating pairs. Each control group likewise alternates a
 * parameter control with its "Select" control, in the same parameter order as the matching
 * function group. The builder methods share no state.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the function group for a rack type, and every id comes from rackType.ToString().
        /// For EffectsRackType.Reverb this gives the group id from "FxReverbFunctions", the
        /// visibility key "Reverb.Visible" and function ids such as "ReverbMix" and "ReverbERSize".
        /// Renaming an enum member therefore changes every id this method produces.
        /// </summary>
        private FunctionGroup MakeReverbHallFunctionGroup(FunctionGroupSpecifier specifier, EffectsRackType rackType)
        {
            EffectFunctionGroup functionGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + rackType.ToString() + "Functions"), rackType, rackType.ToString() + ".Visible");
            // Page one's details hold a single entry: the first hall page name, with FunctionIndex
            // 0. The seven parameter selection functions in the first block all share this array.
            var pageDetails = new[]
            {
                new EffectsParamsGroups.PageDetails
                {
                    Name = ReverbHallPageNames[0],
                    FunctionIndex = 0,
                },
            };

            // All seven selection functions on page one receive this one instance. Page two gets
            // its own set, so the two pages' selection functions are registered in separate sets.
            var intercancelSet = new GroupSelectionFunctionIntercancelSet();

            // Entry 0 is the only key-located function, and it alone takes its regularity, regular
            // value and index from the specifier. Entries 1 to 14 are seven pairs, each a
            // continuous parameter followed by its paged selection function. The final argument
            // false is the same for every pair.
            functionGroup
                .AddFunction("Select" + rackType.ToString() + "ErPage", specifier.Regularity, specifier.Regular, specifier.Index, AssignerFunctionLocation.Key)
                .AddFunction(rackType.ToString() + "Mix", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "Mix", pageDetails, intercancelSet, false))
                .AddFunction(rackType.ToString() + "ERVerbMix", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERVerbMix", pageDetails, intercancelSet, false))
                .AddFunction(rackType.ToString() + "PreDelay", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "PreDelay", pageDetails, intercancelSet, false))
                .AddFunction(rackType.ToString() + "VerbSize", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "VerbSize", pageDetails, intercancelSet, false))
                .AddFunction(rackType.ToString() + "VerbDecay", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "VerbDecay", pageDetails, intercancelSet, false))
                .AddFunction(rackType.ToString() + "VerbDampingLow", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "VerbDampingLow", pageDetails, intercancelSet, false))
                .AddFunction(rackType.ToString() + "VerbDampingHigh", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "VerbDampingHigh", pageDetails, intercancelSet, false));
            // Only the Reverb rack type gets the five early-reflection type functions. Any other
            // rack type passed in takes the else branch.
            if (rackType == EffectsRackType.Reverb)
            {
                functionGroup.AddFunction(rackType.ToString() + "ERTypeRecordingRoom", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                    .AddFunction(rackType.ToString() + "ERTypeStadium", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                    .AddFunction(rackType.ToString() + "ERTypeCathedral", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                    .AddFunction(rackType.ToString() + "ERTypeTight", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                    .AddFunction(rackType.ToString() + "ERTypeAmbience", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd);
            }
            else
            {
                // Five placeholders stand in for the five ER type functions, so the group has the
                // same length for every rack type. Counting 1 key function, 14 page-one entries
                // and 5 entries here, ERSize lands at index 20 in both branches.
                functionGroup.AddFunction(GroupBuilder.NoFunctionId)
                .AddFunction(GroupBuilder.NoFunctionId)
                .AddFunction(GroupBuilder.NoFunctionId)
                .AddFunction(GroupBuilder.NoFunctionId)
                .AddFunction(GroupBuilder.NoFunctionId);
            }

            // Page two uses the second hall page name, also with FunctionIndex 0. It is a separate
            // array from page one's.
            var pageDetails2 = new[]
            {
                new EffectsParamsGroups.PageDetails
                {
                    Name = ReverbHallPageNames[1],
                    FunctionIndex = 0,
                },
            };

            // This is a fresh set, so page-two selections are not grouped with the page-one
            // selections in intercancelSet.
            var intercancelSet2 = new GroupSelectionFunctionIntercancelSet();

            // Entries 20 to 31 are six early-reflection parameter pairs built the same way as page
            // one, but with page two's details and set. The group ends with 32 entries in total.
            functionGroup.AddFunction(rackType.ToString() + "ERSize", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERSize", pageDetails2, intercancelSet2, false))
                .AddFunction(rackType.ToString() + "ERDensity", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERDensity", pageDetails2, intercancelSet2, false))
                .AddFunction(rackType.ToString() + "ERLength", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERLength", pageDetails2, intercancelSet2, false))
                .AddFunction(rackType.ToString() + "ERCurve", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERCurve", pageDetails2, intercancelSet2, false))
                .AddFunction(rackType.ToString() + "ERDampingLow", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERDampingLow", pageDetails2, intercancelSet2, false))
                .AddFunction(rackType.ToString() + "ERDampingHigh", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, rackType.ToString()+ "ERDampingHigh", pageDetails2, intercancelSet2, false));
            return functionGroup;
        }

        /// <summary>
        /// Builds the gated reverb's control group from a caller-supplied name, prefix and
        /// location. The id comes from GetControlGroupId with index 0, and each control name is the
        /// prefix plus a dotted suffix.
        /// </summary>
        private ControlGroup MakeReverbGatedControlGroup(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            // The seven value/select pairs give 14 controls, in the same parameter order as the 14
            // entries of MakeReverbGatedFunctionGroup. The control suffixes "GateRelease" and
            // "Threshold" differ from the function ids "GateReleaseTime" and "GateThreshold", so
            // search for both spellings when renaming.
            return new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl(controlPrefix + ".Mix")
                .AddControl(controlPrefix + ".SelectMix")
                .AddControl(controlPrefix + ".VerbSize")
                .AddControl(controlPrefix + ".SelectVerbSize")
                .AddControl(controlPrefix + ".VerbDiffusion")
                .AddControl(controlPrefix + ".SelectVerbDiffusion")
                .AddControl(controlPrefix + ".VerbColour")
                .AddControl(controlPrefix + ".SelectVerbColour")
                .AddControl(controlPrefix + ".GateTime")
                .AddControl(controlPrefix + ".SelectGateTime")
                .AddControl(controlPrefix + ".GateRelease")
                .AddControl(controlPrefix + ".SelectGateRelease")
                .AddControl(controlPrefix + ".Threshold")
                .AddControl(controlPrefix + ".SelectThreshold");
        }

        /// <summary>
        /// Unlike the hall builder, this one has a fixed rack type (BuiltInGatedReverb), hard-coded
        /// ids and no pages. Each selection function comes from MakeSimpleParamSelectionFunction
        /// with 0 as its last argument, and there is no intercancel set.
        /// </summary>
        private FunctionGroup MakeReverbGatedFunctionGroup(FunctionGroupSpecifier specifier)
        {
            // The group id comes from "FxReverbGatedFunctions" through the specifier, and
            // visibility is tied to "ReverbGated.Visible".
            var functionGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxReverbGatedFunctions"), EffectsRackType.BuiltInGatedReverb, "ReverbGated.Visible");
            // There are seven parameter/selection pairs, 14 entries in all. The specifier is used
            // only for the group id and the selection functions, so no entry here is key-located.
            functionGroup
                .AddFunction("ReverbGatedMix", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedMix", 0))
                .AddFunction("ReverbGatedVerbSize", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedVerbSize", 0))
                .AddFunction("ReverbGatedVerbDiffusion", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedVerbDiffusion", 0))
                .AddFunction("ReverbGatedVerbColour", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedVerbColour", 0))
                .AddFunction("ReverbGatedGateTime", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedGateTime", 0))
                .AddFunction("ReverbGatedGateReleaseTime", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedGateReleaseTime", 0))
                .AddFunction("ReverbGatedGateThreshold", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInGatedReverb, "ReverbGatedGateThreshold", 0));

            // Returns the group as its FunctionGroup base type, as the hall builder does.
            return functionGroup;
        }

        /// <summary>
        /// Builds the plate reverb's control group with the same id scheme as the gated one:
        /// groupName with index 0 and prefix-based control names.
        /// </summary>
        private ControlGroup MakeReverbPlateControlGroup(string groupName, string controlPrefix, AssignerControlLocation location)
        {
            // The eight value/select pairs give 16 controls, in the same order as the plate
            // function group. The control suffixes are shortened ("ErVerbMix", "VerbDampLow")
            // while the function ids use "ERVerbMix" and "VerbDampingLow".
            return new ControlGroup(GetControlGroupId(groupName, 0), location)
                .AddControl(controlPrefix + ".Mix")
                .AddControl(controlPrefix + ".SelectMix")
                .AddControl(controlPrefix + ".ErVerbMix")
                .AddControl(controlPrefix + ".SelectErVerbMix")
                .AddControl(controlPrefix + ".VerbSize")
                .AddControl(controlPrefix + ".SelectVerbSize")
                .AddControl(controlPrefix + ".VerbDecay")
                .AddControl(controlPrefix + ".SelectVerbDecay")
                .AddControl(controlPrefix + ".VerbDiffusion")
                .AddControl(controlPrefix + ".SelectVerbDiffusion")
                .AddControl(controlPrefix + ".VerbDampLow")
                .AddControl(controlPrefix + ".SelectVerbDampLow")
                .AddControl(controlPrefix + ".VerbDampHigh")
                .AddControl(controlPrefix + ".SelectVerbDampHigh")
                .AddControl(controlPrefix + ".VerbColour")
                .AddControl(controlPrefix + ".SelectVerbColour");
        }

        /// <summary>
        /// Builds the plate reverb's function group with a fixed rack type (BuiltInPlateReverb) and
        /// simple, unpaged selection functions, following the same pattern as the gated builder.
        /// </summary>
        private FunctionGroup MakeReverbPlateFunctionGroup(FunctionGroupSpecifier specifier)
        {

            // The group id comes from "FxReverbPlateFunctions", and visibility is tied to
            // "ReverbPlate.Visible".
            var functionGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxReverbPlateFunctions"), EffectsRackType.BuiltInPlateReverb, "ReverbPlate.Visible");
            // There are eight parameter/selection pairs, 16 entries in all. Inserting or
            // reordering a parameter here changes the position of every later entry, so the
            // control list in MakeReverbPlateControlGroup would no longer follow the same order.
            functionGroup
                .AddFunction("ReverbPlateMix", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateMix", 0))
                .AddFunction("ReverbPlateERVerbMix", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateERVerbMix", 0))
                .AddFunction("ReverbPlateVerbSize", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateVerbSize", 0))
                .AddFunction("ReverbPlateVerbDecay", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateVerbDecay", 0))
                .AddFunction("ReverbPlateVerbDiffusion", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateVerbDiffusion", 0))
                .AddFunction("ReverbPlateVerbDampingLow", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateVerbDampingLow", 0))
                .AddFunction("ReverbPlateVerbDampingHigh", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateVerbDampingHigh", 0))
                .AddFunction("ReverbPlateVerbColour", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.BelowLcd)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BuiltInPlateReverb, "ReverbPlateVerbColour", 0));
            // Returns the finished group as its FunctionGroup base type.
            return functionGroup;
        }
    }
}
