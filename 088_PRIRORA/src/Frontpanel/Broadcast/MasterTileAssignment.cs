/*
 * Connects the fixed "MasterTile." control groups to functions through seven group assigners.
 * Controls, mute and user keys are static groups. The master fader and focus fader each use a
 * path-selector assigner with its own static setup group. Every assigner gets the same
 * SystemModelGroupAssignerDisabler, built from the models passed in. The constructor builds them
 * all and then calls DoAssignment, which passes one InTestMode reading to each.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
using PRIRORA.UtilsLib;

namespace Frontpanel.Broadcast
{
	internal class MasterTileAssignment : TileAssignment
	{
		public MasterTileAssignment(int tileId, IEnumerable<Model> applicableModels) : base(tileId)
		{
            // One disabler instance is shared by all seven assigners, so all of them are built
            // against the same applicable models.
            var systemModelGroupAssignerDisabler =
				new SystemModelGroupAssignerDisabler(applicableModels);

			controlsAssigner = new TileStaticGroupAssigner(
				"MasterTile.Controls", AssignerRegularity.Any,
				0, 0,
				"MasterTile.Functions", AssignerRegularity.Any,
				0, 0,
				"MasterTile.TestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			muteAssigner = new TileStaticGroupAssigner(
				"MasterTile.MuteControls", AssignerRegularity.Any,
				0, 0,
				"MasterTile.MuteFunctions", AssignerRegularity.Any,
				0, 0,
				"MasterTile.MuteTestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			userKeyAssigner = new TileStaticGroupAssigner(
				"MasterTile.UserKeyControls", AssignerRegularity.Any,
				0, 0,
				"MasterTile.UserKeyFunctions", AssignerRegularity.Any,
				0, 0,
				"MasterTile.UserKeyTestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			// Differs from the focus fader below in three ways: it passes false instead of true,
			// it passes null for the lock-state function and the QueryManager, and its normal
			// functions come from the unprefixed "MasterFaderFunctions" group.
			masterFaderAssigner = new TileMultiplePathSelectorGroupAssigner(
				"MasterTile.MasterFaderControls", AssignerRegularity.Any,
				0, 0,
				"MasterFaderFunctions",
				"MasterTile.MasterFaderTestFunctions", AssignerRegularity.Any,
				0, false,
				new NetworkFunctionId("MasterSelectedPath", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Any),
				new NetworkFunctionId("MasterFaderPath", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Any),
				new NetworkFunctionId("SelectMasterFaderSetupModeOn", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Any),
				null,
				null,
				null,
				systemModelGroupAssignerDisabler);
			// Setup functions come from the shared "MasterFaderSetupFunctions" group, while
			// controls and test functions keep the "MasterTile." prefix.
			masterFaderSetupAssigner = new TileStaticGroupAssigner(
				"MasterTile.MasterFaderSetupControls", AssignerRegularity.Any,
				0, 0,
				"MasterFaderSetupFunctions", AssignerRegularity.Any,
				0, 0,
				"MasterTile.MasterFaderSetupTestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			// Built with the same arguments as the focus fader on a general tile, except that the
			// control and test group names are fixed to "MasterTile." here.
			focusFaderAssigner = new TileMultiplePathSelectorGroupAssigner(
				"MasterTile.FocusFaderControls", AssignerRegularity.Any,
				0, 0,
				"FocusFaderFunctions",
				"MasterTile.FocusFaderTestFunctions", AssignerRegularity.Any,
				0, true,
				new NetworkFunctionId("MasterSelectedPath", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Any),
				new NetworkFunctionId("FocusFaderPath", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Any),
				new NetworkFunctionId("SelectFocusFaderSetupModeOn", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Any),
				null,
				new NetworkFunctionId("FocusFaderLockState", AssignerRegularity.Any,
					0, 0, AssignerFunctionLocation.Tile),
				Singleton<QueryManager>.Instance,
				systemModelGroupAssignerDisabler);
			focusFaderSetupAssigner = new TileStaticGroupAssigner(
				"MasterTile.FocusFaderSetupControls", AssignerRegularity.Any,
				0, 0,
				"FocusFaderSetupFunctions", AssignerRegularity.Any,
				0, 0,
				"MasterTile.FocusFaderSetupTestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			// Called only after all seven fields are set, since DoAssignment reads each of them.
			DoAssignment();
		}

		/// <summary>
		/// Sealed, so no further derived class can change what the constructor's call runs.
		/// </summary>
		protected sealed override void DoAssignment()
		{
			var testMode = InTestMode;
			if (controlsAssigner != null)
				controlsAssigner.SetTestMode(testMode);
			if (muteAssigner != null)
				muteAssigner.SetTestMode(testMode);
			if (userKeyAssigner != null)
				userKeyAssigner.SetTestMode(testMode);
			if (masterFaderAssigner != null)
				masterFaderAssigner.SetTestMode(testMode);
			if (masterFaderSetupAssigner != null)
				masterFaderSetupAssigner.SetTestMode(testMode);
			if (focusFaderAssigner != null)
				focusFaderAssigner.SetTestMode(testMode);
			if (focusFaderSetupAssigner != null)
				focusFaderSetupAssigner.SetTestMode(testMode);
		}

		/// <summary>
		/// Each assigner is set once in the constructor and kept for the life of this tile
		/// assignment.
		/// </summary>
		private readonly TileStaticGroupAssigner controlsAssigner;
		private readonly TileStaticGroupAssigner muteAssigner;
		private readonly TileStaticGroupAssigner userKeyAssigner;
		private readonly TileMultiplePathSelectorGroupAssigner masterFaderAssigner;
		private readonly TileMultiplePathSelectorGroupAssigner focusFaderAssigner;
		private readonly TileStaticGroupAssigner focusFaderSetupAssigner;
		private readonly TileStaticGroupAssigner masterFaderSetupAssigner;
	}
}
