/*
 * Builds assigner configuration for two effects: a parametric EQ whose layout grows with the rack
 * type's band count, and a classic phaser with six fixed parameters. MakeParametricEqGroup creates
 * a root EffectFunctionGroup, attaches a blank filter-picker group and a blank band-parameter
 * group to it, and builds per-band and FFT-overlay variants of both. It then appends a flat list
 * of band and FFT overlay functions. Band-specific functions carry the band number as their
 * nullable index, and functions not tied to a band use 0. The phaser control group and function
 * group list the same six parameters in the same order, each followed by its selection entry.
 */
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using System;
using System.Linq;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders {
	public partial class EffectsGroups : GroupBuilder {
		/// <summary>
		/// Band type name and band count come from helpers keyed on the rack type. With 6 bands,
		/// band 1 offers high-pass types, band 6 low-pass, band 2 low shelf, band 5 high shelf, and
		/// bands 3 and 4 constant-Q, parametric and notch.
		/// </summary>
		private FunctionGroup MakeParametricEqGroup(FunctionGroupSpecifier specifier, EffectsRackType rackType) {
			// The group id and the visibility key both use the type name with an "Fx" prefix, so
			// one rack type gives one matching pair.
			var eqGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + GetParametricEQTypeName(rackType)), rackType, "Fx" + GetParametricEQTypeName(rackType) + ".Visible");
			string parametricEQTypeName = GetParametricEQTypeName(rackType);
			int parametricEQNumBands = GetParametricEQNumBands(rackType);
			// Holds four placeholders because every per-band picker group built below also has
			// four entries: a type label plus three type choices or padding. This blank group is
			// the one attached to the root under the "FilterPicker" name.
			var functionGroup = new FunctionGroup(specifier.ToFunctionGroupId("FilterPickerFunctions" + parametricEQTypeName + ".Blank"));
			eqGroup.AddFunctionGroup(functionGroup, parametricEQTypeName + "FilterPicker");
			functionGroup.AddFunction(NoFunctionId);
			functionGroup.AddFunction(NoFunctionId);
			functionGroup.AddFunction(NoFunctionId);
			functionGroup.AddFunction(NoFunctionId);
			// Has the same four-slot shape as the blank picker, under the FFTOverlay suffix.
			var functionGroup2 = new FunctionGroup(specifier.ToFunctionGroupId("FilterPickerFunctions" + parametricEQTypeName + ".FFTOverlay"));
			functionGroup2.AddFunction(NoFunctionId);
			functionGroup2.AddFunction(NoFunctionId);
			functionGroup2.AddFunction(NoFunctionId);
			functionGroup2.AddFunction(NoFunctionId);
			// The branch order decides bands that match more than one test. With 2 bands, band 2
			// is the last band, so it gets low-pass rather than low shelf. With 3 bands, band 2 is
			// both 2 and last-minus-one, and the earlier i == 2 test gives it low shelf. With 1
			// band, only the high-pass branch runs.
			for (int i = 1; i <= parametricEQNumBands; i++) {
				EffectFunctionGroup effectFunctionGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("FilterPickerFunctions" + parametricEQTypeName + "." + i.ToString()), rackType, null);
				// Each band group starts with its type label, so the filter choices always sit in
				// positions two to four.
				effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeLabel", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
				if (i == 1) {
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeHighPass12dB", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeHighPass6dB", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					// Edge bands have only two filter types, so one placeholder keeps the group at
					// four entries.
					effectFunctionGroup.AddFunction(NoFunctionId);
				}
				else if (i == parametricEQNumBands) {
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeLowPass12dB", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeLowPass6dB", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					// Pads the low-pass band to four entries, like the high-pass band.
					effectFunctionGroup.AddFunction(NoFunctionId);
				}
				else if (i == 2) {
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeLowShelve", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeConstantQ", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeParametric", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
				}
				else if (i == parametricEQNumBands - 1) {
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeHighShelve", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeConstantQ", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeParametric", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
				}
				else {
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeConstantQ", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeParametric", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup.AddFunction(parametricEQTypeName + "TypeNotch", AssignerRegularity.MomentaryConditional, 0, new int?(i), AssignerFunctionLocation.EffectModel);
				}
			}
			// Six placeholders match the six entries of each per-band parameter group built below:
			// Freq, its selector, and either Gain, its selector, Q and its selector, or four
			// placeholders.
			var functionGroup3 = new FunctionGroup(specifier.ToFunctionGroupId(parametricEQTypeName + "bandParamsFunctions.Blank"));
			functionGroup3.AddFunction(NoFunctionId);
			functionGroup3.AddFunction(NoFunctionId);
			functionGroup3.AddFunction(NoFunctionId);
			functionGroup3.AddFunction(NoFunctionId);
			functionGroup3.AddFunction(NoFunctionId);
			functionGroup3.AddFunction(NoFunctionId);
			eqGroup.AddFunctionGroup(functionGroup3, parametricEQTypeName + "bandParams");
			// Enumerable.Range(2, N - 1) yields bands 2 through N. With 6 bands the pages cover 2,
			// 3, 4, 5 and 6. With 1 band the page list is empty. A band count of 0 gives a
			// negative count, and Range throws ArgumentOutOfRangeException.
			EffectsParamsGroups.PageDetails[] pages = (from band in Enumerable.Range(2, GetParametricEQNumBands(rackType) - 1)
			select GroupFactories.Instance.CreatePageDetails(band)).ToArray();
			// The three paged selection functions are built once and shared by every band group.
			// Freq's selector goes into all bands, and Gain's and Q's selectors go only into the
			// inner bands.
			var functionId = EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, parametricEQTypeName + "Freq", pages, null, false);
			var functionId2 = EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, parametricEQTypeName + "Gain", pages, null, false);
			var functionId3 = EffectsParamsGroups.MakePagedParamSelectionFunction(specifier, rackType, parametricEQTypeName + "Q", pages, null, false);
			// Each band group puts its parameter function first and the shared paged selector
			// second, then continues in that pattern for Gain and Q on inner bands.
			for (int j = 1; j <= parametricEQNumBands; j++) {
				EffectFunctionGroup effectFunctionGroup2 = new EffectFunctionGroup(specifier.ToFunctionGroupId(parametricEQTypeName + "bandParamsFunctions." + j.ToString()), rackType, null);
				effectFunctionGroup2.AddFunction(parametricEQTypeName + "Freq", AssignerRegularity.MomentaryConditional, 0, new int?(j), AssignerFunctionLocation.EffectModel);
				effectFunctionGroup2.AddFunction(functionId);
				// The first and last bands expose only frequency here. The four placeholders keep
				// their group the same six-entry size as the inner bands.
				if (j == 1 || j == parametricEQNumBands) {
					effectFunctionGroup2.AddFunction(NoFunctionId);
					effectFunctionGroup2.AddFunction(NoFunctionId);
					effectFunctionGroup2.AddFunction(NoFunctionId);
					effectFunctionGroup2.AddFunction(NoFunctionId);
				}
				else {
					effectFunctionGroup2.AddFunction(functionId2);
					effectFunctionGroup2.AddFunction(parametricEQTypeName + "Gain", AssignerRegularity.MomentaryConditional, 0, new int?(j), AssignerFunctionLocation.EffectModel);
					effectFunctionGroup2.AddFunction(functionId3);
					effectFunctionGroup2.AddFunction(parametricEQTypeName + "Q", AssignerRegularity.MomentaryConditional, 0, new int?(j), AssignerFunctionLocation.EffectModel);
				}
			}
			// This is the FFT-overlay counterpart of the blank band-parameter group, with the same
			// six placeholders.
			var functionGroup4 = new FunctionGroup(specifier.ToFunctionGroupId(parametricEQTypeName + "bandParamsFunctions.FFTOverlay"));
			functionGroup4.AddFunction(NoFunctionId);
			functionGroup4.AddFunction(NoFunctionId);
			functionGroup4.AddFunction(NoFunctionId);
			functionGroup4.AddFunction(NoFunctionId);
			functionGroup4.AddFunction(NoFunctionId);
			functionGroup4.AddFunction(NoFunctionId);
			// The flat function list opens with two "In" entries at index 0. Each band block below
			// also ends with one, so "In" separates the blocks.
			eqGroup.AddFunction(parametricEQTypeName + "In", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "In", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			// Band blocks are not appended in ascending order. The first band comes first, then
			// the last band, then the inner bands. With 4 bands the order is 1, 4, 2, 3.
			int firstBand = 1;
			eqGroup.AddFunction(parametricEQTypeName + "Graph", AssignerRegularity.MomentaryConditional, 0, new int?(firstBand), AssignerFunctionLocation.EffectModel);
			// Resource-model functions pass null for regularity, value and index, because they
			// select a section by name instead of addressing a band parameter. Edge bands use the
			// "FilterSection" name.
			eqGroup.AddFunction("Select" + parametricEQTypeName + "FilterSection" + firstBand.ToString(), null, null, null, AssignerFunctionLocation.ResourceModel);
			eqGroup.AddFunction(parametricEQTypeName + "Freq", AssignerRegularity.MomentaryConditional, 0, new int?(firstBand), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "In", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			// The last band's block mirrors the first: graph, section select, frequency, then
			// "In", with no gain or Q.
			int lastBand = parametricEQNumBands;
			eqGroup.AddFunction(parametricEQTypeName + "Graph", AssignerRegularity.MomentaryConditional, 0, new int?(lastBand), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction("Select" + parametricEQTypeName + "FilterSection" + lastBand.ToString(), null, null, null, AssignerFunctionLocation.ResourceModel);
			eqGroup.AddFunction(parametricEQTypeName + "Freq", AssignerRegularity.MomentaryConditional, 0, new int?(lastBand), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "In", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			// This covers bands 2 through N-1, which use the "EqSection" select name and add Gain
			// and Q. With 2 or fewer bands the loop body never runs.
			for (int k = 2; k <= parametricEQNumBands - 1; k++) {
				eqGroup.AddFunction(parametricEQTypeName + "Graph", AssignerRegularity.MomentaryConditional, 0, new int?(k), AssignerFunctionLocation.EffectModel);
				eqGroup.AddFunction("Select" + parametricEQTypeName + "EqSection" + k.ToString(), null, null, null, AssignerFunctionLocation.ResourceModel);
				eqGroup.AddFunction(parametricEQTypeName + "Freq", AssignerRegularity.MomentaryConditional, 0, new int?(k), AssignerFunctionLocation.EffectModel);
				eqGroup.AddFunction(parametricEQTypeName + "Gain", AssignerRegularity.MomentaryConditional, 0, new int?(k), AssignerFunctionLocation.EffectModel);
				eqGroup.AddFunction(parametricEQTypeName + "Q", AssignerRegularity.MomentaryConditional, 0, new int?(k), AssignerFunctionLocation.EffectModel);
				eqGroup.AddFunction(parametricEQTypeName + "In", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			}
			// The FFT overlay functions use index 0 because they apply to the whole EQ, not to one
			// band.
			eqGroup.AddFunction(parametricEQTypeName + "FFTOverlaySelect", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "FFTOverlayFeedPointPre", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "FFTOverlayFeedPointPost", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "FFTOverlayOffset", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction("Select" + parametricEQTypeName + "FFTOverlay", null, null, null, AssignerFunctionLocation.ResourceModel);
			eqGroup.AddFunction(parametricEQTypeName + "FFTOverlayMeterGraph", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			// The slot-frequency and speed functions carry no type-name prefix and are Stateful
			// rather than MomentaryConditional.
			eqGroup.AddFunction("FFTOverlaySlotFreqs", AssignerRegularity.Stateful, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction("FFTOverlaySpeedSlow", AssignerRegularity.Stateful, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction("FFTOverlaySpeedFast", AssignerRegularity.Stateful, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			eqGroup.AddFunction(parametricEQTypeName + "FFTOverlayId", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			// The overlay enable and follow-selected switches are Toggle functions kept in
			// Persistent storage instead of the effect model.
			eqGroup.AddFunction("FftOverlayEnable", AssignerRegularity.Toggle, 0, new int?(0), AssignerFunctionLocation.Persistent);
			eqGroup.AddFunction("FftOverlayFollowSelectedOn", AssignerRegularity.Toggle, 0, new int?(0), AssignerFunctionLocation.Persistent);
			return eqGroup;
		}

		/// <summary>
		/// The chained AddControl calls build twelve controls under group index 0. For each of Mix,
		/// Poles, Freq, Feedback, ModRate and ModDepth, the value control comes first and its
		/// "Select" control second.
		/// </summary>
		private ControlGroup MakePhaserClassicControlGroup(string groupName, string controlPrefix, AssignerControlLocation location) {
			return new ControlGroup(GetControlGroupId(groupName, 0), location).AddControl(controlPrefix + ".Mix", null, null, null, null).AddControl(controlPrefix + ".SelectMix", null, null, null, null).AddControl(controlPrefix + ".Poles", null, null, null, null).AddControl(controlPrefix + ".SelectPoles", null, null, null, null).AddControl(controlPrefix + ".Freq", null, null, null, null).AddControl(controlPrefix + ".SelectFreq", null, null, null, null).AddControl(controlPrefix + ".Feedback", null, null, null, null).AddControl(controlPrefix + ".SelectFeedback", null, null, null, null).AddControl(controlPrefix + ".ModRate", null, null, null, null).AddControl(controlPrefix + ".SelectModRate", null, null, null, null).AddControl(controlPrefix + ".ModDepth", null, null, null, null).AddControl(controlPrefix + ".SelectModDepth", null, null, null, null);
		}

		/// <summary>
		/// The rack type is fixed to PhaserClassic. Each of the six parameters is added at index 0
		/// and is followed by a selection function from MakeSimpleParamSelectionFunction, giving
		/// twelve entries in the same order as the phaser control group.
		/// </summary>
		private FunctionGroup MakePhaserClassicGroup(FunctionGroupSpecifier specifier) {
			var functionGroup = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxPhaserClassic"), EffectsRackType.PhaserClassic, "PhaserClassic.Visible");
			functionGroup.AddFunction("PhaserClassicMix", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			functionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PhaserClassic, "PhaserClassicMix", 0));
			functionGroup.AddFunction("PhaserClassicPoles", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			functionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PhaserClassic, "PhaserClassicPoles", 0));
			functionGroup.AddFunction("PhaserClassicFrequency", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			functionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PhaserClassic, "PhaserClassicFrequency", 0));
			functionGroup.AddFunction("PhaserClassicFeedback", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			functionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PhaserClassic, "PhaserClassicFeedback", 0));
			functionGroup.AddFunction("PhaserClassicModRate", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			functionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PhaserClassic, "PhaserClassicModRate", 0));
			functionGroup.AddFunction("PhaserClassicModDepth", AssignerRegularity.MomentaryConditional, 0, new int?(0), AssignerFunctionLocation.EffectModel);
			functionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PhaserClassic, "PhaserClassicModDepth", 0));
			return functionGroup;
		}
	}
}
