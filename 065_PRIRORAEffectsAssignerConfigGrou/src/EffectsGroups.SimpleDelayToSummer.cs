/*
 * Builds the assigner groups for several effects racks as pairs of methods: one turns a prefix
 * into an ordered list of control names, and the other lists the effect functions for the same
 * rack. Each control group gets its id from GetControlGroupId with the group name and index 0.
 * Each function group is an EffectFunctionGroup keyed by the specifier's ToFunctionGroupId, tagged
 * with a rack type and, in most cases, a visibility key. In every pair the two lists have the same
 * length, so anyone who adds, removes or reorders an entry on one side must do the same on the
 * other.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders {
	public partial class EffectsGroups : GroupBuilder {
		/// <summary>
		/// Produces 21 entries, the same count as SplitReference. The three dummy controls fill
		/// positions 15 to 17. That puts TempoLink, DelayTimeTempo, BPM and NoteValue at positions
		/// 18 to 21, which line up with the fourth TempoLink, both DelayTime entries and NoteValue
		/// in the function list.
		/// </summary>
		private ControlGroup GenerateDevice(string groupName, string prefix, AssignerControlLocation location) => new ControlGroup(GetControlGroupId(groupName, 0), location)
			.AddControl($"{prefix}.Mix")
			.AddControl($"{prefix}.SelectMix")
			.AddControl($"{prefix}.DelayTime")
			.AddControl($"{prefix}.SelectDelayTime")
			.AddControl($"{prefix}.Feedback")
			.AddControl($"{prefix}.SelectFeedback")
			.AddControl($"{prefix}.LowPass")
			.AddControl($"{prefix}.SelectLowPass")
			.AddControl($"{prefix}.HighPass")
			.AddControl($"{prefix}.SelectHighPass")
			.AddControl($"{prefix}.ModRate")
			.AddControl($"{prefix}.SelectModRate")
			.AddControl($"{prefix}.ModDepth")
			.AddControl($"{prefix}.SelectModDepth")
			.AddDummyControl()
			.AddDummyControl()
			.AddDummyControl()
			.AddControl($"{prefix}.TempoLink")
			.AddControl($"{prefix}.DelayTimeTempo")
			.AddControl($"{prefix}.BPM")
			.AddControl($"{prefix}.NoteValue");

		/// <summary>
		/// Builds every id and name from the rack type's name. For a rack type named X, the group
		/// id comes from "FxXFunctions", the visibility key is "X.Visible", and the functions are
		/// "XMix", "XDspDelayTime" and so on. Each of the seven continuous parameters is followed
		/// by its selection function from EffectsParamsGroups. The repeated TempoLink and DelayTime
		/// entries keep the total at 21, to match GenerateDevice.
		/// </summary>
		private FunctionGroup SplitReference(FunctionGroupSpecifier specifier, EffectsRackType rackType) => new EffectFunctionGroup(specifier.ToFunctionGroupId($"Fx{rackType}Functions"), rackType, $"{rackType}.Visible")
			.AddFunction($"{rackType}Mix", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}Mix"))
			.AddFunction($"{rackType}DspDelayTime", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}DspDelayTime"))
			.AddFunction($"{rackType}Feedback", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}Feedback"))
			.AddFunction($"{rackType}LowPass", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}LowPass"))
			.AddFunction($"{rackType}HighPass", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}HighPass"))
			.AddFunction($"{rackType}ModRate", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}ModRate"))
			.AddFunction($"{rackType}ModDepth", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, $"{rackType}ModDepth"))
			.AddFunction($"{rackType}TempoLink", AssignerRegularity.ContinuousAbsolute)
			.AddFunction($"{rackType}TempoLink", AssignerRegularity.ContinuousAbsolute)
			.AddFunction($"{rackType}TempoLink", AssignerRegularity.ContinuousAbsolute)
			.AddFunction($"{rackType}TempoLink", AssignerRegularity.ContinuousAbsolute)
			.AddFunction($"{rackType}DelayTime", AssignerRegularity.ContinuousAbsolute)
			.AddFunction($"{rackType}DelayTime", AssignerRegularity.ContinuousAbsolute)
			.AddFunction($"{rackType}NoteValue", AssignerRegularity.ContinuousAbsolute);

		/// <summary>
		/// Seven controls: two ident-type choices, the align level as a value and as a string, two
		/// gain options and the generate trigger. They pair with the seven functions in
		/// UncheckTextFile.
		/// </summary>
		private ControlGroup ChangeConfig(string groupName, string prefix, AssignerControlLocation location) => new ControlGroup(GetControlGroupId(groupName, 0), location)
			.AddControl($"{prefix}.IdentType.GLITS")
			.AddControl($"{prefix}.IdentType.EBU")
			.AddControl($"{prefix}.AlignLevel.Value")
			.AddControl($"{prefix}.AlignLevel.String")
			.AddControl($"{prefix}.GainOption.MS")
			.AddControl($"{prefix}.GainOption.PMS")
			.AddControl($"{prefix}.Generate");

		/// <summary>
		/// The rack type, group id and visibility key are fixed here, not taken from a parameter.
		/// "StereoIdentGeneratorAlignLevel" is added twice so that the AlignLevel.Value and
		/// AlignLevel.String controls each have an entry, which keeps the count at seven.
		/// </summary>
		private FunctionGroup UncheckTextFile(FunctionGroupSpecifier specifier) => new EffectFunctionGroup(specifier.ToFunctionGroupId("FxStereoIdentGenerator"), EffectsRackType.StereoIdentGenerator, "StereoIdentGenerator.Visible")
			.AddFunction("StereoIdentGeneratorIdentType.GLITS", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("StereoIdentGeneratorIdentType.EBU", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("StereoIdentGeneratorAlignLevel", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("StereoIdentGeneratorAlignLevel", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("StereoIdentGeneratorGainOption.MS", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("StereoIdentGeneratorGainOption.PMS", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("StereoIdentGeneratorGenerate", AssignerRegularity.ContinuousAbsolute);

		/// <summary>
		/// Seventeen controls. The four level controls are each followed by a select control, then
		/// come two meters, the talkback dim and its select control, and five switch-like controls.
		/// This layout matches the 17 entries of ExtractProcess.
		/// </summary>
		private ControlGroup NavigateDrive(string groupName, string prefix, AssignerControlLocation location) => new ControlGroup(GetControlGroupId(groupName, 0), location)
			.AddControl($"{prefix}.LeftRightLevel")
			.AddControl($"{prefix}.SelectLeftRightLevel")
			.AddControl($"{prefix}.CenterLevel")
			.AddControl($"{prefix}.SelectCenterLevel")
			.AddControl($"{prefix}.SurroundLevel")
			.AddControl($"{prefix}.SelectSurroundLevel")
			.AddControl($"{prefix}.OutputLevel")
			.AddControl($"{prefix}.SelectOutputLevel")
			.AddControl($"{prefix}.Meter1")
			.AddControl($"{prefix}.Meter2")
			.AddControl($"{prefix}.TbDim")
			.AddControl($"{prefix}.SelectTbDim")
			.AddControl($"{prefix}.TbToOutput")
			.AddControl($"{prefix}.Tone")
			.AddControl($"{prefix}.DefaultFoldDown")
			.AddControl($"{prefix}.AlternateFoldDown")
			.AddControl($"{prefix}.Solo");

		/// <summary>
		/// The rack type is DownMixer2, but the group id and visibility key use "StereoDownMixer",
		/// not the rack type name. The meter function is added twice, and the second time it passes
		/// the extra arguments 0 and 1, so that Meter1 and Meter2 each have an entry. Only the four
		/// trims or levels and the talkback dim get selection functions, which gives 8 + 2 + 2 + 5
		/// = 17 entries.
		/// </summary>
		private FunctionGroup ExtractProcess(FunctionGroupSpecifier specifier) => new EffectFunctionGroup(specifier.ToFunctionGroupId($"FxStereoDownMixer"), EffectsRackType.DownMixer2, "StereoDownMixer.Visible")
			.AddFunction("DownMixerStereoFrontTrim", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer2, $"DownMixerStereoFrontTrim"))
			.AddFunction("DownMixerStereoCentreTrim", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer2, $"DownMixerStereoCentreTrim"))
			.AddFunction("DownMixerStereoSurroundTrim", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer2, $"DownMixerStereoSurroundTrim"))
			.AddFunction("DownMixerStereoOutputLevel", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer2, $"DownMixerStereoOutputLevel"))
			.AddFunction("DownMixerStereoMeter", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("DownMixerStereoMeter", AssignerRegularity.ContinuousAbsolute, 0, 1)
			.AddFunction("DownMixerStereoTalkbackDim", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DownMixer2, $"DownMixerStereoTalkbackDim"))
			.AddFunction("DownMixerStereoTalkbackEnable", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("DownMixerStereoToneEnable", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("DownMixerStereoDefaultFolddown", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("DownMixerStereoAlternateFolddown", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("DownMixerStereoSoloEnable", AssignerRegularity.ContinuousAbsolute);

		/// <summary>
		/// Six controls. Threshold is listed with its select control, and a separate threshold
		/// marker follows later; they pair with the six functions in ToggleStream.
		/// </summary>
		private ControlGroup RebuildAssistant(string groupName, string prefix, AssignerControlLocation location) => new ControlGroup(GetControlGroupId(groupName, 0), location)
			.AddControl($"{prefix}.Threshold")
			.AddControl($"{prefix}.SelectThreshold")
			.AddControl($"{prefix}.Bypass")
			.AddControl($"{prefix}.Meter")
			.AddControl($"{prefix}.ThresholdMarker")
			.AddControl($"{prefix}.SignalIsPresentLed");

		/// <summary>
		/// No visibility key is passed here, unlike the function groups above that use one.
		/// "SignalDetectorThreshold" appears a second time, in fifth place, so that the
		/// ThresholdMarker control has an entry at the same position.
		/// </summary>
		private FunctionGroup ToggleStream(FunctionGroupSpecifier specifier) => new EffectFunctionGroup(specifier.ToFunctionGroupId("FxSignalDetector"), EffectsRackType.SignalDetector)
			.AddFunction("SignalDetectorThreshold", AssignerRegularity.ContinuousAbsolute)
			.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.SignalDetector, $"SignalDetectorThreshold"))
			.AddFunction("SignalDetectorBypass", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("SignalDetectorMeter", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("SignalDetectorThreshold", AssignerRegularity.ContinuousAbsolute)
			.AddFunction("SignalDetectorSignalIsPresentLed", AssignerRegularity.ContinuousAbsolute);

		/// <summary>
		/// Has a single control, the smallest group in this set; it pairs with the one function in
		/// InsertMemory.
		/// </summary>
		private ControlGroup CopyEmulator(string groupName, string prefix, AssignerControlLocation location) => new ControlGroup(GetControlGroupId(groupName, 0), location)
			.AddControl($"{prefix}.Solo");

		/// <summary>
		/// Like ToggleStream, this builds its group without a visibility key. It holds only the
		/// solo function, to match the single control in CopyEmulator.
		/// </summary>
		private FunctionGroup InsertMemory(FunctionGroupSpecifier specifier) => new EffectFunctionGroup(specifier.ToFunctionGroupId("FxSummer"), EffectsRackType.Summer)
			.AddFunction("SummerSolo", AssignerRegularity.ContinuousAbsolute);
	}
}
