/*
 * Registers the effects-rack page and band selection functions for every Layer4 function group
 * specifier. BuildSelectionFunctions runs one builder per effect family. Each builder loops over
 * rack types and specifiers and constructs RadioGroupSelectionFunctions, AndSwitchFunction and
 * CycleSwitchesFunction objects, keeping none of them, so any effect comes from their
 * constructors. Later objects refer to earlier ones only by name strings, so every "Select…" name
 * built in one step has to match, character for character, the NetworkFunctionId built from it in
 * a later step. The matrix mixer builder also assigns a control group to an effect function group
 * through the GroupManager singleton.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.AssignerLib.Adaptors;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{

	/// <summary>
	/// Group builder whose only real work is building selection functions; the control and function
	/// group passes are empty.
	/// </summary>
	public class EffectsGroupSharedFunctions : GroupBuilder
	{
		#region Construction

		public EffectsGroupSharedFunctions() {
		}

		/// <summary>
		/// No control groups or function groups are created here; everything this builder adds
		/// comes from BuildSelectionFunctions.
		/// </summary>
		protected override void BuildControlGroups() {
		}

		protected override void BuildFunctionGroups() {
		}

		/// <summary>
		/// Builders run one after another, each over every Layer4 specifier. Where a later builder
		/// refers to functions by name, those functions are made earlier in the same method, as the
		/// parametric EQ section switches do with the band and EQ selections.
		/// </summary>
		protected override void BuildSelectionFunctions() {
			BuildDynamicEqSelectionFunctions();
			BuildMultiBandCompSelectionFunctions();
			BuildMultiTapDelaySelectionFunctions();
			BuildReverbSelectionFunctions();
			BuildGraphicEqSelectionFunctions();
			BuildMeqSelectionFunctions();
			BuildAmbisonicsDecoderSelectionFunctions();
			BuildFftAnalyserSelectionFunctions();
			BuildMatrixMixerSelectionFunctions();
			BuildParametricEqGroupSwappers();
		}

		/// <summary>
		/// Each of the five reverb rack types gets, for every Layer4 specifier, a two-way radio
		/// group that picks the Verb or ER page. The group names and level names are parallel
		/// arrays: the FXBayFPSection entry goes with "Page" and the function group name goes with
		/// "Level1". Each detail's page array follows that same order. All five types take their
		/// page names from ReverbHallPageNames, index 0 for Verb and 1 for ER.
		/// </summary>
		private void BuildReverbSelectionFunctions() {
			foreach (EffectsRackType rackType in new EffectsRackType[5] { EffectsRackType.BuiltInHallReverbOriginal, EffectsRackType.BuiltInPlateReverb, EffectsRackType.ReverbRoom, EffectsRackType.ReverbChamber, EffectsRackType.ReverbAmbience }) {
				foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
					new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[2] { "FXBayFPSection." + rackType.ToString(), 
					                                                                                        EffectsParamsGroups.GetFunctionGroupName(rackType)}, 
					                                                                         new string[2] { "Page", "Level1"}, 
					                                                                         new FunctionGroupSpecifier[] { gId }, 
					                                                                         new RadioGroupSelectionFunctions.FunctionDetails[2] {
						new RadioGroupSelectionFunctions.FunctionDetails("Select" + rackType.ToString() + "VerbPage", new string[2] {"Verb", "Verb Page"}, 
						                                                 new string[2] { "FXBayFPPage." + rackType.ToString() + ".Verb", EffectsParamsGroups.GetPageSelectionFunctionGroupName(rackType, EffectsGroups.ReverbHallPageNames[0])},
						                                                 null, LedColourType.BookmarkSelectUnvaryingColour, true),
						new RadioGroupSelectionFunctions.FunctionDetails("Select" + rackType.ToString() + "ErPage", new string[2] { "ER", "ER Page" },
						                                                 new string[2] { "FXBayFPPage." + rackType.ToString() + ".ER", EffectsParamsGroups.GetPageSelectionFunctionGroupName(rackType, EffectsGroups.ReverbHallPageNames[1])})
					}, LedColourType.BookmarkSelectUnvaryingColourBegin);
				}
			}
		}

		/// <summary>
		/// Builds tap selection for the three multi-tap delays. Each tap gets one radio entry whose
		/// three page names line up with the three group names and level names, Panel, Level1 and
		/// the rack-type Page.
		/// </summary>
		private void BuildMultiTapDelaySelectionFunctions() {
			foreach (EffectsRackType rackType in new EffectsRackType[3] { EffectsRackType.SixTapMultiTapDelay, EffectsRackType.FourTapMultiTapDelay, EffectsRackType.TwoTapMultiTapDelay }) {
				// The tap count chosen here sets the number of tap buttons: 4 for FourTapMultiTapDelay, 6
				// for SixTapMultiTapDelay, and 2 for any other type in the list.
				int tapCount = (rackType == EffectsRackType.FourTapMultiTapDelay) ? 4 : ((rackType == EffectsRackType.SixTapMultiTapDelay) ? 6 : 2);
				foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
					// A fresh details array is built for each specifier because the radio group
					// constructor receives it, so no array is shared between groups.
					var tapDetails = new RadioGroupSelectionFunctions.FunctionDetails[tapCount];
					// Taps are numbered from 1, and the array slot is i - 1. For
					// SixTapMultiTapDelay with i = 3 the entry is "SelectSixTapMultiTapDelayTap3",
					// with pages "FxSixTapMultiTapDelayFunctions.Panel.3", the page-selection
					// group name for GetMultiTapDelayPageName(3), and
					// "FXBayFPPage.SixTapMultiTapDelay.3".
					for (int i = 1; i <= tapCount; i += 1)
						tapDetails[i - 1] = new RadioGroupSelectionFunctions.FunctionDetails("Select" + rackType.ToString() + "Tap" + i.ToString(),
						                                                               new string[] { "Tap " + i.ToString() }, new string[3] { "Fx" + rackType.ToString() + "Functions.Panel." + i.ToString(),
						                                                               EffectsParamsGroups.GetPageSelectionFunctionGroupName(rackType, EffectsGroups.GetMultiTapDelayPageName(i)),
						                                                               "FXBayFPPage." + rackType.ToString() + "." + i.ToString() });

					new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[3] { "Fx" + rackType.ToString() + "Functions", 
					                                                                                        EffectsParamsGroups.GetFunctionGroupName(rackType),
					                                                                                        "FXBayFPSection." + rackType.ToString() }, 
					                                                                         new string[3] { "Panel", "Level1", rackType.ToString() + "Page" }, 
					                                                                         new FunctionGroupSpecifier[] { gId }, 
					                                                                         tapDetails, LedColourType.DelayBookmarkSelectUnvaryingColour);
				}
			}
		}

		/// <summary>
		/// For each dynamic EQ rack type with more than one band, builds three linked pieces: a
		/// four-way view selector (Band, Threshold, Range, Gain), a per-band selector spanning many
		/// strips, and a cycle switch that steps through the per-band selectors. Types with one
		/// band, or with a count of zero, get none of these.
		/// </summary>
		private void BuildDynamicEqSelectionFunctions() {
			// One colour per band, used as bandColours[band - 1]. Any type reporting more than
			// four bands would index past this array and throw.
			var bandColours = new LedColourType[] { LedColourType.Curve1VaryingColour, LedColourType.Curve2VaryingColour, LedColourType.Curve3VaryingColour, LedColourType.Curve4VaryingColour };
			var bands = new string[] { "Band" };
			foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
				var functionGroups = new FunctionGroupSpecifier[1] { gId };

				foreach (EffectsRackType rackType in EffectsGroups.DynamicEQEffectsRackTypes) {
					int bandCount = EffectsGroups.GetDynamicEQNumBands(rackType);
					if (bandCount > 1) {
						string generalTypeName = EffectsGroups.GetDynamicEQTypeName(rackType);
						// Unlike most builders here, the regularity is fixed to Layer4 and the
						// index is 0, with only the regular number taken from gId. The two group
						// names pair with "PageType" and "Page", and each view's two pages follow
						// that order.
						new RadioGroupSelectionFunctions(AssignerRegularity.Layer4, gId.Regular, 0, new string[2] { "Fx" + generalTypeName, 
						                                                                                            "FXBayFPSection." + generalTypeName }, 
						                                                             new string[2] { "PageType", "Page" }, functionGroups, 
						                                                             new RadioGroupSelectionFunctions.FunctionDetails[4] {
							new RadioGroupSelectionFunctions.FunctionDetails(
								"Select" + generalTypeName + "BandPage", 
								new string[2] { "Band", "Band View", },
								new string[2] { "Fx" + generalTypeName + ".BandView", "FXBayFPPage." + generalTypeName + ".Band" }),
							new RadioGroupSelectionFunctions.FunctionDetails(
								"Select" + generalTypeName + "ThresholdPage", 
								new string[3] { "Thrs", "Thrs View", "Thresh View" },
								new string[2] { "Fx" + generalTypeName + ".ThreshView", "FXBayFPPage." + generalTypeName + ".Threshold" }),
							new RadioGroupSelectionFunctions.FunctionDetails(
								"Select" + generalTypeName + "RangePage", 
								new string[3] { "Rnge", "Rnge View", "Range View" },
								new string[2] { "Fx" + generalTypeName + ".GainRangeView", "FXBayFPPage." + generalTypeName + ".Range" }),
							new RadioGroupSelectionFunctions.FunctionDetails(
								"Select" + generalTypeName + "GainPage", 
								new string[2] { "Gain", "Gain View", },
								new string[2] { "Fx" + generalTypeName + ".GainView", "FXBayFPPage." + generalTypeName + ".Gain" })
						}, LedColourType.DynamicsBookmarkSelectUnvaryingColour);

						// Range(5, 10) yields strips 5 through 14 for the Band section, and
						// Range(5, 2) yields strips 5 and 6, used in turn for the Threshold, Range
						// and Gain sections.
						int[] bandIndexes = Enumerable.ToArray(Enumerable.Range(5, 10));
						int[] oneAndBandCountIndexes = Enumerable.ToArray(Enumerable.Range(5, 2));
						// Group names and level names are built as two parallel arrays of 17
						// entries: 1 BandView, then 10 Band strips, then 2 each for Threshold,
						// Range and Gain. Position k of one array pairs with position k of the
						// other. For example, entry 2 is "FXBayFPPage.<type>.Band" with "Strip6".
						// Every per-band page array below must follow the same 17-entry order.
						new RadioGroupSelectionFunctions(AssignerRegularity.Layer4, gId.Regular, 0, Enumerable.ToArray(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(new string[] { "Fx" + generalTypeName + ".BandView" },
						                                                                                 bandIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".Band")), 
						                                                                                 oneAndBandCountIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".Threshold")), 
						                                                                                 oneAndBandCountIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".Range")), 
						                                                                                 oneAndBandCountIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".Gain"))),
						                                             Enumerable.ToArray(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(new string[] { "Band" }, 
						                                                                                  bandIndexes.Select(strip => "Strip" + strip.ToString())),
						                                                                                  oneAndBandCountIndexes.Select(strip => "Strip" + strip.ToString())), 
						                                                                                  oneAndBandCountIndexes.Select(strip => "Strip" + strip.ToString())),
						                                                                                  oneAndBandCountIndexes.Select(strip => "Strip" + strip.ToString()))),
						                                             functionGroups, 
						                                             Enumerable.ToArray(Enumerable.Range(1, bandCount).Select(band => new RadioGroupSelectionFunctions.FunctionDetails(
						                                                 "Select" + generalTypeName + "Band" + band.ToString(),
						                                                 new string[3] { band.ToString(), "B" + band.ToString(), "Band " + band.ToString() },
						                                                 Enumerable.ToArray(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(new string[] { "Fx" + generalTypeName + ".BandView." + band.ToString() },
						                                                     bandIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".Band." + strip.ToString() + ".Band" + band.ToString())),
						                                                     oneAndBandCountIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".NonBand." + strip.ToString() + ".Band" + band.ToString())),
						                                                     oneAndBandCountIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".NonBand." + strip.ToString() + ".Band" + band.ToString())),
						                                                     oneAndBandCountIndexes.Select(strip => "FXBayFPPage." + generalTypeName + ".NonBand." + strip.ToString() + ".Band" + band.ToString()))),
						                                                 null, bandColours[band - 1]))),
						                                             LedColourType.BookmarkSelectUnvaryingColour);
						// The cycle switch steps through the per-band selectors by name. These
						// NetworkFunctionIds must rebuild exactly the "Select<type>Band<n>" names,
						// Layer4, gId.Regular and index 0 used by the per-band radio group above.
						new CycleSwitchesFunction("Select" + generalTypeName + "Bands.Cycle", AssignerRegularity.Layer4, gId.Regular, 0, bands, Enumerable.ToArray((Enumerable.Range(1, bandCount).Select(band => new NetworkFunctionId("Select" + generalTypeName + "Band" + band.ToString(), AssignerRegularity.Layer4, gId.Regular, 0)))), LedColourType.DynamicsBookmarkSelectUnvaryingColour);
					}
				}
			}
		}

		/// <summary>
		/// Three fixed graphic EQ pages, "GEQ 1" to "GEQ 3", in one radio group per Layer4
		/// specifier under the single "GraphicEQPage" level.
		/// </summary>
		private void BuildGraphicEqSelectionFunctions() {
			foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
				new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[1] { "FXBayFPSection.GraphicEQ" }, new string[1] { "GraphicEQPage" }, new FunctionGroupSpecifier[] { gId }, new RadioGroupSelectionFunctions.FunctionDetails[] { new RadioGroupSelectionFunctions.FunctionDetails("SelectGraphicEQ1", new string[1] { "GEQ 1" }, new string[1] { "FXBayFPPage.GraphicEQ.1" }), new RadioGroupSelectionFunctions.FunctionDetails("SelectGraphicEQ2", new string[1] { "GEQ 2" }, new string[1] { "FXBayFPPage.GraphicEQ.2" }), new RadioGroupSelectionFunctions.FunctionDetails("SelectGraphicEQ3", new string[1] { "GEQ 3" }, new string[1] { "FXBayFPPage.GraphicEQ.3" }) }, LedColourType.EqBookmarkSelectUnvaryingColour);
			}
		}

		/// <summary>
		/// For each MEQ rack type and specifier, builds a three-page radio group. The function
		/// names and pages use the type name from GetMeqTypeName, while the legends stay "MEQ 1" to
		/// "MEQ 3" whatever the type.
		/// </summary>
		private void BuildMeqSelectionFunctions() {
			foreach (EffectsRackType rackType in EffectsGroups.MeqEffectsRackTypes) {
				foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
					string generalTypeName = EffectsGroups.GetMeqTypeName(rackType);
					new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[1] { "FXBayFPSection." + generalTypeName }, new string[1] { generalTypeName + "Page" }, new FunctionGroupSpecifier[] { gId }, new RadioGroupSelectionFunctions.FunctionDetails[] { new RadioGroupSelectionFunctions.FunctionDetails("Select" + generalTypeName + "1", new string[1] { "MEQ 1" }, new string[1] { "FXBayFPPage." + generalTypeName + ".1" }), new RadioGroupSelectionFunctions.FunctionDetails("Select" + generalTypeName + "2", new string[1] { "MEQ 2" }, new string[1] { "FXBayFPPage." + generalTypeName + ".2" }), new RadioGroupSelectionFunctions.FunctionDetails("Select" + generalTypeName + "3", new string[1] { "MEQ 3" }, new string[1] { "FXBayFPPage." + generalTypeName + ".3" }) }, LedColourType.EqBookmarkSelectUnvaryingColour);
				}
			}
		}

		/// <summary>
		/// Low, Mid and High map to pages 1 to 3 and to MultiBandCompPageNames[0] to [2]. Each
		/// detail lists its three pages in the same order as the three group names and levels:
		/// PerBandPanel, MBCompPage and Level1.
		/// </summary>
		private void BuildMultiBandCompSelectionFunctions() {
			foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
				new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[3] { "FxMultiBandCompFunctions.Panel", "FXBayFPSection.MultiBandComp", EffectsParamsGroups.GetFunctionGroupName(EffectsRackType.MultiBandCompressor)}, new string[3] { "PerBandPanel", "MBCompPage", "Level1"}, new FunctionGroupSpecifier[] { gId }, new RadioGroupSelectionFunctions.FunctionDetails[3] {
					new RadioGroupSelectionFunctions.FunctionDetails("SelectMultiBandCompBand1", new string[1] { "Low" }, new string[3] { "FxMultiBandCompFunctions.PerBandPanel.1", "FXBayFPPage.MultiBandComp.1", EffectsParamsGroups.GetPageSelectionFunctionGroupName(EffectsRackType.MultiBandCompressor, EffectsGroups.MultiBandCompPageNames[0])}),
					new RadioGroupSelectionFunctions.FunctionDetails("SelectMultiBandCompBand2", new string[1] { "Mid" }, new string[3] { "FxMultiBandCompFunctions.PerBandPanel.2", "FXBayFPPage.MultiBandComp.2", EffectsParamsGroups.GetPageSelectionFunctionGroupName(EffectsRackType.MultiBandCompressor, EffectsGroups.MultiBandCompPageNames[1])}),
					new RadioGroupSelectionFunctions.FunctionDetails("SelectMultiBandCompBand3", new string[1] { "High" }, new string[3] { "FxMultiBandCompFunctions.PerBandPanel.3", "FXBayFPPage.MultiBandComp.3", EffectsParamsGroups.GetPageSelectionFunctionGroupName(EffectsRackType.MultiBandCompressor, EffectsGroups.MultiBandCompPageNames[2])})
				}, LedColourType.DynamicsBookmarkSelectUnvaryingColour);
			}
		}

		/// <summary>
		/// Uses the single-string overloads for group, level and page, and no LED colour is passed,
		/// unlike the other builders here.
		/// </summary>
		private void BuildAmbisonicsDecoderSelectionFunctions() {
			foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
				new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, "FXBayFPSection.AmbisonicsDecoder", "Page", new FunctionGroupSpecifier[] { gId }, new RadioGroupSelectionFunctions.FunctionDetails[2] {
					new RadioGroupSelectionFunctions.FunctionDetails("SelectAmbisonicsDecoderMultiSpeaker", new string[] { "MSkr" }, "FXBayFPPage.AmbisonicsDecoder.MultiSpeaker"),
					new RadioGroupSelectionFunctions.FunctionDetails("SelectAmbisonicsDecoderBinaural", new string[] { "Bin" }, "FXBayFPPage.AmbisonicsDecoder.Binaural")
				});
			}
		}

		/// <summary>
		/// The FFT analyser section is driven on three strips, 5, 11 and 14, all under the same
		/// group name. Each page detail therefore gives three page names and a matching array of
		/// three specifiers.
		/// </summary>
		private void BuildFftAnalyserSelectionFunctions() {
			// A fixed Prefader specifier at 0, 0, paired with "NoFunctionsGroup12" in any strip
			// slot a page leaves unused.
			var fftAnalyserInstance5 = new FunctionGroupSpecifier(AssignerRegularity.Prefader, 0, 0);

			foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
				// On the Line page only strip 11 gets a function group, its ShowMax functions. On
				// the Spec page strip 5 gets Wipe and strip 14 gets UserTime, while strip 11 gets
				// the placeholder. The gId and fftAnalyserInstance5 entries alternate to match.
				new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[3] { "FXBayFPPage.FFTAnalyser", "FXBayFPPage.FFTAnalyser", "FXBayFPPage.FFTAnalyser" }, new string[3] { "Strip5", "Strip11", "Strip14" }, new FunctionGroupSpecifier[] { gId }, new RadioGroupSelectionFunctions.FunctionDetails[2] { new RadioGroupSelectionFunctions.FunctionDetails("SelectFftAnalyserNormalPage", new string[1] { "Line" }, new string[3] { "NoFunctionsGroup12", "FXBayFPStrip.FftAnalyser.11.ShowMax", "NoFunctionsGroup12" }, new FunctionGroupSpecifier[3] { fftAnalyserInstance5, gId, fftAnalyserInstance5 }, LedColourType.BookmarkSelectUnvaryingColour, true), new RadioGroupSelectionFunctions.FunctionDetails("SelectFftAnalyserSpecgramPage", new string[2] { "Spec", "Spectrogram" }, new string[3] { "FXBayFPStrip.FftAnalyser.5.Wipe", "NoFunctionsGroup12", "FXBayFPStrip.FFTAnalyser.14.UserTime" }, new FunctionGroupSpecifier[3] { gId, fftAnalyserInstance5, gId })}, LedColourType.FftAnalyserBookmarkSelectUnvaryingColour);
			}
		}

		/// <summary>
		/// For each matrix mixer rack type and specifier, builds input selection plus a Mutes page,
		/// combined switches that also make the chosen input visible, and a size control that can
		/// disable those switches.
		/// </summary>
		private void BuildMatrixMixerSelectionFunctions() {
			var inputLegends = new FormattedLegendCache(new[] { "Ip{0}", "Input {0}", "Select Input {0}" });
			var muteSet = new string[] { "Mute", "Mutes" };
			var selectionColour = LedColourType.MatrixMixerBookmarkSelectUnvaryingColour;

			// layerSize sets how many input entries are made. Function and page names use the
			// zero-based input, while the legends are given input + 1.
			foreach (EffectsRackType rackType in EffectsGroups.MatrixMixerEffectsRackTypes) {
				int layerSize = EffectsGroups.GetMatrixMixerSize(rackType);
				foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
					var functionGroups = new FunctionGroupSpecifier[] { gId };
					// Input 0 of a rack type becomes "Select<rack>Input0" with page
					// "FXBayFPPage.<rack>.Input0", and GetLegends is called with 1.
					var dataProvidersArray = Enumerable.ToArray(Enumerable.Select(Enumerable.Range(0, layerSize), input => new RadioGroupSelectionFunctions.FunctionDetails("Select" + rackType.ToString() + "Input" + input.ToString(),
					                                                                                                                                                        inputLegends.GetLegends(input + 1),
					                                                                                                                                                        new string[1] { "FXBayFPPage." + rackType.ToString() + ".Input" + input.ToString() },
					                                                                                                                                                        null, selectionColour)));
					var parameterDataProvider = new RadioGroupSelectionFunctions.FunctionDetails("Select" + rackType.ToString() + "Mutes",
					                                muteSet, 
					                                new string[1] { "FXBayFPPage." + rackType.ToString() + ".Mutes" }, 
					                                null, selectionColour);
					// The supervisor radio group lists every input first and Mutes last, so with
					// layerSize 4 it has five entries.
					var supervisorDataProvider = Enumerable.ToArray(Enumerable.Concat(dataProvidersArray, new RadioGroupSelectionFunctions.FunctionDetails[] { parameterDataProvider }));
					new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[1] { "FXBayFPSection." + rackType.ToString() }, new string[1] { "Page" }, functionGroups, supervisorDataProvider, LedColourType.BookmarkSelectUnvaryingColour);
					// One function per input, all sharing the name "<rack>.MakeInputVisible" and
					// told apart only by the index argument, which is the input number rather than
					// gId.Index.
					var makeVisibleFunctions = Enumerable.ToArray(Enumerable.Range(0, layerSize).Select(input => new MakeInputVisibleFunction(rackType.ToString() + ".MakeInputVisible", gId.Regularity, gId.Regular, input)));
					// Each AND switch joins the radio entry for input n, found by its Name under
					// this specifier, with the internal make-visible function for the same n. It
					// relies on dataProvidersArray and makeVisibleFunctions having the same length
					// and order.
					var relatedPageIndications = Enumerable.ToArray(Enumerable.Range(0, layerSize).Select(input => new AndSwitchFunction("Select" + rackType.ToString() + "Input" + input.ToString() + "AndMakeVisible",
					                                                                                                                 gId.Regularity, gId.Regular, gId.Index, 
					                                                                                                                 inputLegends.GetLegends(input + 1), 
					                                                                                                                 (IReadOnlyList<NetworkFunctionId>)new NetworkFunctionId[2] {
					                                                                                                                     new NetworkFunctionId(dataProvidersArray[input].Name, gId.Regularity, gId.Regular, gId.Index),
					                                                                                                                     new NetworkFunctionId(makeVisibleFunctions[input].Id, AssignerFunctionLocation.Internal) },
					                                                                                                                 false, false, LedColourType.BookmarkSelectUnvaryingColour, false, null, new bool[2] { true, false })));
					var autoSizeControl = new EventAssignerControl(rackType.ToString() + ".UsedSize", gId.Regularity, gId.Regular, gId.Index);
					// Wraps every combined input switch in a disableable collection controlled by
					// the "<rack>.UsedSize" event control, with ".Disableable" as the suffix
					// argument.
					new DisableableSwitchCollection(Enumerable.Select(relatedPageIndications, indication => new NetworkFunctionId(indication.Id, AssignerFunctionLocation.Internal)), autoSizeControl, null, ".Disableable");
					// Binds a hardware control group holding the UsedSize control to an effect
					// function group whose single function of the same name lives on the host at
					// Postfader 0, 0.
					Singleton<GroupManager>.Instance.Assign(new ControlGroup(rackType.ToString() + ".UsedSize", gId.Regularity, gId.Regular, gId.Index, AssignerControlLocation.OnAssignerHardware).AddControl(autoSizeControl.Id),
					                                        new EffectFunctionGroup(gId.ToFunctionGroupId(rackType.ToString() + ".UsedSize"), rackType).AddFunction(rackType.ToString() + ".UsedSize", AssignerRegularity.Postfader, 0, 0, AssignerFunctionLocation.Host));
				}
			}
		}

		/// <summary>
		/// For each parametric EQ type, builds an EQ page selector for bands 2 and up, a supervisor
		/// that selects a band or the analyser overlay, an FFT overlay switch, and a section switch
		/// for each band. It is public, but it is also run as the last step of
		/// BuildSelectionFunctions.
		/// </summary>
		public void BuildParametricEqGroupSwappers() {
			foreach (FunctionGroupSpecifier gId in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.Layer4)) {
				foreach (EffectsRackType rackType in EffectsGroups.ParametricEQEffectsRackTypes) {
					string typeName = EffectsGroups.GetParametricEQTypeName(rackType);
					// bandCount must be at least 1. A count of 1 leaves the EQ selector empty, and
					// 0 makes Range(2, -1) throw.
					int bandCount = EffectsGroups.GetParametricEQNumBands(rackType);
					// Range(2, bandCount - 1) gives EQ numbers 2 through bandCount; with 4 bands
					// that is EQ2, EQ3 and EQ4.
					var dataProvidersArray = Enumerable.ToArray(Enumerable.Select(Enumerable.Range(2, bandCount - 1), eq => new RadioGroupSelectionFunctions.FunctionDetails("Select" + typeName + "EQ" + eq.ToString(), new string[1] { "EQ" + eq.ToString() }, new string[1] { EffectsParamsGroups.GetPageSelectionFunctionGroupName(rackType, eq.ToString()) })));
					new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[1] { EffectsParamsGroups.GetFunctionGroupName(rackType) }, new string[1] { "Level1" }, new FunctionGroupSpecifier[] { gId }, (dataProvidersArray), LedColourType.BookmarkSelectUnvaryingColour);

					// Band entries 1 to bandCount come first, then one "Analyser" entry appended
					// last. Each entry names its filter picker, band params and section page,
					// matching the three group names and levels below.
					RadioGroupSelectionFunctions.FunctionDetails[] supervisorDataProvider = Enumerable.ToArray(Enumerable.Append(Enumerable.Select(Enumerable.Range(1, bandCount), band => new RadioGroupSelectionFunctions.FunctionDetails("Select" + typeName + "Band" + band.ToString(), new string[1] { "Band" + band.ToString() }, new string[3] { "FilterPickerFunctions" + typeName + "." + band.ToString(), typeName + "bandParamsFunctions." + band.ToString(), "FXBayFPPage." + typeName + "." + band.ToString() })), new RadioGroupSelectionFunctions.FunctionDetails("Select" + typeName + "MainFFTOverlay", new string[1] { "Analyser" }, new string[3] { "FilterPickerFunctions" + typeName + ".FFTOverlay", typeName + "bandParamsFunctions.FFTOverlay", "FXBayFPPage." + typeName + ".FFTOverlay" })));
					new RadioGroupSelectionFunctions(gId.Regularity, gId.Regular, gId.Index, new string[3] { "Fx" + typeName, "Fx" + typeName, "FXBayFPSection." + typeName }, new string[3] { typeName + "FilterPicker", typeName + "bandParams", "PeqSectionPage" }, new FunctionGroupSpecifier[3] { gId, gId, gId }, supervisorDataProvider, LedColourType.BookmarkSelectUnvaryingColour);

					// The first id must match the appended "Select<type>MainFFTOverlay" entry. The
					// second is the internal function returned for the FFT overlay offset
					// parameter.
					var fftOverlayIndications = new NetworkFunctionId[2] {
						new NetworkFunctionId("Select" + typeName + "MainFFTOverlay", gId.Regularity, gId.Regular, 0),
						new NetworkFunctionId(EffectsParamsGroups.MakeSimpleParamSelectionFunction(gId, rackType, typeName + "FFTOverlayOffset"), AssignerFunctionLocation.Internal)
					};
					new AndSwitchFunction("Select" + typeName + "FFTOverlay", AssignerRegularity.Layer4, gId.Regular, 0, new string[1] { "FFT Ovrl" }, (IReadOnlyList<NetworkFunctionId>)fftOverlayIndications);

					// The first and last bands pair their frequency parameter selection with the
					// band selection, and the bands in between pair the EQ page selection with the
					// band selection. With 4 bands this yields FilterSection1, EqSection2,
					// EqSection3 and FilterSection4, so the EQ4 entry made above gets no section
					// switch.
					for (int i = 1; i <= bandCount; i += 1) {
						if (i == 1 || i == bandCount)
							new AndSwitchFunction("Select" + typeName + "FilterSection" + i.ToString(), AssignerRegularity.Layer4, gId.Regular, 0, new string[1] { "FilterSection " + i.ToString() }, (IReadOnlyList<NetworkFunctionId>)new NetworkFunctionId[2] {
								new NetworkFunctionId(EffectsParamsGroups.MakeSimpleParamSelectionFunction(gId, rackType, typeName + "Freq", i), AssignerFunctionLocation.Internal),
								new NetworkFunctionId("Select" + typeName + "Band" + i.ToString(), AssignerRegularity.Layer4, gId.Regular, 0)
							}, baseColour:LedColourType.EqBookmarkSelectUnvaryingColour);
						else
							new AndSwitchFunction("Select" + typeName + "EqSection" + i.ToString(), AssignerRegularity.Layer4, gId.Regular, 0, new string[1] { "EqSection " + i.ToString() }, (IReadOnlyList<NetworkFunctionId>)new NetworkFunctionId[2] {
								new NetworkFunctionId("Select" + typeName + "EQ" + i.ToString(), AssignerRegularity.Layer4, gId.Regular, 0),
								new NetworkFunctionId("Select" + typeName + "Band" + i.ToString(), AssignerRegularity.Layer4, gId.Regular, 0)
							}, baseColour:LedColourType.EqBookmarkSelectUnvaryingColour);
					}
				}
			}
		}
		#endregion

		#region Private classes
		/// <summary>
		/// Internal function that turns a switch input into LED on or off on its displays.
		/// </summary>
		private class MakeInputVisibleFunction : AssignerFunction
		{
			public MakeInputVisibleFunction(string name, AssignerRegularity assignerType, int assignerId, int index) : base(name, assignerType, assignerId, index, DisplayAs.Resting, null, InputValidity.Open, OutputValidity.Resting, DisplayUnits.Query, LedColourType.BookmarkSelectUnvaryingColour, true) {
			}

			/// <summary>
			/// Only SwitchValueEventArgs with an On or Off value are handled. Any other event type
			/// or switch value is ignored and sends nothing.
			/// </summary>
			protected override void Input(ValueEventArgs e) {
				if (e is SwitchValueEventArgs simpleSwitch)
					switch (simpleSwitch.SwitchValue) {
					case SwitchEventType.On:
						this.SendToDisplays(LedValueEventArgs.On);
						break;
					case SwitchEventType.Off:
						this.SendToDisplays(LedValueEventArgs.Off);
						break;
					}
			}
		}
		#endregion
	}

}
