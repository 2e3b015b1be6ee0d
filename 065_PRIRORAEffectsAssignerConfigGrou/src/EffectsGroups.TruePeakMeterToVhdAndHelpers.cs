/*
 * Builds assigner function groups and matching control groups for three effects racks: the
 * true-peak meter, the up-mixer and the VHD saturator. Each function group is an
 * EffectFunctionGroup keyed by an id derived from the caller's specifier and tagged with its rack
 * type. Functions are appended through chained AddFunction calls, all RegularGeneral and Banked.
 * The up-mixer and VHD control groups build each control name from a base path plus a fixed
 * suffix. They list their controls in the same count and order as the functions of the matching
 * function group. A further method looks up the legend function for a rack's gain parameter from
 * insert-rack event args.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using System;
using System.Linq;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the true-peak meter group: a reset function, then target and release functions at
        /// index 0, then a loop of meter pairs. AddFunction returns the group, so the chain and the
        /// loop append to the same object.
        /// </summary>
        private FunctionGroup CloseAction(FunctionGroupSpecifier captionSet)
        {
            PRIRORA.AssignerGroups.FunctionGroup item = new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxTruePeakMeter"), EffectsRackType.TruePeakMeter).AddFunction("TruePeakMeterResetPeakHold", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction("TruePeakMeterTarget", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction("TruePeakMeterTarget", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction("TruePeakMeterRelease", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction("TruePeakMeterRelease", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked);
            // Six passes, i from 0 to 5, each appending a signal meter and then a peak-hold meter
            // with i as the fourth argument. That gives 12 meter functions, interleaved by index;
            // for example, i = 2 adds SignalMeter 2 and then PeakHoldMeter 2.
            for (int i = 0; i < 6; i++)
            {
                item.AddFunction("TruePeakMeterSignalMeter", AssignerRegularity.RegularGeneral, 0, i, AssignerFunctionLocation.Banked);
                item.AddFunction("TruePeakMeterPeakHoldMeter", AssignerRegularity.RegularGeneral, 0, i, AssignerFunctionLocation.Banked);
            }

            return item;
        }

        /// <summary>
        /// Control group for the up-mixer, with ten controls named base path plus suffix. A base of
        /// "A" yields "A.Bias", "A.SelectBias" and so on. The order matches the ten functions of
        /// the up-mixer function group: each value control is followed by its Select control.
        /// </summary>
        private ControlGroup CopyEditor(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
        {
            return new ControlGroup(GetControlGroupId(captionSet), generatorID).AddControl(urlInitialized + ".Bias").AddControl(urlInitialized + ".SelectBias").AddControl(urlInitialized + ".Divergence").AddControl(urlInitialized + ".SelectDivergence").AddControl(urlInitialized + ".CentreLevel").AddControl(urlInitialized + ".SelectCentreLevel").AddControl(urlInitialized + ".SurroundLevel").AddControl(urlInitialized + ".SelectSurroundLevel").AddControl(urlInitialized + ".LfeLevel")
                .AddControl(urlInitialized + ".SelectLfeLevel");
        }

        /// <summary>
        /// Up-mixer function group, whose visibility is tied to "UpMixer.Visible". Each parameter
        /// function is followed immediately by the selection function that
        /// MakeSimpleParamSelectionFunction builds for the same parameter name at index 0. The
        /// result is five value and selection pairs, ten functions in all.
        /// </summary>
        private FunctionGroup ShowSolution(FunctionGroupSpecifier captionSet)
        {
            return new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxUpMixer"), EffectsRackType.UpMixer, visibleFunctionName: "UpMixer.Visible").AddFunction("UpMixerBias", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.UpMixer, "UpMixerBias", 0)).AddFunction("UpMixerDivergence", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.UpMixer, "UpMixerDivergence", 0)).AddFunction("UpMixerCentreLevel", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.UpMixer, "UpMixerCentreLevel", 0)).AddFunction("UpMixerSurroundLevel", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.UpMixer, "UpMixerSurroundLevel", 0)).AddFunction("UpMixerLfeLevel", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.UpMixer, "UpMixerLfeLevel", 0));
        }

        /// <summary>
        /// Control group for the VHD rack, with twelve controls. InputMeter and Clip have no Select
        /// partner, which mirrors the VHD function group, where the input meter and clip functions
        /// get no selection function.
        /// </summary>
        private ControlGroup IncreaseToolbar(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
        {
            return new ControlGroup(GetControlGroupId(captionSet), generatorID).AddControl(urlInitialized + ".Input").AddControl(urlInitialized + ".SelectInput").AddControl(urlInitialized + ".InputMeter").AddControl(urlInitialized + ".Clip").AddControl(urlInitialized + ".Effect").AddControl(urlInitialized + ".SelectEffect").AddControl(urlInitialized + ".Curve").AddControl(urlInitialized + ".SelectCurve").AddControl(urlInitialized + ".Order").AddControl(urlInitialized + ".SelectOrder").AddControl(urlInitialized + ".Output")
                .AddControl(urlInitialized + ".SelectOutput");
        }

        /// <summary>
        /// VHD function group for the VHDSaturate rack type, with visibility tied to "Vhd.Visible".
        /// In-gain, effect, curve, order and out-gain each get a selection function right after
        /// them. The input meter and clip are plain functions, so the group holds twelve functions.
        /// </summary>
        private FunctionGroup ShowMenu(FunctionGroupSpecifier captionSet)
        {
            return new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxVhd"), EffectsRackType.VHDSaturate, visibleFunctionName: "Vhd.Visible").AddFunction("VhdInGain", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.VHDSaturate, "VhdInGain", 0)).AddFunction("VhdInputMeter", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction("VhdClip", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked)
                .AddFunction("VhdEffect", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.VHDSaturate, "VhdEffect", 0)).AddFunction("VhdCurve", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.VHDSaturate, "VhdCurve", 0))
                .AddFunction("VhdOrder", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.VHDSaturate, "VhdOrder", 0)).AddFunction("VhdOutGain", AssignerRegularity.RegularGeneral, 0, 0, AssignerFunctionLocation.Banked).AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.VHDSaturate, "VhdOutGain", 0));
        }

        /// <summary>
        /// Looks up the legend function for one rack's gain parameter. Graphic EQ stereo and MEQ
        /// racks use "InputGain", auto-gain racks use "PostGain", and any other rack type does
        /// nothing. The checks run in the order shown, so Graphic is matched before the MEQ
        /// set is consulted.
        /// </summary>
        private void CopyToolbar(object captionSet, InsertRackObjectBuilder.InsertRackObjectBuilderEventArgs urlInitialized)
        {
            EffectsRackType rackType = urlInitialized.RackType;
            if (rackType == EffectsRackType.Graphic)
            {
                // The regularity and regular are those of the rack object the event args report.
                CommonFunctionStore.GetLegendFunctionId("GraphicEQInputGain", urlInitialized.Regularity, urlInitialized.Regular, 0, AssignerFunctionLocation.Banked, true);
            }
            else if (MeqEffectsRackTypes.Contains(rackType))
            {
                // The legend id is the name from GetMeqTypeName followed by "InputGain". It uses
                // the same regularity, regular and index-0 arguments as the Graphic branch.
                CommonFunctionStore.GetLegendFunctionId(GetMeqTypeName(rackType) + "InputGain", urlInitialized.Regularity, urlInitialized.Regular, 0, AssignerFunctionLocation.Banked, true);
            }
            else if (AutoGainEffectsRackTypes.Contains(rackType))
            {
                // Auto-gain racks build the id from GetAutoGainTypeName plus "PostGain", with the
                // same remaining arguments as the other branches.
                CommonFunctionStore.GetLegendFunctionId(GetAutoGainTypeName(rackType) + "PostGain", urlInitialized.Regularity, urlInitialized.Regular, 0, AssignerFunctionLocation.Banked, true);
            }
        }

        private void ClearNetwork()
        {
        }
    }
}
