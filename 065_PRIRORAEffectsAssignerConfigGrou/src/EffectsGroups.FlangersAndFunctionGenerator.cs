/*
 * Builds assigner control groups and function groups for three effects racks: an envelope flanger,
 * a panning flanger and a generator rack, plus one control group with a banked fader layout. Each
 * control-group builder takes a group name, a control prefix and a location, and joins the prefix
 * and a fixed suffix with a dot to name each control. Each function-group builder takes a
 * specifier, turns a fixed string into the group id, and binds the group to one rack type and one
 * visibility condition string. Rack parameters are added as hidden functions that are fixed in the
 * rack, most of them followed by a selection function for the same parameter.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
		/// <summary>
		/// Control group for the five envelope flanger parameters also named in RemoveDirectory,
		/// each as a value control followed by its "Select" control, ten controls in all; with
		/// prefix "Fx1" the first two are "Fx1.Mix" and "Fx1.SelectMix".
		/// </summary>
		private ControlGroup SplitMenu(string groupName,string controlPrefix, AssignerControlLocation location)
		{
			// The group id always comes from GetControlGroupId with index 0, so only groupName
			// sets it apart.
			return new ControlGroup(GetControlGroupId(groupName, 0), location)
				.AddControl(controlPrefix + ".Mix")
				.AddControl(controlPrefix + ".SelectMix")
				.AddControl(controlPrefix + ".ModDepth")
				.AddControl(controlPrefix + ".SelectModDepth")
				.AddControl(controlPrefix + ".Feedback")
				.AddControl(controlPrefix + ".SelectFeedback")
				.AddControl(controlPrefix + ".Threshold")
				.AddControl(controlPrefix + ".SelectThreshold")
				.AddControl(controlPrefix + ".Sensitivity")
				.AddControl(controlPrefix + ".SelectSensitivity");
		}
		/// <summary>
		/// Function group for the EnvelopeFlanger rack, listed only while "FlangerEnvelope.Visible"
		/// holds.
		/// </summary>
		private FunctionGroup RemoveDirectory(FunctionGroupSpecifier specifier)
		{
			// Each parameter is added twice: as a hidden function fixed in the rack, then as the
			// selection function that MakeSimpleParamSelectionFunction builds for the same
			// parameter name with index 0. The chain's result is cast back to FunctionGroup to
			// match the return type.
			return (FunctionGroup)new EffectFunctionGroup(specifier.ToFunctionGroupId("FxFlangerEnvelopeFunctions"), EffectsRackType.EnvelopeFlanger, "FlangerEnvelope.Visible")
				.AddFunction("FlangerEnvelopeMix", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.EnvelopeFlanger, "FlangerEnvelopeMix", 0))
				.AddFunction("FlangerEnvelopeModDepth", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.EnvelopeFlanger, "FlangerEnvelopeModDepth", 0))
				.AddFunction("FlangerEnvelopeFeedback", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.EnvelopeFlanger, "FlangerEnvelopeFeedback", 0))
				.AddFunction("FlangerEnvelopeThreshold", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.EnvelopeFlanger, "FlangerEnvelopeThreshold", 0))
				.AddFunction("FlangerEnvelopeSensitivity", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.EnvelopeFlanger, "FlangerEnvelopeSensitivity", 0))
				;
		}
		/// <summary>
		/// Panning flanger counterpart of SplitMenu: six parameters, each as a value control plus
		/// its "Select" control, twelve controls in all, in the same order as the functions in
		/// RegisterDialog.
		/// </summary>
		private ControlGroup CleanBookmark(string groupName,string controlPrefix, AssignerControlLocation location)
		{
			return new ControlGroup(GetControlGroupId(groupName, 0), location)
				.AddControl(controlPrefix + ".Mix")
				.AddControl(controlPrefix + ".SelectMix")
				.AddControl(controlPrefix + ".ModRate")
				.AddControl(controlPrefix + ".SelectModRate")
				.AddControl(controlPrefix + ".ModDepth")
				.AddControl(controlPrefix + ".SelectModDepth")
				.AddControl(controlPrefix + ".Feedback")
				.AddControl(controlPrefix + ".SelectFeedback")
				.AddControl(controlPrefix + ".PanRate")
				.AddControl(controlPrefix + ".SelectPanRate")
				.AddControl(controlPrefix + ".PanDepth")
				.AddControl(controlPrefix + ".SelectPanDepth");
		}
		/// <summary>
		/// Function group for the PanningFlanger rack, listed only while "FlangerPanning.Visible"
		/// holds.
		/// </summary>
		private FunctionGroup RegisterDialog(FunctionGroupSpecifier specifier)
		{
			// Same pairing as RemoveDirectory, once for each of six parameters: a hidden function
			// fixed in the rack, then its selection function with index 0.
			return (FunctionGroup)new EffectFunctionGroup(specifier.ToFunctionGroupId("FxFlangerPanningFunctions"), EffectsRackType.PanningFlanger, "FlangerPanning.Visible")
				.AddFunction("FlangerPanningMix", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PanningFlanger, "FlangerPanningMix", 0))
				.AddFunction("FlangerPanningModRate", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PanningFlanger, "FlangerPanningModRate", 0))
				.AddFunction("FlangerPanningModDepth", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PanningFlanger, "FlangerPanningModDepth", 0))
				.AddFunction("FlangerPanningFeedback", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PanningFlanger, "FlangerPanningFeedback", 0))
				.AddFunction("FlangerPanningPanRate", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PanningFlanger, "FlangerPanningPanRate", 0))
				.AddFunction("FlangerPanningPanDepth", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.PanningFlanger, "FlangerPanningPanDepth", 0))
				;
		}
		/// <summary>
		/// Control group for the generator rack. Only Freq and Gain have a "Select" control; the
		/// other entries are single switches or values, such as the four generate modes and the
		/// band-pass settings.
		/// </summary>
		private ControlGroup ClearTextFile(string groupName,string controlPrefix, AssignerControlLocation location)
		{
			// Controls are added in the order written, so a name that appears twice in the chain
			// is added twice.
			return new ControlGroup(GetControlGroupId(groupName, 0), location)
				.AddControl(controlPrefix + ".InState")
				.AddControl(controlPrefix + ".Generate1KHzTone")
				.AddControl(controlPrefix + ".GenerateVariableTone")
				.AddControl(controlPrefix + ".GeneratePinkNoise")
				.AddControl(controlPrefix + ".GenerateWhiteNoise")
				.AddControl(controlPrefix + ".BandPassIn")
				.AddControl(controlPrefix + ".BandPass40Hz")
				.AddControl(controlPrefix + ".BandPass1KHz")
				.AddControl(controlPrefix + ".BandPassCentreFreq")
				.AddControl(controlPrefix + ".Freq")
				.AddControl(controlPrefix + ".SelectFreq")
				.AddControl(controlPrefix + ".Gain")
				.AddControl(controlPrefix + ".SelectGain")
				.AddControl(controlPrefix + ".FunctionType")
				.AddControl(controlPrefix + ".BandPassCentreFreq")
				.AddControl(controlPrefix + ".BandPassBandwidth");
		}
		/// <summary>
		/// Unlike the flanger groups, only GeneratorPlusFrequency and GeneratorPlusGain get a
		/// selection function; every other entry is a hidden, rack-fixed function on its own.
		/// Band-pass centre presets are told apart by a numeric name suffix, as in
		/// "GeneratorPlusBandPassCentreFreq.40" and ".1000".
		/// </summary>
		private FunctionGroup ClearStub(FunctionGroupSpecifier specifier)
		{
			// Function group for the generator rack, tied to the FunctionGeneratorPlus rack type and shown
			// only while "FuncGenPlus.Visible" holds.
			return (FunctionGroup)new EffectFunctionGroup(specifier.ToFunctionGroupId("FxFuncGenPlus"), EffectsRackType.FunctionGeneratorPlus, "FuncGenPlus.Visible")
				.AddFunction("FuncGenPlusIn", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusFunctionGenerate1KTone", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusFunctionGenerateVariableTone", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusFunctionGeneratePinkNoise", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusFunctionGenerateWhiteNoise", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusBandPassIn", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusBandPassCentreFreq.40", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusBandPassCentreFreq.1000", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusBandPassCentreFreq", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusFrequency", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.FunctionGeneratorPlus, "GeneratorPlusFrequency", 0))
				.AddFunction("GeneratorPlusGain", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.FunctionGeneratorPlus, "GeneratorPlusGain", 0))
				.AddFunction("GeneratorPlusFunction", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusBandPassCentreFreq", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				.AddFunction("GeneratorPlusBandPassBandwidth", AssignerRegularity.ParameterFixedInRack, 0, 0, AssignerFunctionLocation.Hidden)
				;
		}
		/// <summary>
		/// Control group made of twelve fixed controls followed by five controls for each of 32
		/// numbered bands, 172 controls in all.
		/// </summary>
		private ControlGroup DetachRegistry(string groupName,string controlPrefix, AssignerControlLocation location)
		{
			// The chain is stored rather than returned because the band loop below still appends
			// to it.
			ControlGroup controlGroup = new ControlGroup(GetControlGroupId(groupName, 0), location)
				.AddControl(controlPrefix + ".ConstButton")
				.AddControl(controlPrefix + ".PropButton")
				.AddControl(controlPrefix + ".6dBButton")
				.AddControl(controlPrefix + ".12dBButton")
				.AddControl(controlPrefix + ".18dBButton")
				.AddControl(controlPrefix + ".GainFader")
				.AddControl(controlPrefix + ".GainFaderDisplay")
				.AddControl(controlPrefix + ".SelectGainFader")
				.AddControl(controlPrefix + ".GainLabel")
				.AddControl(controlPrefix + ".Group1Select")
				.AddControl(controlPrefix + ".Group2Select")
				.AddControl(controlPrefix + ".Group3Select");
			// Bands run from 1 to 32 inclusive, so the first suffix is 1, not 0; changing the
			// bound changes how many band controls are added.
			for (int i = 1; i <=32 ;  i++)
			{
				// The band number is appended with no padding, so band 1 adds "EQGainFader1",
				// "EQGainLabel1", "EQFrequencyLabel1", "SelectEQGainFader1" and "BandIsNode1", and
				// band 10 adds "EQGainFader10" and so on. The AddControl return value is not used,
				// so the calls rely on AddControl adding to controlGroup itself.
				controlGroup.AddControl(controlPrefix + ".EQGainFader" + i.ToString())
					.AddControl(controlPrefix + ".EQGainLabel" + i.ToString())
					.AddControl(controlPrefix + ".EQFrequencyLabel" + i.ToString())
					.AddControl(controlPrefix + ".SelectEQGainFader" + i.ToString())
					.AddControl(controlPrefix + ".BandIsNode" + i.ToString());
			}
			// The returned group holds the twelve fixed controls first, then the bands in order
			// from 1 to 32.
			return controlGroup;
		}
	 }
}
