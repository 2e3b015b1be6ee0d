/*
 * A fixed set of build-wide feature switches, exposed as read-only static properties of one static
 * class and assigned once in its static constructor. Callers read these switches instead of
 * testing product variants themselves. Any switch the constructor does not assign keeps its
 * default, false or zero. One switch is derived from a count rather than stored. A small attribute
 * type also sits in the namespace; its constructor accepts a string and keeps nothing of it.
 */
using System;

namespace Options
{
	/// <summary>
	/// Being static, the class cannot be instantiated or subclassed, so these values are the only
	/// place these switches live. Changing a switch means editing the static constructor and
	/// rebuilding.
	/// </summary>
	public static class Options
	{
		/// <summary>
		/// The runtime runs this constructor exactly once, before any property here is first read,
		/// and guards it so that concurrent first reads still see a fully populated set. If a line
		/// in here threw, every later access to the class would throw TypeInitializationException,
		/// so keep it to plain assignments.
		/// </summary>
		static Options()
		{
			// Of the ten family switches declared below, only this one is assigned, so every other
			// family property reads false. Nothing in the class checks that exactly one family is
			// true; keeping them consistent is up to whoever edits this list.
			IsBroadcastFamily = true;
			// UsesLiveDsp is never assigned and so stays false alongside this; no code here stops
			// both from being true.
			UsesBroadcastDsp = true;
			HasDeactivatablePathDsp = true;
			HasMixMinusPaths = true;
			HasTrackBusPaths = true;
			HasPathAutoMix = true;
			HasNestedVcas = true;
			HasAflPflBusPaths = true;
			HasChannelPathInputReorder = true;
			HasFormatAwareInputTrim = true;
			HasFaderGroupingServoModeOption = true;
			HasGroupLockoutOption = true;
			HasVcaGroupAutoNullOption = true;
			HasAdditiveFaderGroupModeOption = true;
			CollatesAndSortsPathFlowDspWrites = true;
			HasTonePaths = true;
			HasIdentPaths = true;
			HasTalkbackPaths = true;
			HasFunctionPanelGroupEncoderPressLabels = true;
			HasBackstopPfl = true;
			SupportsRedundantDsp = true;
			SupportsBackupAudioServer = true;
			SupportsRedundantNetworksForDsp = true;
			SupportsRedundantBlacklight = true;
			SupportsBlacklightLockStatus = true;
			HasMonitorSection = true;
			HasStudioMonitors = true;
			IsMeterBallisticAttackRateInstant = true;
			HasSoloInPlace = true;
			HasKvmCard = true;
			Has120SoundCard = true;
			HasD124Cards = true;
			SupportsSurfaceHibernation = true;
			HasOcpSyncSource = true;
			HasProductionAutomation = true;
			HasAfvControl = true;
			HasAutomationProtectFilter = true;
			PathEqUsesLowSampleRateBiquadCoeffCalculator = true;
			HasFunctionQuickLinks = true;
			// The meter count is the only non-boolean setting. Its value feeds
			// HasMeterColourBreakPoints below: with 2 that property returns true, and with 0 it
			// would return false without any further edit.
			NumberOfMeterColourBreakPoints = 2;
			HasLoudnessMeters = true;
			SupportsMovablePathProcessing = true;
			HasChannelNameOptionSetting = true;
			HasLabellingSystemIntegration = true;
			HasGlobalRecordReturnInSwitching = true;
			HasOfflineIoIndication = true;
			AssignerControlViewModelsHaveSurfaceIds = true;
			VcasAlwaysEnabled = true;
			HasPathLayerLock = true;
			HasTransmissionModes = true;
			HasPathLive = true;
			SupportsInteropMode = true;
			SupportsDspPsuStatusMessages = true;
			HasDawControl = true;
			HasSystemSampleRate = true;
			CanConfigureDanteHcClockingOverBlacklight = true;
			HasGroupingModeAwareRouting = true;
			SupportsTopSpeakers = true;
			SupportsSideSpeakers = true;
			// An explicit false has the same effect as leaving the property unassigned; it only
			// makes the choice visible in this list. The same holds for the other false
			// assignments here.
			HasLightStrip = false;
			HasSeparateChannelViews = true;
			HasSeparateSetupMenu = true;
			UsesIpMidi = true;
			SupportsTcm = true;
			SupportsIoNetSnapshotFiles = true;
			SupportsDynamicAutomation = true;
			HasSignalSwitchers = true;
			SupportsThetaPan = true;
			// OptionallyStoresProtectFilterSettingInShowfile is left at false while this is true.
			// Nothing here prevents both from being set at once, so setting one should go with
			// checking the other.
			AlwaysStoresProtectFilterSettingInShowfile = true;
			HasMsDecode = true;
			HasInputTone = true;
			UsesMouseVanishOnIdle = false;
			HasBackfeedBusControl = true;
			HasFftOverlay = true;
			HasStudioIntegrationNic = true;
			HasPathEvents = true;
			HasHighResolutionFaders = true;
			HasQuickLoadShowfiles = true;
			SupportsMeterBridge = true;
			HasOptionalFxLoop = true;
			HasAutomationRecallProtectMode = true;
			UsesRawTouchInput = true;
			// SupportsRedundantMadi and CanLockToMadiOverBlacklight are not assigned and read
			// false, even though this MADI status switch is on.
			SupportsMadiLockStatus = true;
			HasPlusPackModels = false;
			HasGroupDebugging = false;
		}

