/*
 * Sets up the control tile's context, system and user key groups, all sharing a disabler built
 * from the given models. It also keeps the two console brightness controls in step with the app
 * network mode. The constructor subscribes to the settings viewer's ValueChanged and runs the
 * handler once. Each run reads the current mode data and reassigns both brightness positions. A
 * private lock object serialises that first run with later change events. DoAssignment pushes test
 * mode to the three static groups only.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;
using static PRIRORA.RalneRen.Platform.SettingsViewer.AppNetworkModeSettingsViewer;

namespace Frontpanel.Broadcast
{
    internal class NetworkTokenPaneEditor : PRIRORA.ControlSurfaceInfo.TileAssignment
    {
        private readonly TileStaticGroupAssigner nodeCollection;

        /// <summary>
        /// Maps per-surface context controls to strip path functions, with matrix functions under
        /// regularity None.
        /// </summary>
        private readonly PRIRORA.GraphicsAssignerLib.ContextGroupAssigner firstMessage;

        private readonly TileStaticGroupAssigner rootFont;

        private readonly TileStaticGroupAssigner firstManager;
        /// <summary>
        /// Mode data source, read afresh on every change.
        /// </summary>
        private readonly AppNetworkModeViewerControl addressMap;

        /// <summary>
        /// Lock object shared by the constructor and ReduceAction.
        /// </summary>
        private readonly object nextMessage = new object();

        public NetworkTokenPaneEditor(int valuesDisposed, IEnumerable<Model> currentPath) : base(valuesDisposed)
        {
            SystemModelGroupAssignerDisabler systemModelDisablerGroupAssigner =
                new SystemModelGroupAssignerDisabler(currentPath);
            firstMessage =
                new PRIRORA.GraphicsAssignerLib.ContextGroupAssigner("ControlTileContextControls.PerSurface",
                    AssignerRegularity.Instance, 0, 0, "StripFPFunctions.Path", "StripFPMatrixFunctions",
                    AssignerRegularity.None, 0, 0);


            rootFont =
                new TileStaticGroupAssigner("ControlTile.ContextControls", AssignerRegularity.Instance, 0,
                    0, "ControlTile.ContextFunctions", AssignerRegularity.Instance, 0,
                    0, "ControlTile.ContextTestFunctions", AssignerRegularity.Instance, 0, 0,
                    systemModelDisablerGroupAssigner);


            nodeCollection =
                new TileStaticGroupAssigner("ControlTile.SystemControls", AssignerRegularity.Instance, 0, 0,
                    "ControlTile.SystemFunctions", AssignerRegularity.Instance, 0, 0,
                    "ControlTile.SystemTestFunctions", AssignerRegularity.Instance, 0, 0,
                    systemModelDisablerGroupAssigner);


            firstManager =
                new TileStaticGroupAssigner("ControlTile.UserKeyControls", AssignerRegularity.Instance, 0, 0,
                    "ControlTile.UserKeyFunctions", AssignerRegularity.Instance, 0, 0,
                    "ControlTile.UserKeyTestFunctions", AssignerRegularity.Instance, 0, 0,
                    systemModelDisablerGroupAssigner);


            DoAssignment();
            // Holding the lock while subscribing and running the first pass makes an early
            // ValueChanged wait until addressMap is set and the first assignment is done.
            lock (nextMessage)
            {
                addressMap = TheSettingsViewer.AppModeData;
                ((FunctionViewerControl)addressMap).ValueChanged += ReduceAction;
                ReduceAction(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recomputes where the brightness functions live from the current network mode, then
        /// reassigns both controls.
        /// </summary>
        private void ReduceAction(object valuesDisposed, EventArgs currentPath)
        {
            lock (nextMessage)
            {
                AppNetworkModeValueEventArgs appNetworkModeValueEventArgs = addressMap.ModeDataValue;
                // Without mode data, the existing brightness assignments are left as they are.
                if (appNetworkModeValueEventArgs == null)
                {
                    return;
                }

                // Dependent mode maps to Control, and every other mode maps to Surface.
                AssignerFunctionLocation location = appNetworkModeValueEventArgs.Mode == AppNetworkMode.Dependent
                    ? AssignerFunctionLocation.Control
                    : AssignerFunctionLocation.Surface;

                // Suspended maps to SuspendedSystemModel, Disabled to DisableSystemModel, and
                // anything else to Instance. For example, Disabled with connection index 3 gives
                // DisableSystemModel and index 3.
                AssignerRegularity initialReference = appNetworkModeValueEventArgs.Mode == AppNetworkMode.Suspended
                    ? AssignerRegularity.SuspendedSystemModel
                    : appNetworkModeValueEventArgs.Mode == AppNetworkMode.Disabled
                        ? AssignerRegularity.DisableSystemModel
                        : AssignerRegularity.Instance;

                // A missing connection index falls back to 0.
                int qrCode = appNetworkModeValueEventArgs.ConnectionIndex.HasValue
                    ? appNetworkModeValueEventArgs.ConnectionIndex.Value
                    : 0;
                // Both controls get the same regularity, index and location. Only the control name
                // and function name differ.
                Assigner.TheAssigner.AssignByName("ControlTile.Console.Brightness.Surface.Position",
                    AssignerRegularity.Instance, 0, 0, AssignerControlLocation.Surface,
                    "SurfaceBrightness", initialReference, qrCode, 0, location);
                Assigner.TheAssigner.AssignByName("ControlTile.Console.Brightness.Screen.Position",
                    AssignerRegularity.Instance, 0, 0, AssignerControlLocation.Surface, "ScreenBrightness",
                    initialReference, qrCode, 0, location);
            }
        }

        /// <summary>
        /// InTestMode is read for each group.
        /// </summary>
        protected sealed override void DoAssignment()
        {
            if (nodeCollection != null)
            {
                nodeCollection.SetTestMode(InTestMode);
            }

            if (rootFont != null)
            {
                rootFont.SetTestMode(InTestMode);
            }

            if (firstManager != null)
            {
                firstManager.SetTestMode(InTestMode);
            }
        }
    }
}
