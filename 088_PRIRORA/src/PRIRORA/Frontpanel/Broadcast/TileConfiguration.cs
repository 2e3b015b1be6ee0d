/*
 * Sets up tile-wide settings and holds factories that build the assignment for each kind of tile.
 * Initialize, shaped as an event handler, assigns the test-mode monitor, backlight, brightness and
 * select-switch functions and registers a command level. Surface brightness is assigned at setup
 * and again on each app network mode change, because its regularity, connection index and location
 * depend on that mode. The factories give a tile either every broadcast-family model or those
 * minus the TCR models.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Frontpanel.Broadcast;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.CmdInterp;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.Frontpanel.Broadcast
{
	/// <summary>
	/// Tile configuration for the broadcast control surface.
	/// </summary>
	public class TileConfiguration
	{
		private static void Initialize(object sender, EventArgs e)
		{
            // Created first so the backlight function can take it and so it can be added under the
            // "TIleconfig" level afterwards.
            var cmdLevel = new CmdLevel("SETtings", "General Tile Configuration Settings");
			AssignerLib.Assigner.TheAssigner.AssignByName(
				"TileTestModeMonitor", AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "TileTestMode",
				AssignerRegularity.Any, 0, 0, AssignerFunctionLocation.Any);
			// Constructed with cmdLevel and a starting value of BacklightColour.Any; the
			// assignment below refers to it by the name "BacklightColour".
			new BacklightColourFunction(
				"BacklightColour", AssignerRegularity.Any, 0, 0,
				new EnumValueEventArgs<BacklightColour>(BacklightColour.Any),
				cmdLevel, null);
			AssignerLib.Assigner.TheAssigner.AssignByName(
				"BacklightColourCtrl",
				AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "BacklightColour",
				AssignerRegularity.Any, 0, 0, AssignerFunctionLocation.Tile);
			TileSelectSwitchManager.Instance.SetBaseFuncs("StripControls", 0, true, SelectSwitchManager.SelectSwitchMode.SelectLatch, AssignerFunctionLocation.Any);
			//brightness assigner needs to be setup late as the app network mode isn't setup until after Interface Library loaded.
			AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ValueChanged += AssignSurfaceBrightness;
			// Called once directly so the current mode is applied now, not only after the next
			// change.
			AssignSurfaceBrightness(null, EventArgs.Empty);

			Singleton<Interp>.Instance.FindOrAddLevel("TIleconfig").AddCmd(cmdLevel);
			AssignerLib.Assigner.TheAssigner.AssignByName(
				"SmallScreenBrightnessCtrl",
				AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "TileScreenBrightnessFunction",
				AssignerRegularity.Any, 0, 0, AssignerFunctionLocation.Any);
		}

		/// <summary>
		/// Reads the current mode data rather than its event arguments, so it gives the same result
		/// whether called from the event or directly.
		/// </summary>
		private static void AssignSurfaceBrightness(object sender, EventArgs e)
		{
			AppNetworkModeValueEventArgs modeData =
				AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ModeDataValue;
				// With no mode data nothing is assigned.
				if (modeData == null)
					return;
			int connectionIndex = 0;
			var regularity = AssignerRegularity.Any;
			var assignerFunctionLocation = AssignerFunctionLocation.Any;
			// Surface and Fusion both use the Surface location and the mode's connection index.
			// For example, Fusion with ConnectionIndex 2 assigns with Fusion regularity and index
			// 2, and a null index becomes 0. Any other mode keeps Any, index 0 and Any location.
			switch (modeData.Mode)
			{
				case AppNetworkMode.Surface:
					connectionIndex = modeData.ConnectionIndex ?? 0;
					regularity = AssignerRegularity.ControlSurface;
					assignerFunctionLocation = AssignerFunctionLocation.Surface;
					break;
				case AppNetworkMode.Fusion:
					connectionIndex = modeData.ConnectionIndex ?? 0;
					regularity = AssignerRegularity.Fusion;
					assignerFunctionLocation = AssignerFunctionLocation.Surface;
					break;
			}
			AssignerLib.Assigner.TheAssigner.AssignByName(
				"SurfaceBrightnessCtrl",
				AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "SurfaceBrightness",
				regularity, connectionIndex, 0, assignerFunctionLocation);
		}

		private readonly static SeverityTraceSource Tracer = new SeverityTraceSource("TileConfiguration");
		#region Static Tile List Methods

		/// <summary>
		/// When the data is not ChanTileValueEventArgs, it traces an error and returns null, so no
		/// assignment is built for that tile.
		/// </summary>
		private TileAssignment CreateChanTileAssignment(TileValueEventArgs tileData)
		{
			if (tileData is ChanTileValueEventArgs chanTileData)
				return new ChanTileAssignment(chanTileData.TileId, chanTileData.TileType, chanTileData.BayRegular,
					chanTileData.NumStrips, chanTileData.StripOffset);
			Tracer.TraceEvent(TraceEventType.Error, 0,
				"Expecting chan tile data for a chan tile.");
			PRIRORA.ControlSurfaceInfo.TileAssignment returnValue = null;
			return returnValue;
		}

		private TileAssignment CreateTileAssignmentExcludingTcr(TileValueEventArgs tileData)
		{
			return new ControlTileAssignment(tileData.TileId, BroadcastModels.Except(TcrModels));
		}

		private TileAssignment CreateMasterTileAssignment(TileValueEventArgs tileData)
		{
			return new MasterTileAssignment(tileData.TileId, BroadcastModels);
		}
		private TileAssignment CreateTcrPowerTileAssignment(TileValueEventArgs tileData)
		{
			return new TcrPowerTileAssignment(tileData.TileId);
		}
		private TileAssignment CreateGeneralTileAssignment(TileValueEventArgs tileData)
		{
			return new GeneralTileAssignment(tileData.TileId, tileData.TileType, BroadcastModels);
		}
		private TileAssignment CreateGeneralTileAssignmentExcludingTcr(TileValueEventArgs tileData)
		{
			return new GeneralTileAssignment(tileData.TileId, tileData.TileType, BroadcastModels.Except(TcrModels));
		}

		/// <summary>
		/// Rebuilt from the Model enum on every access. Except on it yields the distinct broadcast
		/// models that are not TCR.
		/// </summary>
		private static Model[] BroadcastModels =>
			Enum.GetValues(typeof(Model)).Cast<Model>().Where(model => model.IsInBroadcastFamily()).ToArray();

		private static Model[] TcrModels =>
			Enum.GetValues(typeof(Model)).Cast<Model>().Where(model => model.IsTcr()).ToArray();
		#endregion
	}
}
