/*
 * Builds paired assigner groups for several effect racks: each ControlGroup method appends fixed
 * suffixes to a base control path, and each FunctionGroup method lists function names for one
 * EffectsRackType. Every group is built by chaining Add calls on a new group and returning the
 * result, so entries keep the order they are written in. Control groups take their id from
 * GetControlGroupId with index 0, while function groups take theirs from the specifier through
 * ToFunctionGroupId with an "Fx" prefix.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.Effects.ViewModels;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the BassAmp function group, which depends on "BassAmp.Visible". Each of the seven
        /// parameters adds two entries, a repeating function with regular 0 and a parameter
        /// selection function from MakeSimpleParamSelectionFunction at index 0, so the group holds
        /// fourteen functions.
        /// </summary>
        FunctionGroup InsertPage(FunctionGroupSpecifier captionSet)
        {
            return new EffectFunctionGroup(
                captionSet.ToFunctionGroupId("FxBassAmpFunctions"),
                EffectsRackType.BassAmp,
                "BassAmp.Visible")
            .AddFunction("BassAmpDrive", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.Drive", 0))
            .AddFunction("BassAmpPresence", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.Presence", 0))
            .AddFunction("BassAmpBlend", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.Blend", 0))
            .AddFunction("BassAmpBass", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.Bass", 0))
            .AddFunction("BassAmpMid", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.Mid", 0))
            .AddFunction("BassAmpTreble", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.Treble", 0))
            .AddFunction("BassAmpPostGain", regularity: AssignerRegularity.Repeating, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.BassAmp, "BassAmp.PostGain", 0));
        }

        /// <summary>
        /// Builds eight controls under the base path, four fixed ones followed by four meters. For
        /// a base path "P" the meters come out as "P.Meter0" through "P.Meter3".
        /// </summary>
        ControlGroup BatchBuildConfig(
            string captionSet,
            string urlInitialized,
            AssignerControlLocation generatorID)
        {
            var set = new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl(urlInitialized + ".S20")
                .AddControl(urlInitialized + ".NumLegs")
                .AddControl(urlInitialized + ".ShowMS")
                .AddControl(urlInitialized + ".ShowMS.invert");

            // The count of 4 is the same as in the meter loop of RemoveEditor, so both lists end
            // up with eight entries.
            for (int i = 0; i < 4; ++i)
            {
                set.AddControl(urlInitialized + ".Meter" + i);
            }

            return set;
        }

        /// <summary>
        /// Builds the BbcPpm function group with a null visibility path, so no visibility parameter
        /// is given to this group.
        /// </summary>
        FunctionGroup RemoveEditor(FunctionGroupSpecifier captionSet)
        {
            var retVal = new EffectFunctionGroup(
                captionSet.ToFunctionGroupId("FxBbcPpm"),
                EffectsRackType.BbcPpm, null)
                .AddFunction("BbcPpmS20")
                .AddFunction("BbcPpmNumLegs")
                .AddFunction("BbcPpmMeterBridgeShowMS")
                .AddFunction("BbcPpmMeterBridgeShowMS.invert");
            for (int i = 0; i < 4; ++i)
            {
                // All four meters share one function name and differ only by index, unlike the
                // control list, where the index is part of each path.
                retVal.AddFunction("BbcPpmMeter", index: i);
            }
            return retVal;
        }

        ControlGroup ToggleDeployment(
            string captionSet,
            string urlInitialized,
            AssignerControlLocation generatorID,
            EffectsRackType rootManager)
        {
            // Lists five LFE and meter controls under the base path, in the same order as the five
            // functions SaveFunction builds.
            return new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl(urlInitialized + ".LfeMute")
                .AddControl(urlInitialized + ".LfeGain")
                .AddControl(urlInitialized + ".SelectLfeGain")
                .AddControl(urlInitialized + ".InputMeter")
                .AddControl(urlInitialized + ".OutputMeter");
        }

        /// <summary>
        /// Derives every name from the enum value, so one method serves any rack type. For example,
        /// EffectsRackType.BassAmp gives the id suffix "FxBassAmp" and the functions
        /// "BassAmp.LfeMute", "BassAmp.LfeGain" and so on.
        /// </summary>
        FunctionGroup SaveFunction(FunctionGroupSpecifier captionSet, EffectsRackType urlInitialized)
        {
            // Enum.GetName returns null for a value with no named constant, and string
            // concatenation treats null as empty. Such a value would give the suffix "Fx" and the
            // names ".LfeMute" and so on.
            var typeName = Enum.GetName(typeof(EffectsRackType), urlInitialized);
            var prefix = typeName + ".";
            return new EffectFunctionGroup(
                captionSet.ToFunctionGroupId("Fx" + typeName),
                urlInitialized, null)
                .AddFunction(prefix + "LfeMute")
                .AddFunction(prefix + "LfeGain")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, urlInitialized, prefix + "LfeGain", 0))

                .AddFunction(prefix + "InputMeter")
                .AddFunction(prefix + "OutputMeter");
        }

        ControlGroup HideIcon(
            string captionSet,
            string urlInitialized,
            AssignerControlLocation generatorID)
        {

            // Lists nine generator controls. The align level appears twice, as a Value path and a
            // String path.
            return new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl(urlInitialized + ".Loop")
                .AddControl(urlInitialized + ".Gen51")
                .AddControl(urlInitialized + ".GenStereo")
                .AddControl(urlInitialized + ".GenPhaseCheck")
                .AddControl(urlInitialized + ".Generate")
                .AddControl(urlInitialized + ".ResetSequence")
                .AddControl(urlInitialized + ".AlignLevel.Value")
                .AddControl(urlInitialized + ".AlignLevel.String")
                .AddControl(urlInitialized + ".ProgressMeter");
        }

        /// <summary>
        /// Builds the BlitsGenerator function group, which depends on "BlitsGenerator.Visible".
        /// </summary>
        FunctionGroup AllocateReference(FunctionGroupSpecifier captionSet)
        {
            return new EffectFunctionGroup(
                captionSet.ToFunctionGroupId("FxBlitsGenerator"),
                EffectsRackType.BlitsGenerator,
                "BlitsGenerator.Visible")

                .AddFunction("BlitsGeneratorLoop")
                .AddFunction("BlitsGeneratorGen51")
                .AddFunction("BlitsGeneratorGenStereo")
                .AddFunction("BlitsGeneratorGenPhaseCheck")
                .AddFunction("BlitsGeneratorGenerate")
                .AddFunction("BlitsGeneratorResetSequence")
                .AddFunction("BlitsGeneratorAlignLevel")
                .AddFunction("BlitsGeneratorAlignLevel")
                .AddFunction("BlitsGeneratorProgressMeter")
                ;
        }

        ControlGroup FreeActivity(
            string captionSet,
            string urlInitialized,
            AssignerControlLocation generatorID)
        {
            // Lists twenty-eight controls under one base path. Attack, release and ratio settings
            // each appear as one control per step rather than one control per setting, and most
            // gain-type values are followed by a matching Select control.
            return new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl(urlInitialized + ".Solo")
                .AddControl(urlInitialized + ".UseExternalKey")
                .AddControl(urlInitialized + ".Mix")
                .AddControl(urlInitialized + ".SelectMix")
                .AddControl(urlInitialized + ".InputGain")
                .AddControl(urlInitialized + ".SelectInputGain")
                .AddControl(urlInitialized + ".Threshold")
                .AddControl(urlInitialized + ".SelectThreshold")
                .AddControl(urlInitialized + ".MakeUp")
                .AddControl(urlInitialized + ".SelectMakeUp")
                .AddControl(urlInitialized + ".AttackPointOneMs")
                .AddControl(urlInitialized + ".AttackPointThreeMs")
                .AddControl(urlInitialized + ".AttackOneMs")
                .AddControl(urlInitialized + ".AttackThreeMs")
                .AddControl(urlInitialized + ".AttackTenMs")
                .AddControl(urlInitialized + ".AttackThirtyMs")
                .AddControl(urlInitialized + ".ReleasePointOneSec")
                .AddControl(urlInitialized + ".ReleasePointThreeSec")
                .AddControl(urlInitialized + ".ReleasePointSixSec")
                .AddControl(urlInitialized + ".ReleaseOnePointTwoSec")
                .AddControl(urlInitialized + ".ReleaseAuto")
                .AddControl(urlInitialized + ".RatioTwo")
                .AddControl(urlInitialized + ".RatioFour")
                .AddControl(urlInitialized + ".RatioTwenty")
                .AddControl(urlInitialized + ".CompressionMeter")
                .AddControl(urlInitialized + ".ScHpfFreq")
                .AddControl(urlInitialized + ".SelectScHpfFreq")
                .AddControl(urlInitialized + ".EffectIn");
        }
    }
}
