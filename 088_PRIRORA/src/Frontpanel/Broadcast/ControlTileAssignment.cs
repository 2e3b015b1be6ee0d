namespace Frontpanel.Broadcast
{
    using PRIRORA.AssignerLib;
    using PRIRORA.ControlSurfaceInfo;
    using PRIRORA.FrontPanel.Shared.Functions;
    using PRIRORA.FrontPanel.Shared.TileManagement;
    using System;
    using System.Collections.Generic;
    using PRIRORA.GraphicsAssignerLib;
    using PRIRORA.GraphicsAssignerLib.GroupAssigners;
    using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    using PRIRORA.FrontPanel.Shared.Query;
    using PRIRORA.AssignerLib.FunctionViewer;
    using static PRIRORA.RalneRen.Platform.SettingsViewer.AppNetworkModeSettingsViewer;

    /// <summary>
    /// The tile assignment of the control tile.
    /// </summary>
    internal class ControlTileAssignment : TileAssignment
    {
        /// <summary>
        /// The assigner for control tile's system control and test functions.
        /// </summary>
        private readonly TileStaticGroupAssigner systemGroupAssigner;

        /// <summary>
        /// The assigner for control tile's per surface context functions.
        /// </summary>
        private readonly ContextGroupAssigner perSurfaceContextGroupAssigner;

        /// <summary>
        /// The assigner for control tile's context control and test functions.
        /// </summary>
        private readonly TileStaticGroupAssigner contextGroupAssigner;

        /// <summary>
        /// The assigner for control tile's user key control and test functions.
        /// </summary>
        private readonly TileStaticGroupAssigner userKeyGroupAssigner;

        /// <summary>
        /// Control for managing local mode and network mode.
        /// </summary>
        private readonly AppNetworkModeViewerControl appModeControl;

        /// <summary>
        /// The application mode lock control
        /// </summary>
        private readonly object appModeLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlTileAssignment"/> class.
        /// </summary>
        /// <param name="tileId"> The tile ID.</param>
        /// <param name="systemModels"> The systemModels.</param>
        public ControlTileAssignment(int tileId, IEnumerable<Model> systemModels) : base(tileId)
        {
            // A single disabler is shared by the context, system and user-key assigners so that
            // all three follow the same system models.
            var systemModelGroupAssignerDisabler = new SystemModelGroupAssignerDisabler(systemModels);

            //// PerSurfaceContextControls
            this.perSurfaceContextGroupAssigner = new ContextGroupAssigner(
                "ControlTileContextControls.PerSurface",
                AssignerRegularity.Corporate,
                0,
                0,
                "StripFPFunctions.Path",
                "StripFPMatrixFunctions",
                AssignerRegularity.None,   // All Globals
                0,
                0);

            //// Assign the Context functions shared between selected strips
            this.contextGroupAssigner = new TileStaticGroupAssigner(
                "ControlTile.ContextControls",
                AssignerRegularity.Corporate,
                0,
                0,
                "ControlTile.ContextFunctions",
                AssignerRegularity.All,
                0,
                0,
                "ControlTile.ContextTestFunctions",
                AssignerRegularity.All,
                0,
                0,
                systemModelGroupAssignerDisabler);

            //// Assign the System functions for the control tile
            this.systemGroupAssigner = new TileStaticGroupAssigner(
                "ControlTile.SystemControls",
                AssignerRegularity.Corporate,
                0,
                0,
                "ControlTile.SystemFunctions",
                AssignerRegularity.All,
                0,
                0,
                "ControlTile.SystemTestFunctions",
                AssignerRegularity.All,
                0,
                0,
                systemModelGroupAssignerDisabler);

            //// Assign the User Key functions for the console
            this.userKeyGroupAssigner = new TileStaticGroupAssigner(
                "ControlTile.UserKeyControls",
                AssignerRegularity.Corporate,
                0,
                0,
                "ControlTile.UserKeyFunctions",
                AssignerRegularity.Global,
                0,
                0,
                "ControlTile.UserKeyTestFunctions",
                AssignerRegularity.All,
                0,
                0,
                systemModelGroupAssignerDisabler);

            // This runs after all assigners are constructed; DoAssignment skips any that are null.
            this.DoAssignment();

            // The subscription and first call are made under the lock, so a ValueChanged raised
            // meanwhile waits. The initial assignment then always runs before any event-driven
            // one.
            lock (this.appModeLock)
            {
                this.appModeControl = TheSettingsViewer.AppModeData;
                this.appModeControl.ValueChanged += this.AppModeChanged;
                // This is called directly so the brightness controls are assigned for the current
                // mode without waiting for a change event.
                this.AppModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Assigns the brightness controls for the current application network mode.
        /// </summary>
        /// <param name="sender"> The source of the event.</param>
        /// <param name="e"> Event data.</param>
        private void AppModeChanged(object sender, EventArgs e)
        {
            // Serialises reassignment between the constructor and ValueChanged callbacks, which
            // may come on other threads. Monitor is re-entrant, so the call from the constructor
            // does not deadlock.
            lock (this.appModeLock)
            {
                AppNetworkModeValueEventArgs modeData = this.appModeControl.ModeDataValue;
                // With no mode data yet, the previous brightness assignment is left in place.
                if (modeData == null)
                {
                    return;
                }

                // Network mode puts the brightness functions on the middle row; every other mode
                // uses the top row.
                var location = modeData.Mode == AppNetworkMode.Network
                    ? AssignerFunctionLocation.MiddleRow
                    : AssignerFunctionLocation.TopRow;

                // Stage maps to Special, Studio to SpecialOne, and any other mode to Normal.
                AssignerRegularity regularity = modeData.Mode == AppNetworkMode.Stage
                    ? AssignerRegularity.Special
                    : modeData.Mode == AppNetworkMode.Studio
                        ? AssignerRegularity.SpecialOne
                        : AssignerRegularity.Normal;

                // With no connection index, bank 0 is used.
                int connectionIndex = modeData.ConnectionIndex.HasValue ? modeData.ConnectionIndex.Value : 0;

                // Surface and screen brightness are reassigned together, so both always reflect
                // the same mode, bank and row.
                Assigner.TheAssigner.AssignByName(
                    "ControlTile.Console.Brightness.Surface.Position",
                    AssignerRegularity.Normal,
                    0,
                    0,
                    AssignerControlLocation.MiddleRow,
                    "SurfaceBrightness",
                    regularity,
                    connectionIndex,
                    0,
                    location);
                Assigner.TheAssigner.AssignByName(
                    "ControlTile.Console.Brightness.Screen.Position",
                    AssignerRegularity.Normal,
                    0,
                    0,
                    AssignerControlLocation.MiddleRow,
                    "ScreenBrightness",
                    regularity,
                    connectionIndex,
                    0,
                    location);
            }
        }

        /// <summary>
        /// Sets the test mode of the control tile's group assigners.
        /// </summary>
        protected sealed override void DoAssignment()
        {
            if (this.systemGroupAssigner != null)
            {
                this.systemGroupAssigner.SetTestMode(this.InTestMode);
            }

            if (this.contextGroupAssigner != null)
            {
                this.contextGroupAssigner.SetTestMode(this.InTestMode);
            }

            if (this.userKeyGroupAssigner != null)
            {
                this.userKeyGroupAssigner.SetTestMode(this.InTestMode);
            }
        }
    }
}
