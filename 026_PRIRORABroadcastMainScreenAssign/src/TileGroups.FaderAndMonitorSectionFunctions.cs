/*
 * Builds the assigner function-group layouts for fader tiles and for monitor sections.
 * QuoteCommand makes one fader group for each pair of prefix and function-group specifier, where
 * the specifiers come from every layerable path regularity. It fills fixed slot positions and pads
 * with NoFunctionId wherever a regularity lacks a feature, so the flag-driven blocks take the same
 * number of slots whatever the flags. TestRegistry walks every MonitorSectionId value and builds a
 * main monitor group plus seven four-slot level groups for it. It attaches only the default
 * section's main group to the panel assigner group.
 */
namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	using NetworkTypes;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public partial class TileGroups : PRIRORA.AssignerGroups.GroupBuilder
	{
		/// <summary>
		/// Produces 2 × N fader function groups, where N is the number of specifiers. For example,
		/// three specifiers give six groups: three built with "MasterFaderFunctions" and three with
		/// "FocusFaderFunctions".
		/// </summary>
		private void QuoteCommand()
		{
			// One layerable regularity can yield several specifiers, and SelectMany flattens them
			// all into a single sequence.
			var regularities = PRIRORA.UIConfig.PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity));

			// Materialised once so that the deferred SelectMany is not run again for each prefix
			// of the outer loop.
			var specifiers = regularities.ToList();
			List<string> prefixes = new List<string>();
			prefixes.Add("Master");
			prefixes.Add("Focus");
			// faderPrefixes refers to the same list as prefixes, so the outer loop covers Master
			// first and then Focus.
			List<string> faderPrefixes = prefixes;

			foreach (string prefix in faderPrefixes)
			{
				foreach (PRIRORA.AssignerGroups.FunctionGroupSpecifier specifier in specifiers)
				{
					AssignerRegularity flag = specifier.Regularity;
					// The specifier's Regular value is used only to pass on to
					// BuildPrimaryPageCellFunctions, along with the flags.
					int level = specifier.Regular;
					// For a given specifier, the prefix is the only input that differs between the
					// Master pass and the Focus pass when building the group id.
					PRIRORA.AssignerGroups.FunctionGroup mixerFnUi = new PRIRORA.AssignerGroups.FunctionGroup(specifier.ToFunctionGroupId(prefix + "FaderFunctions"));
					// Every branch of this chain adds exactly two entries, so the slots after it
					// keep the same positions whatever the regularity supports. With AFL/PFL and
					// solo-in-place, the first slot is CombinedFollowAFLSIP. With AFL/PFL alone,
					// it is Momentary.Follow.AFL.
					if (PRIRORA.UIConfig.PathRegularityConfig.HasAflPfl(flag))
					{
						if (PRIRORA.UIConfig.PathRegularityConfig.HasSoloInPlace(flag))
						{
							mixerFnUi.AddFunction("CombinedFollowAFLSIP", null, null, null, AssignerFunctionLocation.LeftAndRight);
						}
						else
						{
							mixerFnUi.AddFunction("Momentary.Follow.AFL", null, null, null, AssignerFunctionLocation.LeftAndRight);
						}
						mixerFnUi.AddFunction("Momentary.Follow.PFL", null, null, null, AssignerFunctionLocation.LeftAndRight);
					}
					else if (PRIRORA.UIConfig.PathRegularityConfig.HasSolo(flag))
					{
						// Solo without AFL/PFL takes the first slot and leaves the second one
						// empty to keep the two-slot width.
						mixerFnUi.AddFunction("Solo", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					}
					else
					{
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					}
					// A nested query group takes the next position. The DAW variant is chosen only
					// when the regularity reports DAW control functions; otherwise the plain Query
					// group is used.
					if (PRIRORA.UIConfig.PathRegularityConfig.HasDawControlFunctions(flag))
					{
						mixerFnUi.AddFunctionGroup("Chan/MasterTile.QueryFunctions.DAW", null, null, null, null);
					}
					else
					{
						mixerFnUi.AddFunctionGroup("Chan/MasterTile.QueryFunctions.Query", null, null, null, null);
					}
					// Page cell functions come from a shared helper that receives this group, the
					// flags and the Regular level.
					BuildPrimaryPageCellFunctions(mixerFnUi, flag, level);
					mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					// Mute and gain are added for every regularity, with no flag check.
					mixerFnUi.AddFunction("FaderMute", null, null, null, AssignerFunctionLocation.Middle);
					mixerFnUi.AddFunction("FaderGain", null, null, null, AssignerFunctionLocation.Middle);
					// Backstop PFL reuses the same AFL/PFL test as the first two slots. When that
					// test fails, one empty slot holds its place.
					if (PRIRORA.UIConfig.PathRegularityConfig.HasAflPfl(flag))
					{
						mixerFnUi.AddFunction("BackstopPFL", null, null, null, AssignerFunctionLocation.Middle);
					}
					else
					{
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					}
					// The automix gain and gate meters take two slots, which are padded with two
					// empty slots when automix is absent.
					if (PRIRORA.UIConfig.PathRegularityConfig.HasAutoMix(flag))
					{
						mixerFnUi.AddFunction("AutoMixMemberAutoGainMeter", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction("AutoMixMemberGateGainMeter", null, null, null, AssignerFunctionLocation.Middle);
					}
					else
					{
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					}
					// The meter takes one slot, which is left empty when HasMeter(flag, true) is
					// false.
					if (PRIRORA.UIConfig.PathRegularityConfig.HasMeter(flag, true))
					{
						mixerFnUi.AddFunction("Meter", null, null, null, AssignerFunctionLocation.Middle);
					}
					else
					{
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					}
					// Dynamics takes six slots, three each for Dynamics1 and Dynamics2. The else
					// branch pads all six so that the trailing slot keeps its position.
					if(PRIRORA.UIConfig.PathRegularityConfig.HasDynamics(flag))
					{
						mixerFnUi.AddFunction("Dynamics1DeEsserMode", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction("Dynamics1CompDeEsserGainMeter", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction("Dynamics1GateStatusMeter", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction("Dynamics2DeEsserMode", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction("Dynamics2CompDeEsserGainMeter", null, null, null, AssignerFunctionLocation.Middle);
						mixerFnUi.AddFunction("Dynamics2GateStatusMeter", null, null, null, AssignerFunctionLocation.Middle);
					}
					else
					{
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
						mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
					}
					// A trailing empty slot closes every fader group, whatever the flags.
					mixerFnUi.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				}
			}
		}

		/// <summary>
		/// For each MonitorSectionId, builds one main monitor group and seven level groups. Their
		/// ids come from GetFunctionGroup_MonitorSection, called with the section id and, for the
		/// level groups, a path string.
		/// </summary>
		private void TestRegistry()
		{
			// glob is built from the panelGroupsAssigner id and receives the main group of the
			// default section only.
			PRIRORA.AssignerGroups.FunctionGroup glob = new PRIRORA.AssignerGroups.FunctionGroup(panelGroupsAssigner);
			// Enum.GetValues yields one entry per declared name, so names that share an underlying
			// value each produce a pass.
			foreach (MonitorSectionId sectionId in (MonitorSectionId[])Enum.GetValues(typeof(MonitorSectionId)))
			{
				PRIRORA.AssignerGroups.FunctionGroup map = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId));
				// Only the first enum value (the default) is attached to the glob group, under
				// monitorSectionSwapPoint_masterTile.
				if (sectionId == default(MonitorSectionId))
				{
					glob.AddFunctionGroup(map, monitorSectionSwapPoint_masterTile);
				}
				// The main monitor group has fifteen slots from here to the second NoFunctionId.
				// The empty slots at positions 11 and 15 keep the entries after them aligned.
				map.AddFunction("MonitorSectionMainLRReverse", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainLeftInvert", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionPFLToMain", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainMonitorSource.Ext1", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainMonitorMode.Stereo", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainMonitorMode.Mono", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionAltFlip", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainMonitorSource.Ext2", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainDimState", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainCutState", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				map.AddFunction("MonitorSectionRouteName", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMainLevel", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction("MonitorSectionMain2Alt2Active.TwoToOne", null, null, null, AssignerFunctionLocation.Middle);
				map.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				// A nested placeholder of four empty slots is added under the name MiscLevels.
				// Four matches the slot count of each level group built below.
				map.AddFunctionGroup(GetNoFunctionGroup(4), "MiscLevels");
				// Each level group has the same four-slot shape: an empty slot, the level function
				// in the middle, MiscLevelSelector.Cycle on the left, and another empty slot.
				PRIRORA.AssignerGroups.FunctionGroup dimGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.Dim"));
				dimGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				dimGroup.AddFunction("MonitorSectionMainDimLevel", null, null, null, AssignerFunctionLocation.Middle);
				dimGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				dimGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				PRIRORA.AssignerGroups.FunctionGroup altTrimGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.AltMonTrim"));
				altTrimGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				altTrimGroup.AddFunction("MonitorSectionAltTrim", null, null, null, AssignerFunctionLocation.Middle);
				altTrimGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				altTrimGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				PRIRORA.AssignerGroups.FunctionGroup pflMonGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.PflMonLevel"));
				pflMonGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				pflMonGroup.AddFunction("MonitorSectionPFLLevel", null, null, null, AssignerFunctionLocation.Middle);
				pflMonGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				pflMonGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				// The AFL bus and PFL bus groups use the input gain functions as their level
				// function.
				PRIRORA.AssignerGroups.FunctionGroup aflBusGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.AflBusLevel"));
				aflBusGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				aflBusGroup.AddFunction("MonitorSectionAFLInputGain", null, null, null, AssignerFunctionLocation.Middle);
				aflBusGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				aflBusGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				PRIRORA.AssignerGroups.FunctionGroup pflBusGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.PflBusLevel"));
				pflBusGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				pflBusGroup.AddFunction("MonitorSectionPFLInputGain", null, null, null, AssignerFunctionLocation.Middle);
				pflBusGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				pflBusGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				PRIRORA.AssignerGroups.FunctionGroup talkbackGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.TalkbackLevel"));
				talkbackGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				// Talkback adds "Trim" with an explicit regularity and the values 1 and 0, where
				// the other level functions pass null. Ident below does the same with its own
				// regularity.
				talkbackGroup.AddFunction("Trim", AssignerRegularity.Talkback, 1, 0, AssignerFunctionLocation.Middle);
				talkbackGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				talkbackGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				PRIRORA.AssignerGroups.FunctionGroup identGroup = new PRIRORA.AssignerGroups.FunctionGroup(GetFunctionGroup_MonitorSection(sectionId, "MasterTile.Functions.Monitor.Misc.IdentLevel"));
				identGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
				identGroup.AddFunction("Trim", AssignerRegularity.Ident, 1, 0, AssignerFunctionLocation.Middle);
				identGroup.AddFunction("MiscLevelSelector.Cycle", null, null, null, AssignerFunctionLocation.Left);
				identGroup.AddFunction(PRIRORA.AssignerGroups.GroupBuilder.NoFunctionId);
			}
		}
	}
}
