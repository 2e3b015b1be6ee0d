/*
 * Builds the front-panel adaptors for a tile when it connects, choosing them from the tile type.
 * Channel tiles get label adaptors for each strip, plus a PFL switch per strip if the tile has
 * one. Control tiles get a single context label. Tiles with a focus or master fader get a fader
 * label and, if they have a PFL button, a disableable switch. Every PFL switch here shares one
 * function id.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.FrontPanel.Shared;

namespace BroadcastControlSurface
{
	/// <summary>
	/// Creates the front panel adaptors for a connected tile.
	/// </summary>
	internal static class TileControlAdaptors 
	{
		private static readonly SeverityTraceSource Trace = new SeverityTraceSource("TileControlAdaptors");

		/// <summary>
		/// The one function id passed to each disableable PFL switch created in this class, whether
		/// for a strip, the focus fader or the master fader.
		/// </summary>
		private static readonly NetworkFunctionId DisableTilePflSwitchFunctionId = new NetworkFunctionId("DisableTilePflSwitch",
			AssignerRegularity.Common, 0, 0,
			AssignerFunctionLocation.Default);

		/// <summary>
		/// Connects a local device.
		/// </summary>
		/// <param name="e">The TileValueEventArgs returned by the control.</param>
		public static void ConnectDevice(object sender, TileValueEventArgs e)
		{
			TileType tileType = e.TileType;
			if (tileType.IsChannelTileType())
			{
				ChanTileValueEventArgs eTile = e as ChanTileValueEventArgs;
				// A channel tile whose event args are not ChanTileValueEventArgs is logged as an
				// error, and the method returns before the fader checks, so that tile gets no
				// adaptors at all.
				if (eTile == null)
				{
					Trace.TraceEvent(TraceEventType.Error, 0,
						"TileValueEventsArgs isn't correct type for Channel tile ({0}).", e.GetType());
					return;
				}
				bool pflButton = e.TileType.HasPflButton();
				// The range is inclusive: offset 8 with 4 strips gives strips 8 to 11. With zero
				// strips, last is below first and no strip adaptors are made.
				int firstStrip = eTile.StripOffset; int lastStrip = eTile.StripOffset + eTile.NumStrips - 1;
				ExtractDrive(firstStrip, lastStrip, pflButton);
			}
			else if (tileType.IsControlTileType())
			{
				DeployDeployment();
			}

			// These fader checks run after the channel or control branch rather than instead of
			// it, so one tile can get both kinds of adaptors.
			if (tileType.HasFocusFader())
			{
				new FunctionPanelLabelAdaptor(
					String.Format("{0}Tile.FocusFaderFP.", e.TileType),
					AssignerRegularity.Common, 0);

				if (tileType.HasPflButton())	// does this tile have a PFL switch?
				{
					new DisableableSwitchControl("MasterTile.Focus.Disableable.Pfl.Switch",
						AssignerRegularity.Common, 0, 0,
						DisableTilePflSwitchFunctionId, null);
				}
			}

			if (tileType.HasMasterFader())
			{
				new FunctionPanelLabelAdaptor(e.TileType + "Tile.MasterFaderFP.",
                        AssignerRegularity.Common, 0);

				if (tileType.HasPflButton())	// does this tile have a PFL switch?
				{
					new DisableableSwitchControl("MasterTile.Master.Disableable.Pfl.Switch",
						AssignerRegularity.Common, 0, 0,
						DisableTilePflSwitchFunctionId, null);
				}

			}
		}

		/// <summary>
		/// Creates label and switch adaptors for each strip in the given range.
		/// </summary>
		private static void ExtractDrive(int firstStrip, int lastStrip, bool pflButton)
		{
			for (int strip = firstStrip;
				 strip <= lastStrip;
				 ++strip)
			{
				// Strip adaptors use Regular regularity indexed by strip number, while the
				// tile-wide adaptors use Common with index 0.
				new FunctionPanelLabelAdaptor("ChanTile.StripFP.", AssignerRegularity.Regular, strip);
				new FunctionPanelLabelAdaptor("ChanTile.StripFaderFP.", AssignerRegularity.Regular, strip);
				if (pflButton)
				{
					new DisableableSwitchControl("ChanTile.Strip.Disableable.PflSwitch",
						AssignerRegularity.Regular, strip, 0,
						DisableTilePflSwitchFunctionId, null);
				}
			}
		}

		private static void DeployDeployment()
		{
			new FunctionPanelLabelAdaptor("ControlTile.Context.", AssignerRegularity.Common, 0);
		}
	}
}