		/// <summary>
		/// Each property has only a getter, so the compiler allows assignments to it only inside
		/// the static constructor. No other code can change it at run time, and reads need no
		/// locking.
		/// </summary>
		public static bool IsBroadcastFamily { get; }
		public static bool IsLiveFamily { get; }
		public static bool IsDanteControllerFamily { get; }
		public static bool IsNetworkIoUpdaterFamily { get; }
		public static bool IsXlDeskFirmwareUpdaterFamily { get; }
		public static bool IsExercisesFamily { get; }
		public static bool IsGroupSnoopFamily { get; }
		public static bool IsDanteDotNetTestFamily { get; }
		public static bool IsDanteUpdateTestFamily { get; }
		public static bool IsControlRoomCoreFamily { get; }
		public static bool AlwaysShowKeyboardOnMainScreen { get; }
		public static bool UsesMouseVanishOnIdle { get; }
		public static bool UsesLiveDsp { get; }
		public static bool UsesBroadcastDsp { get; }
		public static bool HasDeactivatablePathDsp { get; }
		public static bool HasDryPaths { get; }
		public static bool HasMixMinusPaths { get; }
		public static bool HasTrackBusPaths { get; }
		public static bool HasTalkbackPaths { get; }
		public static bool HasIdentPaths { get; }
		public static bool HasTonePaths { get; }
		public static bool HasTalkbackInject { get; }
		public static bool HasPathAutoMix { get; }
		public static bool HasMuteSafe { get; }
		public static bool HasNestedVcas { get; }
		public static bool HasSoloBussesAndChans { get; }
		public static bool HasAflPflBusPaths { get; }
		public static bool HasPathInsertMeters { get; }
		public static bool CollatesAndSortsPathFlowDspWrites { get; }
		public static bool HasChannelPathInputReorder { get; }
		public static bool HasFormatAwareInputTrim { get; }
		public static bool HasFaderGroupingServoModeOption { get; }
		public static bool HasGroupLockoutOption { get; }
		public static bool HasVcaGroupAutoNullOption { get; }
		public static bool HasAdditiveFaderGroupModeOption { get; }
		public static bool HasMatrices { get; }
		public static bool HasScreenQuery { get; }
		public static bool HasFunctionPanelGroupEncoderPressLabels { get; }
		public static bool HasBackstopPfl { get; }
		public static bool SupportsRedundantDsp { get; }
		public static bool SupportsBackupAudioServer { get; }
		public static bool SupportsRedundantNetworksForDsp { get; }
		public static bool SupportsRedundantBlacklight { get; }
		public static bool SupportsRedundantMadi { get; }
		public static bool SupportsBlacklightLockStatus { get; }
		public static bool SupportsMadiLockStatus { get; }
		public static bool HasMonitorSection { get; }
		public static bool HasStudioMonitors { get; }
		public static bool HasSoloInPlace { get; }
		public static bool SoloInPlaceFlashes { get; }
		public static bool HasSoloPriority { get; }
		public static bool IsMeterBallisticAttackRateInstant { get; }
		public static bool MuteLocksProcessingOrder { get; }
		public static bool HasKvmCard { get; }
		public static bool Has020SoundCard { get; }
		public static bool Has120SoundCard { get; }
		public static bool HasD124Cards { get; }
		public static bool HasDanteBrooklynOnSoundCard { get; }
		public static bool CanConfigureDanteHcClockingOverBlacklight { get; }
		public static bool SupportsSurfaceHibernation { get; }
		public static bool HasOcpSyncSource { get; }
		public static bool CanLockToMadiOverBlacklight { get; }
		public static bool SupportsInteropMode { get; }
		public static bool HasToneGeneratorResetButton { get; }
		public static bool HasProductionAutomation { get; }
		public static bool HasAfvControl { get; }
		public static bool HasAutomationProtectFilter { get; }
		public static bool PathEqUsesLowSampleRateBiquadCoeffCalculator { get; }
		public static bool HasRoutingSpillAcrossDisparateArrangement { get; }
		public static bool HasFunctionQuickLinks { get; }
		/// <summary>
		/// The only integer setting. A count of 0 or any negative number makes
		/// HasMeterColourBreakPoints false.
		/// </summary>
		public static int NumberOfMeterColourBreakPoints { get; }
		/// <summary>
		/// The value is worked out on every read instead of being stored, so it always matches the
		/// count above. For example, 2 &gt; 0 gives true. Edit the count and leave this line alone.
		/// </summary>
		public static bool HasMeterColourBreakPoints { get { return NumberOfMeterColourBreakPoints > 0; } }
		public static bool HasLoudnessMeters { get; }
		public static bool HasChannelNameOptionSetting { get; }
		public static bool HasLabellingSystemIntegration { get; }
		public static bool SupportsMovablePathProcessing { get; }
		public static bool RecorderRehearseModeDrivesPathInput { get; }
		public static bool HasGlobalRecordReturnInSwitching { get; }
		public static bool HasPerRecorderRehearseMode { get; }
		/// <summary>
		/// Like every property not named in the static constructor, this reads false. Adding an
		/// assignment there is the only way to turn it on.
		/// </summary>
		public static bool CanUseAlternativeInputChannelPathNumbering { get; }
		public static bool HasOfflineIoIndication { get; }
		public static bool AssignerControlViewModelsHaveSurfaceIds { get; }
		public static bool VcasAlwaysEnabled { get; }
		public static bool HasLiveOutputBlockDefaultFeedPoints { get; }
		public static bool CanRouteUnequalSourceAndDestination { get; }
		public static bool HasPathLayerLock { get; }
		public static bool CanUnmakeAllRoutesToSubjects { get; }
		public static bool CanUnmakeRoutesWhenSubjectHasMultipleComponents { get; }
		public static bool CanUnmakeAllRoutesToSelectedResults { get; }
		public static bool AllowsRoutesWithMismatchedAudioSampleRates { get; }
		public static bool HasGroupingModeAwareRouting { get; }
		public static bool HasTransmissionModes { get; }
		public static bool HasPathLive { get; }
		public static bool SupportsDspPsuStatusMessages { get; }
		public static bool HasSampleRateAgnosticProcessingCapabilities { get; }
		public static bool HasDawControl { get; }
		public static bool HasSystemSampleRate { get; }
		public static bool HasGroupDebugging { get; }
		public static bool SupportsTopSpeakers { get; }
		public static bool SupportsSideSpeakers { get; }
		public static bool HasLightStrip { get; }
		/// <summary>
		/// Unassigned and therefore false. Whatever this flag gates stays in its default state for
		/// this build.
		/// </summary>
		public static bool IgnoreQueryResultFlagsAllChildrenAreOnline { get; }
		public static bool HasSeparateChannelViews { get; }
		public static bool HasSeparateSetupMenu { get; }
		public static bool UsesIpMidi { get; }
		public static bool SupportsTcm { get; }
		public static bool SupportsIoNetSnapshotFiles { get; }
		public static bool SupportsMidiFromMadiConnectors { get; }
		public static bool SupportsDynamicAutomation { get; }
		public static bool HasSignalSwitchers { get; }
		public static bool HasFftOverlay { get; }
		public static bool SupportsThetaPan { get; }
		public static bool AlwaysStoresProtectFilterSettingInShowfile { get; }
		public static bool OptionallyStoresProtectFilterSettingInShowfile { get; }
		public static bool HasMsDecode { get; }
		public static bool HasTalkbackGroups { get; }
		/// <summary>
		/// Never assigned here, so it always reads false. Setting it requires an assignment in the
		/// static constructor like the others.
		/// </summary>
		public static bool IsATestHarness { get; }
		public static bool HasInputTone { get; }
		public static bool HasBusSendGainGrouping { get; }
		public static bool HasBackfeedBusControl { get; }
		public static bool SupportsOscControl { get; }
		public static bool HasStudioIntegrationNic { get; }
		public static bool HasPathEvents { get; }
		public static bool HasHighResolutionFaders { get; }
		public static bool HasVcaControl { get; }
		public static bool SupportsLgxDisplay { get; }
		public static bool HasQuickLoadShowfiles { get; }
		public static bool SupportsMeterBridge { get; }
		public static bool ApplicationDataStoredPerUser { get; }
		public static bool SingleDecimalPlaceGainDisplay { get; }
		public static bool PluginMatchingTextValueDisplay { get; }
		public static bool ConstantUnitsFrequencyDisplay { get; }
		public static bool HasOptionalFxLoop { get; }
		public static bool HasAutomationRecallProtectMode { get; }
		public static bool UsesRawTouchInput { get; }
		public static bool SupportsTileScreenSaver { get; }
		/// <summary>
		/// Both this and HasGroupDebugging are set to false explicitly in the constructor. The
		/// result is the same as leaving them unassigned.
		/// </summary>
		public static bool HasPlusPackModels { get; }
		public static bool HasAllowedDevicesListFeature { get; }
		public static bool SupportsBlacklightPortModes { get; }
	}

	/// <summary>
	/// Targets are not restricted by an AttributeUsage declaration, so the defaults apply: any
	/// declaration kind, at most once per target, inherited. The type has internal access, so it
	/// can only be applied inside this assembly.
	/// </summary>
	class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		/// The string argument is accepted and then discarded. Applying the attribute records the
		/// text in metadata, but reading it back gives no way to recover the value, because the
		/// type exposes no property for it.
		/// </summary>
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
