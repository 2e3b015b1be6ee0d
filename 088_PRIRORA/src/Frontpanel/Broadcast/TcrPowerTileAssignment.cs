/*
 * Connects the TCR power tile's fixed control groups and a separate stow group, then passes the
 * inherited InTestMode value to both once they exist.
 */
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;

namespace Frontpanel.Broadcast
{
	/// <summary>
	/// Tile assignment for the TCR power tile controls.
	/// </summary>
	internal class TcrPowerTileAssignment : TileAssignment
	{
		public TcrPowerTileAssignment(int tileId) : base(tileId)
		{
			// Passes null where the other tile assignments pass a
			// SystemModelGroupAssignerDisabler.
			controlsAssigner = new TileStaticGroupAssigner(
				"TcrPowerTile.Controls", AssignerRegularity.Any,
			0, 0,
			"TcrPowerTile.Functions", AssignerRegularity.Any,
			0, 0,
			"TcrPowerTile.TestFunctions", AssignerRegularity.Any,
			0, 0,
			null);
			// Takes the function group first and the control and test control groups after it, the
			// reverse of the order above, and takes no disabler.
			stowAssigner = new TileFunctionStaticGroupAssigner(
				"TcrPowerTile.Stow.Functions", AssignerRegularity.Any,
				0, 0,
				"TcrPowerTile.Stow.Controls", AssignerRegularity.Any,
				0, 0,
				"TcrPowerTile.Stow.TestControls", AssignerRegularity.Any,
				0, 0);
			DoAssignment();
		}

		protected sealed override void DoAssignment()
		{
			if (controlsAssigner != null)
				controlsAssigner.SetTestMode(InTestMode);
			if (stowAssigner != null)
				stowAssigner.SetTestMode(InTestMode);
		}

		private readonly TileStaticGroupAssigner controlsAssigner;
		private readonly TileFunctionStaticGroupAssigner stowAssigner;
	}
}
