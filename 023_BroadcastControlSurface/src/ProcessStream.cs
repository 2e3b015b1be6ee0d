/*
 * Creates front-panel label adaptors and PFL disable switch adaptors for a tile, chosen by the
 * tile's type and, for channel tiles, its strip range. ResolveTreeNode first handles the channel
 * or control category, then independently adds focus and master fader adaptors, so one tile can
 * get several groups. Each adaptor is constructed and not kept here.
 */
#region Using directives


using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;

using PRIRORA.AssignerLib.Adaptors;

#endregion

namespace BroadcastControlSurface
{
    static class ProcessStream
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileControlAdaptors");

        /// <summary>
        /// Shared by every PFL disable switch created below, whether for channel strips or for the
        /// focus and master faders.
        /// </summary>
        private static readonly NetworkFunctionId s_disableTilePflSwitchId = new NetworkFunctionId("DisableTilePflSwitch", AssignerRegularity.Common);

        #region Public methods

        public static void ResolveTreeNode(object sender, TileValueEventArgs e)
        {
            // The channel check comes first, so a type that reports both categories gets only the
            // channel adaptors from this branch.
            if (e.TileType.IsChannelTileType())
            {
                ChanTileValueEventArgs chanTileValueEvents = e as ChanTileValueEventArgs;

                if (chanTileValueEvents == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TileValueEventsArgs isn't correct type for Channel tile ({0}).", e.GetType());
                }
                else
                {
                    bool      hasPflButton = e.TileType.HasPflButton();
                    int stripOffset       = chanTileValueEvents.StripOffset;
                    // The strip range is inclusive: StripOffset 8 with NumStrips 4 gives strips 8
                    // through 11, and NumStrips 0 gives an empty range.
                    CreateChannelTileAdaptors(stripOffset, stripOffset + chanTileValueEvents.NumStrips - 1, hasPflButton);
                }
            }
            else if (e.TileType.IsControlTileType())
            {
                CreateControlTileAdaptors();
            }

            // The fader checks run for any tile type, including channel and control tiles, and the
            // focus and master adaptors use index 0 with Common regularity.
            if (e.TileType.HasFocusFader())
            {
                new FunctionPanelLabelAdaptor($"{e.TileType}Tile.FocusFaderFP.", AssignerRegularity.Common, 0);

                if (e.TileType.HasPflButton())
                {
                    new DisableableSwitchControl("MasterTile.Focus.Disableable.Pfl.Switch", AssignerRegularity.Common, 0, 0, s_disableTilePflSwitchId);
                }
            }

            if (e.TileType.HasMasterFader())
            {
                new FunctionPanelLabelAdaptor($"{e.TileType}Tile.MasterFaderFP.", AssignerRegularity.Common, 0);

                if (e.TileType.HasPflButton())
                {
                    new DisableableSwitchControl("MasterTile.Master.Disableable.Pfl.Switch", AssignerRegularity.Common, 0, 0, s_disableTilePflSwitchId);
                }
            }
        }
        #endregion

        #region Private methods

        private static void CreateChannelTileAdaptors(int firstStrip, int lastStrip, bool hasPflButton)
        {
            // Each strip gets two label adaptors, plus one PFL switch when the tile type has a PFL
            // button, all with Label regularity and the strip number as index.
            for (int index = firstStrip; index <= lastStrip; ++index)
            {
                new FunctionPanelLabelAdaptor("ChanTile.StripFP.", AssignerRegularity.Label, index);

                new FunctionPanelLabelAdaptor("ChanTile.StripFaderFP.", AssignerRegularity.Label, index);

                if (hasPflButton)
                {
                    new DisableableSwitchControl("ChanTile.Strip.Disableable.PflSwitch", AssignerRegularity.Label, index, 0, s_disableTilePflSwitchId);
                }
            }
        }

        private static void CreateControlTileAdaptors()
        {
            new FunctionPanelLabelAdaptor("ControlTile.Context.", AssignerRegularity.Common, 0);
        }
        #endregion
    }
}
