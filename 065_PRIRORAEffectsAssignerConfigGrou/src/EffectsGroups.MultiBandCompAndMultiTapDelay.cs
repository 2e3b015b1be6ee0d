/*
 * Builds the assigner layout for a multiband compressor and a multi-tap delay effect as nested
 * groups. ExitView and DeployCondition build ControlGroup trees of control URLs under one base
 * URL. Each nested group gets its id from GetControlGroupId on the caption plus a suffix.
 * RebuildToolbar builds an EffectFunctionGroup tree for the compressor in a similar shape: top
 * functions, one group per band button, and a panel group with meters and per-band parameters. The
 * paged selection functions are created once and reused in every band group.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using static System.FormattableString;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
	public partial class EffectsGroups : GroupBuilder
	{
		#region MultiBand
		/// <summary>
		/// Nesting order is: six top controls on the root, then three button groups, then the panel
		/// group with the per-band group inside it. With captionSet "Fx", the group ids come from
		/// "Fx", "Fx.LowButton" (the button suffix brings its own dot), "FxPanel" and
		/// "FxPerBandPanel", each at index 0.
		/// </summary>
		ControlGroup ExitView(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
		{
			var groupId = GetControlGroupId(captionSet, 0);

			// Params of the current FxMultiBand group
			var paramsGroup = new ControlGroup(groupId, generatorID);

			// Add top panel
			paramsGroup.AddControl($"{urlInitialized}.UseExternalKey");
			paramsGroup.AddControl($"{urlInitialized}.ScSolo");
			paramsGroup.AddControl($"{urlInitialized}.SoloSource0");
			paramsGroup.AddControl($"{urlInitialized}.SoloSource1");
			paramsGroup.AddControl($"{urlInitialized}.SoloSource2");
			paramsGroup.AddControl($"{urlInitialized}.SoloSource3");

			// Add the control buttons
			foreach (var button in new[] { ".LowButton", ".MidButton", ".HighButton" })
			{
				// With urlInitialized "Rack.MBC" this gives "Rack.MBC.LowButton", so the first
				// control below is "Rack.MBC.LowButton.PressButton".
				var controlUrl = urlInitialized + button;
				var buttonGroup = new ControlGroup(GetControlGroupId($"{captionSet}{button}", 0), generatorID);

				buttonGroup.AddControl($"{controlUrl}.PressButton");
				buttonGroup.AddControl($"{controlUrl}.PressHoldButton");
				buttonGroup.AddControl($"{controlUrl}.StatusLed");

				// Button groups are added after the top controls, so they follow them in the root
				// group's order.
				paramsGroup.AddControlGroup(buttonGroup);
			}

			// Add the top panel
			var panelGroup = new ControlGroup(GetControlGroupId($"{captionSet}Panel", 0), generatorID);

			// Compressor outputs
			panelGroup.AddControl($"{urlInitialized}.CompMeterLow");
			panelGroup.AddControl($"{urlInitialized}.CompMeterMid");
			panelGroup.AddControl($"{urlInitialized}.CompMeterHigh");

			// The per-band group is nested inside the panel group, not directly under the root.
			// Each value control is followed by its Select control, giving nine pairs and 18
			// controls.
			var legacyGroup = new ControlGroup(GetControlGroupId($"{captionSet}PerBandPanel", 0), generatorID);

			// Per-band params
			legacyGroup.AddControl($"{urlInitialized}.LowFreq");
			legacyGroup.AddControl($"{urlInitialized}.SelectLowFreq");
			legacyGroup.AddControl($"{urlInitialized}.HighFreq");
			legacyGroup.AddControl($"{urlInitialized}.SelectHighFreq");
			legacyGroup.AddControl($"{urlInitialized}.Threshold");
			legacyGroup.AddControl($"{urlInitialized}.SelectThreshold");
			legacyGroup.AddControl($"{urlInitialized}.Ratio");
			legacyGroup.AddControl($"{urlInitialized}.SelectRatio");
			legacyGroup.AddControl($"{urlInitialized}.Attack"); 
			legacyGroup.AddControl($"{urlInitialized}.SelectAttack");
			legacyGroup.AddControl($"{urlInitialized}.Release");
			legacyGroup.AddControl($"{urlInitialized}.SelectRelease");
			legacyGroup.AddControl($"{urlInitialized}.Knee");
			legacyGroup.AddControl($"{urlInitialized}.SelectKnee");
			legacyGroup.AddControl($"{urlInitialized}.MaxGR");
			legacyGroup.AddControl($"{urlInitialized}.SelectMaxGR");
			legacyGroup.AddControl($"{urlInitialized}.MakeUp");
			legacyGroup.AddControl($"{urlInitialized}.SelectMakeUp");
			panelGroup.AddControlGroup(legacyGroup);

			// The per-band group has already been added to panelGroup here, so the whole panel
			// subtree is attached to the root in one step.
			paramsGroup.AddControlGroup(panelGroup);
			return paramsGroup;
		}

		/// <summary>
		/// Returns the root function group for the compressor. Its visibility is tied to
		/// "MultiBandComp.Visible", and it has six top functions, all with regular 0 and index 0.
		/// </summary>
		private FunctionGroup RebuildToolbar(FunctionGroupSpecifier captionSet)
		{
			var root = new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxMultiBandCompFunctions"), EffectsRackType.MultiBandCompressor, "MultiBandComp.Visible")
				.AddFunction("MultiBandCompUseExternalKey", AssignerRegularity.FunctionId, 0, 0)
				.AddFunction("MultiBandCompScSolo", AssignerRegularity.FunctionId, 0, 0)
				.AddFunction("MultiBandCompSoloSource.PreFilter", AssignerRegularity.FunctionId, 0, 0)
				.AddFunction("MultiBandCompSoloSource.Low", AssignerRegularity.FunctionId, 0, 0)
				.AddFunction("MultiBandCompSoloSource.Mid", AssignerRegularity.FunctionId, 0, 0)
				.AddFunction("MultiBandCompSoloSource.High", AssignerRegularity.FunctionId, 0, 0);

			// Buttons are numbered 1 to 3 in the group id. The reset function needs a zero-based
			// band, so it uses buttonIdx - 1; for example, button 2 resets index 1.
			for (var buttonIdx = 1; buttonIdx <= 3; buttonIdx++)
			{
				// The select function takes its regularity, regular and index from captionSet and
				// is marked Local, unlike the reset function, which is marked Function.
				var selectBand = new NetworkFunctionId($"SelectMultiBandCompBand{buttonIdx}",
					captionSet.Regularity, captionSet.Regular, captionSet.Index, AssignerFunctionLocation.Local);

				var group2 = new EffectFunctionGroup(captionSet.ToFunctionGroupId($"MultiBandCompFunctions.Button.{buttonIdx}"),
					EffectsRackType.MultiBandCompressor);

				// The same select function is added before and after the reset, giving three
				// entries per button group. That equals the three controls each button group gets
				// in ExitView.
				group2.AddFunction(selectBand)
					.AddFunction("MultiBandCompResetBand", regularity: AssignerRegularity.FunctionId, regular: 0,
						index: buttonIdx - 1, location: AssignerFunctionLocation.Function)
					.AddFunction(selectBand);

				root.AddFunctionGroup(group2);
			}

			var group10 = new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxMultiBandCompFunctions.Panel"), EffectsRackType.MultiBandCompressor);
			root.AddFunctionGroup(group10);

			// One meter function per band, at indexes 0, 1 and 2. There are also three CompMeter
			// controls in ExitView.
			group10.AddFunction("MultiBandCompMeter", AssignerRegularity.FunctionId, 0, 0)
				.AddFunction("MultiBandCompMeter", AssignerRegularity.FunctionId, 0, 1)
				.AddFunction("MultiBandCompMeter", AssignerRegularity.FunctionId, 0, 2);

			// Every page here points to function index 0, so the low and high frequency selections
			// ignore the page. This matches the per-band groups, which use index 0 for both
			// frequencies in every band.
			var pagesParams0 = new[]
				{
					new EffectsParamsGroups.PageDetails { Name = MultiBandCompPageNames[0], FunctionIndex = 0 },
					new EffectsParamsGroups.PageDetails { Name = MultiBandCompPageNames[1], FunctionIndex = 0 },
					new EffectsParamsGroups.PageDetails { Name = MultiBandCompPageNames[2], FunctionIndex = 0 },
				};

			var lowFreqSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompLowFreq", pagesParams0);
			var highFreqSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompHighFreq", pagesParams0);

			// Page i maps to function index i, so these selections follow the band shown on the
			// page.
			var pagesParams1 = new[]
			{
				new EffectsParamsGroups.PageDetails { Name = MultiBandCompPageNames[0], FunctionIndex = 0 },
				new EffectsParamsGroups.PageDetails { Name = MultiBandCompPageNames[1], FunctionIndex = 1 },
				new EffectsParamsGroups.PageDetails { Name = MultiBandCompPageNames[2], FunctionIndex = 2 },
			};

			// Each selection function is built once here, and the same object is added to all
			// three band groups below.
			var thresholdSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompThreshold", pagesParams1);
			var ratioSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompRatio", pagesParams1);
			var attackSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompAttack", pagesParams1);
			var releaseSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompRelease", pagesParams1);
			var kneeSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompKnee", pagesParams1);
			var maxGrSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompMaxGR", pagesParams1);
			var makeUpGainSelect = EffectsParamsGroups.MakePagedParamSelectionFunction(captionSet, EffectsRackType.MultiBandCompressor, "MultiBandCompMakeUp", pagesParams1);

			// A group is built for each of bands 1 to 3, but only the band 1 group is added to
			// group10, under the name "PerBandPanel".
			for (var bandIdx = 1; bandIdx <= 3; bandIdx++)
			{
				var group1 = new EffectFunctionGroup(captionSet.ToFunctionGroupId($"FxMultiBandCompFunctions.PerBandPanel.{bandIdx}"), EffectsRackType.MultiBandCompressor);
				if(bandIdx == 1)
				{
					group10.AddFunctionGroup(group1, "PerBandPanel");
				}
				// Converts the 1-based band to the function index; band 3 gives index 2 for
				// threshold, ratio, attack, release, knee, max GR and make-up.
				var bandIdxZero = bandIdx - 1;

				// Each value function is followed by its selection, giving 18 entries in the same
				// order as the 18 controls in ExitView's per-band group.
				group1
					.AddFunction("MultiBandCompLowFreq", AssignerRegularity.FunctionId, 0, 0)
					.AddFunction(lowFreqSelect)
					.AddFunction("MultiBandCompHighFreq", AssignerRegularity.FunctionId, 0, 0)
					.AddFunction(highFreqSelect)
					.AddFunction("MultiBandCompThreshold", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(thresholdSelect)
					.AddFunction("MultiBandCompRatio", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(ratioSelect)
					.AddFunction("MultiBandCompAttack", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(attackSelect)
					.AddFunction("MultiBandCompRelease", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(releaseSelect)
					.AddFunction("MultiBandCompKnee", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(kneeSelect)
					.AddFunction("MultiBandCompMaxGR", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(maxGrSelect)
					.AddFunction("MultiBandCompMakeUp", AssignerRegularity.FunctionId, 0, bandIdxZero)
					.AddFunction(makeUpGainSelect);

			}

			return root;
		}

		/// <summary>
		/// Gives "T" followed by the number; for example, 3 gives "T3". That is the same prefix
		/// DeployCondition puts before "Button" in tap control URLs.
		/// </summary>
		public static string GetMultiTapDelayPageName(int tapNum)
		{
			return "T" + tapNum;
		}

		/// <summary>
		/// The tap count comes from the rack type: 6, 4 or 2. The root group takes its location
		/// from rootManager, and generatorID is used only to choose the count.
		/// </summary>
		private ControlGroup DeployCondition(string captionSet, string urlInitialized, EffectsRackType generatorID, AssignerControlLocation rootManager)
		{
			int numTaps = 0;
			switch (generatorID)
			{
				case EffectsRackType.SixTapMultiTapDelay:
					numTaps = 6;
					break;

				case EffectsRackType.FourTapMultiTapDelay:
					numTaps = 4;
					break;

				case EffectsRackType.TwoTapMultiTapDelay:
					numTaps = 2;
					break;

				// After the assert, numTaps stays 0. If execution continues, no tap controls are
				// added, but the panel group is still built and returned.
				default:
					PriroraAssert.Assert(false, "Unknown type of Multi Tap Delay");
					break;
			}

			var paramsGroup = new ControlGroup(GetControlGroupId(captionSet, 0), rootManager);

			// Add controls for the tap buttons, in rack order
			for (var tapOrdinal = 1; tapOrdinal <= numTaps; tapOrdinal++)
			{
				// For tap 2 under "Rack.MTD", this gives "Rack.MTD.T2Button". Each tap adds three
				// controls, so a six-tap delay adds 18 controls in rack order.
				var controlUrl = urlInitialized + $".T{tapOrdinal}Button";

				paramsGroup.AddControl(controlUrl + ".PressButton");
				paramsGroup.AddControl(controlUrl + ".PressHoldButton");
				paramsGroup.AddControl(controlUrl + ".StatusLed");
			}

			// Top panel Gui
			var panelGroup = new ControlGroup(GetControlGroupId($"{captionSet}Panel", 0), rootManager);

			// Tempo controls come first, then value and Select pairs for mix, gain, delay and
			// feedback. Next come four filter type controls, then value and Select pairs for
			// filter frequency and modulation.
			panelGroup.AddControl($"{urlInitialized}.TempoLink.PressHoldButton");
			panelGroup.AddControl($"{urlInitialized}.DelayTimeTempo");
			panelGroup.AddControl($"{urlInitialized}.BPM");
			panelGroup.AddControl($"{urlInitialized}.NoteValue");
			panelGroup.AddControl($"{urlInitialized}.Mix");
			panelGroup.AddControl($"{urlInitialized}.SelectMix");
			panelGroup.AddControl($"{urlInitialized}.Gain");
			panelGroup.AddControl($"{urlInitialized}.SelectGain");
			panelGroup.AddControl($"{urlInitialized}.Delay");
			panelGroup.AddControl($"{urlInitialized}.SelectDelay");
			panelGroup.AddControl($"{urlInitialized}.Feedback");
			panelGroup.AddControl($"{urlInitialized}.SelectFeedback");
			panelGroup.AddControl($"{urlInitialized}.FilterTypeOff");
			panelGroup.AddControl($"{urlInitialized}.FilterTypeLowPass");
			panelGroup.AddControl($"{urlInitialized}.FilterTypeHighPass");
			panelGroup.AddControl($"{urlInitialized}.FilterTypeBandPass");
			panelGroup.AddControl($"{urlInitialized}.FilterFrequency");
			panelGroup.AddControl($"{urlInitialized}.SelectFilterFrequency");
			panelGroup.AddControl($"{urlInitialized}.ModRate");
			panelGroup.AddControl($"{urlInitialized}.SelectModRate");
			panelGroup.AddControl($"{urlInitialized}.ModDepth");
			panelGroup.AddControl($"{urlInitialized}.SelectModDepth");

			// The panel group comes after all tap controls in the root group, so tap buttons keep
			// the leading positions.
			paramsGroup.AddControlGroup(panelGroup);
			return paramsGroup;
		}
		#endregion
	}
}
