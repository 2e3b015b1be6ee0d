/*
 * Defines, for three effect racks (a ping-pong delay, a pitch shifter and a gate), one method that
 * builds a control group of control paths and one that builds the matching function group. Each
 * control method appends fixed suffixes to a caller-supplied prefix. Each function method lists
 * function names tied to a rack type and a visibility key. Within each pair the two lists have the
 * same length and follow the same parameter order, with a selection entry after most continuous
 * parameters. None of the methods reads or writes shared state; each returns a newly built group.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
	public partial class EffectsGroups : GroupBuilder
	{
		/// <summary>
		/// Builds the 17-entry ping-pong delay control group, the control-side counterpart of the
		/// 17 functions in ClearPath; like the other control builders it passes index 0 to
		/// GetControlGroupId.
		/// </summary>
		private ControlGroup AttachStub( string captionSet, string urlInitialized, AssignerControlLocation generatorID )
		{
			// Each path is the prefix plus a suffix, so a prefix of "Fx1" gives "Fx1.Mix", then
			// "Fx1.SelectMix", and so on. The two AddDummyControl calls fill positions 12 and 13.
			// Removing them would leave this list two entries shorter than ClearPath's and move
			// TempoLink, Tempo, BPM and NoteValue two places earlier.
			return new ControlGroup( GetControlGroupId( captionSet, 0 ), generatorID )
				.AddControl( urlInitialized + ".Mix" )
				.AddControl( urlInitialized + ".SelectMix" )
				.AddControl( urlInitialized + ".DelayTime" )
				.AddControl( urlInitialized + ".SelectDelayTime" )
				.AddControl( urlInitialized + ".DelayTimeOffset" )
				.AddControl( urlInitialized + ".SelectDelayTimeOffset" )
				.AddControl( urlInitialized + ".Feedback" )
				.AddControl( urlInitialized + ".SelectFeedback" )
				.AddControl( urlInitialized + ".Width" )
				.AddControl( urlInitialized + ".SelectWidth" )
				.AddControl( urlInitialized + ".LRFlip" )
				.AddDummyControl()
				.AddDummyControl()
				.AddControl( urlInitialized + ".TempoLink" )
				.AddControl( urlInitialized + ".Tempo" )
				.AddControl( urlInitialized + ".BPM" )
				.AddControl( urlInitialized + ".NoteValue" );
		}

		/// <summary>
		/// Builds the ping-pong delay function group for the given specifier. Mix, delay time,
		/// delay time offset, feedback and width are each followed by a selection function built
		/// from the same name, in the order AttachStub places its Select controls.
		/// </summary>
		private FunctionGroup ClearPath( FunctionGroupSpecifier captionSet )
		{
			// The group id comes from the specifier and "FxPingPongDelayFunctions", and the rack
			// type and "PingPongDelay.Visible" go to the EffectFunctionGroup. The chain is cast to
			// the declared FunctionGroup return type. Every plain entry uses Absolute regularity,
			// zero for both numeric arguments and the effects window location. The tail holds
			// TempoLink three times and DelayTime twice before NoteValue, matching by position the
			// two dummy controls and TempoLink, Tempo, BPM and NoteValue in AttachStub.
			return ( FunctionGroup )new EffectFunctionGroup( captionSet.ToFunctionGroupId( "FxPingPongDelayFunctions" ), EffectsRackType.PingPongDelay, "PingPongDelay.Visible" )
				.AddFunction( "PingPongDelayMix", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PingPongDelay, "PingPongDelayMix" ) )
				.AddFunction( "PingPongDelayDspDelayTime", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PingPongDelay, "PingPongDelayDspDelayTime" ) )
				.AddFunction( "PingPongDelayDelayTimeOffset", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PingPongDelay, "PingPongDelayDelayTimeOffset" ) )
				.AddFunction( "PingPongDelayFeedback", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PingPongDelay, "PingPongDelayFeedback" ) )
				.AddFunction( "PingPongDelayWidth", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PingPongDelay, "PingPongDelayWidth" ) )
				.AddFunction( "PingPongDelayLRFlip", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "PingPongDelayTempoLink", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "PingPongDelayTempoLink", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "PingPongDelayTempoLink", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "PingPongDelayDelayTime", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "PingPongDelayDelayTime", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "PingPongDelayNoteValue", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow );

		}

		/// <summary>
		/// Builds the 13-entry pitch shifter control group, matching the 13 functions in
		/// HideTextFile.
		/// </summary>
		private ControlGroup AttachNode( string captionSet, string urlInitialized, AssignerControlLocation generatorID )
		{
			// Mix, Pitch, PitchFine, Delay and Feedback are each followed by a Select control. The
			// three semitone controls (increment, decrement and direct value) have none, so the
			// list is not strictly pairwise in the middle.
			return new ControlGroup( GetControlGroupId( captionSet, 0 ), generatorID )
				.AddControl( urlInitialized + ".Mix" )
				.AddControl( urlInitialized + ".SelectMix" )
				.AddControl( urlInitialized + ".Pitch" )
				.AddControl( urlInitialized + ".SelectPitch" )
				.AddControl( urlInitialized + ".PitchFine" )
				.AddControl( urlInitialized + ".SelectPitchFine" )
				.AddControl( urlInitialized + ".PitchIncSemiTone" )
				.AddControl( urlInitialized + ".PitchDecSemiTone" )
				.AddControl( urlInitialized + ".PitchSemiTone" )
				.AddControl( urlInitialized + ".Delay" )
				.AddControl( urlInitialized + ".SelectDelay" )
				.AddControl( urlInitialized + ".Feedback" )
				.AddControl( urlInitialized + ".SelectFeedback" );
		}

		/// <summary>
		/// Builds the pitch shifter function group, keyed by "FxPitchShifterFunctions" and shown
		/// through "PitchShifter.Visible".
		/// </summary>
		private FunctionGroup HideTextFile( FunctionGroupSpecifier captionSet )
		{
			// "PitchShifterPitch" appears twice: third, followed by a selection function, and
			// ninth without one, opposite the PitchSemiTone control in AttachNode. The fine-pitch
			// entry is named "PitchShifterPitch.Fine", and the same string is passed to the
			// selection builder.
			return ( FunctionGroup )new EffectFunctionGroup( captionSet.ToFunctionGroupId( "FxPitchShifterFunctions" ), EffectsRackType.PitchShifter, "PitchShifter.Visible" )
				.AddFunction( "PitchShifterMix", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PitchShifter, "PitchShifterMix" ) )
				.AddFunction( "PitchShifterPitch", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow)
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PitchShifter, "PitchShifterPitch" ) )
				.AddFunction( "PitchShifterPitch.Fine", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PitchShifter, "PitchShifterPitch.Fine" ) )
				.AddFunction( "PitchShifterSemiToneInc", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow)
				.AddFunction( "PitchShifterSemiToneDec", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow)
				.AddFunction( "PitchShifterPitch", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow)
				.AddFunction( "PitchShifterDelay", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PitchShifter, "PitchShifterDelay" ) )
				.AddFunction( "PitchShifterFeedback", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.PitchShifter, "PitchShifterFeedback" ) );
		}

		/// <summary>
		/// Builds the 22-entry gate control group, the counterpart of the 22 functions in SortView.
		/// </summary>
		private ControlGroup IncreaseActivity( string captionSet, string urlInitialized, AssignerControlLocation generatorID )
		{
			// The first seven controls are mode switches, meters and side-chain toggles with no
			// Select partner. Each value control from Threshold to Hold is followed by its Select
			// control, and DuckMode closes the list without one.
			return new ControlGroup( GetControlGroupId( captionSet, 0 ), generatorID )
				.AddControl( urlInitialized + ".RMSMode" )
				.AddControl( urlInitialized + ".PeakMode" )
				.AddControl( urlInitialized + ".TrafficLightMeter" )
				.AddControl( urlInitialized + ".TrafficLightMeterIn" )
				.AddControl( urlInitialized + ".FiltersIn" )
				.AddControl( urlInitialized + ".SideChainSolo" )
				.AddControl( urlInitialized + ".ExtSideChain" )
				.AddControl( urlInitialized + ".Threshold" )
				.AddControl( urlInitialized + ".SelectThreshold" )
				.AddControl( urlInitialized + ".Range" )
				.AddControl( urlInitialized + ".SelectRange" )
				.AddControl( urlInitialized + ".HpfFreq" )
				.AddControl( urlInitialized + ".SelectHpfFreq" )
				.AddControl( urlInitialized + ".LpfFreq" )
				.AddControl( urlInitialized + ".SelectLpfFreq" )
				.AddControl( urlInitialized + ".Attack" )
				.AddControl( urlInitialized + ".SelectAttack" )
				.AddControl( urlInitialized + ".Release" )
				.AddControl( urlInitialized + ".SelectRelease" )
				.AddControl( urlInitialized + ".Hold" )
				.AddControl( urlInitialized + ".SelectHold" )
				.AddControl( urlInitialized + ".DuckMode" );
		}

		/// <summary>
		/// Builds the gate function group, keyed by "FxRackGateFunctions" and shown through
		/// "RackGate.Visible".
		/// </summary>
		private FunctionGroup SortView( FunctionGroupSpecifier captionSet )
		{
			// The names differ from the control suffixes but keep their order. LevelModeRMS and
			// LevelModePeak sit opposite RMSMode and PeakMode. StatusMeter and In sit opposite
			// TrafficLightMeter and TrafficLightMeterIn. MomentaryScSolo and ExternalSidechain sit
			// opposite SideChainSolo and ExtSideChain. The seven parameters from Threshold to Hold
			// each get a selection function, so an edit here needs the matching edit in
			// IncreaseActivity to keep both lists the same length.
			return ( FunctionGroup )new EffectFunctionGroup( captionSet.ToFunctionGroupId( "FxRackGateFunctions" ), EffectsRackType.RackGate, "RackGate.Visible" )
				.AddFunction( "RackGateLevelModeRMS", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateLevelModePeak", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateStatusMeter", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateIn", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateFiltersIn", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateMomentaryScSolo", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateExternalSidechain", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( "RackGateThreshold", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateThreshold" ) )
				.AddFunction( "RackGateRange", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateRange" ) )
				.AddFunction( "RackGateHpfFreq", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateHpfFreq" ) )
				.AddFunction( "RackGateLpfFreq", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateLpfFreq" ) )
				.AddFunction( "RackGateAttack", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateAttack" ) )
				.AddFunction( "RackGateRelease", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateRelease" ) )
				.AddFunction( "RackGateHold", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow )
				.AddFunction( EffectsParamsGroups.MakeSimpleParamSelectionFunction( captionSet, EffectsRackType.RackGate, "RackGateHold" ) )
				.AddFunction( "RackGateDuckMode", AssignerRegularity.Absolute, 0, 0, AssignerFunctionLocation.EffectsWindow );
		}
	}
}
