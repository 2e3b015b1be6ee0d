/*
 * Connects one tile's controls to functions through four group assigners whose group names are
 * built from the tile type. Corrections tiles also get a user key assignment. All of them share
 * one SystemModelGroupAssignerDisabler built from the models the tile applies to. The constructor
 * creates every assigner first and then calls DoAssignment, which hands the inherited InTestMode
 * value to each of them.
 */
using System.Collections.Generic;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Frontpanel.Broadcast
{
	internal class GeneralTileAssignment : TileAssignment
	{
		private readonly TileStaticGroupAssigner controlsAssigner;
		private readonly TileStaticGroupAssigner userCKeyAssigner;
		private readonly TileMultiplePathSelectorGroupAssigner focusFaderAssigner;
		private readonly TileStaticGroupAssigner focusFaderSetupAssigner;
		private readonly IExtensionTileAssignment extensionAssignment;

		public GeneralTileAssignment(int tileId, TileType tileType, IEnumerable<Model> applicableModels)
			: base(tileId)
		{
            var systemModelGroupAssignerDisabler =
                new SystemModelGroupAssignerDisabler(applicableModels);

            // Names come from the enum name of tileType, so a Corrections tile uses the groups
            // "Corrections.Controls", "Corrections.Functions" and "Corrections.TestFunctions".
            controlsAssigner = new TileStaticGroupAssigner(
				$"{tileType}.Controls", AssignerRegularity.Any,
				0, 0,
				$"{tileType}.Functions", AssignerRegularity.Any,
				0, 0,
				$"{tileType}.TestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			userCKeyAssigner = new TileStaticGroupAssigner(
				$"{tileType}.UserCKeyControls", AssignerRegularity.Any,
				0, 0,
				$"{tileType}.UserCKeyFunctions", AssignerRegularity.Any,
				0, 0,
				$"{tileType}.UserCKeyTestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);
			// Unlike the tile-prefixed groups, its normal function group "FocusFaderFunctions" has
			// no prefix. It also gets the path, setup-mode and Tile-located lock-state functions,
			// plus the QueryManager singleton.
			focusFaderAssigner = new TileMultiplePathSelectorGroupAssigner(
				$"{tileType}.FocusFaderControls", AssignerRegularity.Any,
				0, 0,
				"FocusFaderFunctions",
				$"{tileType}.FocusFaderTestFunctions", AssignerRegularity.Any,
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
				$"{tileType}.FocusFaderSetupControls", AssignerRegularity.Any,
				0, 0,
				"FocusFaderSetupFunctions", AssignerRegularity.Any,
				0, 0,
				$"{tileType}.FocusFaderSetupTestFunctions", AssignerRegularity.Any,
				0, 0,
				systemModelGroupAssignerDisabler);

			// Any other tile type leaves extensionAssignment null, and the null-conditional call
			// in DoAssignment then skips it.
			if (tileType == TileType.Corrections)
				this.extensionAssignment = new UserKeyTileAssignment(systemModelGroupAssignerDisabler);
			// Runs last because DoAssignment reads every field set above.
			DoAssignment();
		}

		protected override void DoAssignment()
		{
			// Read once, so every assigner and the extension get the same value within one pass.
			var testMode = InTestMode;
			controlsAssigner?.SetTestMode(testMode);
			userCKeyAssigner?.SetTestMode(testMode);
			focusFaderAssigner?.SetTestMode(testMode);
			focusFaderSetupAssigner?.SetTestMode(testMode);
			extensionAssignment?.DoAssignment(testMode);
		}
	}
}
