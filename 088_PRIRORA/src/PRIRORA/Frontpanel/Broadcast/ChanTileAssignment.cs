namespace PRIRORA.Frontpanel.Broadcast
{
    using AssignerLib;
    using ControlSurfaceInfo;
    using FrontPanel.Shared.Functions;
    using FrontPanel.Shared.TileManagement;
    using FrontPanel.Shared.Query;
    using Severity;
    using GraphicsAssignerLib;
    using GraphicsAssignerLib.GroupAssigners;
    using GraphicsAssignerLib.SelectSwitchManager;
    using System.Collections.Generic;
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;

	/// <summary>
	/// The tile assignment of each tile.
	/// </summary>
	public partial class ChanTileAssignment : TileAssignment
    {
        #region Private Fields

        /// <summary>
        /// The assigner for tile's master bay control and test functions.
        /// </summary>
        private readonly TileStaticGroupAssigner tileBayControlGroupAssigner;

        /// <summary>
        /// The assigner for tile's strip control and test functions.
        /// </summary>
        private readonly TileBankGroupAssigner banksGroupAssigner;

        /// <summary>
        /// The assigner for tile's master bay's query controls.
        /// </summary>
        private readonly TileQueryBankGroupAssigner queryControlsGroupAssigner;

        /// <summary>
        /// Reference of the quick scroll selector.
        /// </summary>
        private static readonly TileQuickScrollSelector quickSelector = new TileQuickControlScrollSelector();

        /// <summary>
        /// Severity Trace-Source for this class
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ChanTileAssignment");

        /// <summary>
        /// The tile information, strip type and strip count.
        /// </summary>
        private readonly TileType tileType;

        /// <summary>
        /// The strip select switch IDs.
        /// </summary>
        private readonly List<NetworkControlId> selectFilterId = new List<NetworkControlId>();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ChanTileAssignment"/> class.
        /// </summary>
        /// <param name="tileId">The tile ID.</param>
        /// <param name="tileType">The tile information, strip type and count.</param>
        /// <param name="bayRegular">The tile bank.</param>
        /// <param name="numStrips">The number of strips on the tile.</param>
        /// <param name="stripOffset">The global offset of the strips on the tile.</param>
        public ChanTileAssignment(int tileId, TileType tileType, int bayRegular, int numStrips, int stripOffset)
            : base(tileId)
        {
            // Stored before any assigner is built, because group and function names below are made
            // from tileType.ToString().
            this.tileType = tileType;

            //// Create a master follows strip groupassigner
            new AppifiedFlipAndFollowGroupAssigner(tileId, stripOffset, bayRegular, Singleton<QueryManager>.Instance, true);

            //// Register the assigner functions for the strip encoder label on the console tile
            BroadcastStripEncoderLabelGroupAssigner.RegisterChanTile(tileId, bayRegular);

            ////
            //// Assign Tile Bay Controls
            ////
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Assigning ChanTileBayFunctions");
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, " Quickscroller is {0}", quickSelector == null ? "null" : "valid");

            this.tileBayControlGroupAssigner = new TileStaticGroupAssigner(
                tileType.ToString() + "TileBayControls",
                AssignerRegularity.Tile,
                bayRegular,
                0,
                "ChanTileBayFunctions",
                AssignerRegularity.Tile,
                bayRegular,
                0,
                tileType.ToString() + "TileBayTestFunctions",
                AssignerRegularity.Tile,
                bayRegular,
                0,
                null);

            // The query controls are given the QueryManager singleton shared with the
            // flip-and-follow assigner above.
            this.queryControlsGroupAssigner = new TileQueryBankGroupAssigner(
                 tileType.ToString() + "Tile.QueryControls",
                 AssignerRegularity.General,
                 "ChanTile.QueryFunctions",
                 "ChanTile.DisableQueryFunctions",
                 bayRegular,
                 tileId,
                 tileType.ToString() + "Tile.QueryTestFunctions",
                 true,
                 Singleton<QueryManager>.Instance);

            this.banksGroupAssigner = new TileBankGroupAssigner(
                tileType.ToString() + "TileStripControls",
                AssignerRegularity.General,
                "ChanTileStripFunctions",
                bayRegular,
                tileId,
                tileType.ToString() + "TileStripTestFunctions",
                true);

            // Each strip's select switch id uses a global index, stripOffset + n. With stripOffset
            // 8 and 4 strips, the ids are 8..11.
            for (int n = 0; n < numStrips; n++)
            {
                //// Add to Autoselect
                this.selectFilterId.Add(new NetworkControlId(tileType.ToString() + "Tile.Strip.SelectSwitch", AssignerRegularity.General, stripOffset + n, 0, AssignerControlLocation.MiddleRow));
            }

            // This is a lazy Select, so HideServer runs each time AddBank's consumer enumerates
            // selectFns.
            IEnumerable<NetworkFunctionId> selectFns = this.selectFilterId.Select(HideServer);

            // The tile's strip select switches are registered under its bay bank with the strip
            // bank assigner, so the select switch manager can take them over.
            TileSelectSwitchManager.Instance.AddBank(
               bayRegular,
               selectFns,
               this.banksGroupAssigner);

            // Runs last, once every group assigner field is set.
            this.DoAssignment();
        }
        #endregion
    }
}
