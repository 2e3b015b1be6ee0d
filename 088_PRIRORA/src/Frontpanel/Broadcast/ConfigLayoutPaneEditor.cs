/*
 * Sets up the assignments for one tile type. Each group name is prefixed by the tile type's
 * ToString(). The main, user C key, focus fader and focus fader setup groups all share one
 * disabler built from the given models. DeviceService tiles also get a DeviceServicePaneEditor
 * extension. DoAssignment pushes the current test mode into every group and into that extension.
 * Unlike the master-tile editor, this constructor does not call DoAssignment itself.
 */
using System.Collections.Generic;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Frontpanel.Broadcast
{
    internal class ConfigLayoutPaneEditor : PRIRORA.ControlSurfaceInfo.TileAssignment
    {
        /// <summary>
        /// The tile's main controls, functions and test functions group, keyed by
        /// "&lt;tileType&gt;.Controls", "&lt;tileType&gt;.Functions" and
        /// "&lt;tileType&gt;.TestFunctions".
        /// </summary>
        private readonly TileStaticGroupAssigner nameHeader;

        private readonly TileStaticGroupAssigner optionsID;

        /// <summary>
        /// Focus fader path selector, wired to the master-selected path, the focus fader path,
        /// setup mode and the local lock state.
        /// </summary>
        private readonly TileMultiplePathSelectorGroupAssigner idCache;

        private readonly TileStaticGroupAssigner previousCategory;

        /// <summary>
        /// Stays null for every tile type except DeviceService, which is why DoAssignment reaches
        /// it with ?.
        /// </summary>
        private readonly IExtensionTileAssignment valuesCollection;

        public ConfigLayoutPaneEditor(int valuesDisposed, TileType currentPath, IEnumerable<Model> currentWindow)
            : base(valuesDisposed)
        {
            // One disabler is shared by every group and by the extension, so they all follow the
            // same enable state derived from the models.
            SystemModelGroupAssignerDisabler systemModelDisablerGroupAssigner =
                new SystemModelGroupAssignerDisabler(currentWindow);

            // For example, TileType.DeviceService yields "DeviceService.Controls",
            // "DeviceService.Functions" and "DeviceService.TestFunctions".
            nameHeader =
                new TileStaticGroupAssigner(currentPath.ToString() + ".Controls", AssignerRegularity.Instance,
                    0, 0, currentPath.ToString() + ".Functions", AssignerRegularity.Instance, 0, 0,
                    currentPath.ToString() + ".TestFunctions", AssignerRegularity.Instance, 0, 0,
                    systemModelDisablerGroupAssigner);

            optionsID =
                new TileStaticGroupAssigner(currentPath.ToString() + ".UserCKeyControls",
                    AssignerRegularity.Instance, 0, 0, currentPath.ToString() + ".UserCKeyFunctions",
                    AssignerRegularity.Instance, 0, 0,
                    currentPath.ToString() + ".UserCKeyTestFunctions", AssignerRegularity.Instance, 0,
                    0, systemModelDisablerGroupAssigner);

            // The function set "FocusFaderFunctions" carries no tile prefix, so every tile type
            // draws on the same focus fader functions. Only the control and test names vary. Query
            // events go to the QueryManager singleton.
            idCache =
                new TileMultiplePathSelectorGroupAssigner(currentPath.ToString() + ".FocusFaderControls",
                    AssignerRegularity.Instance, 0, 0, "FocusFaderFunctions",
                    currentPath.ToString() + ".FocusFaderTestFunctions",
                    AssignerRegularity.Instance, 0, true,
                    new NetworkFunctionId("MasterSelectedPath", AssignerRegularity.Instance, 0, 0,
                        AssignerFunctionLocation.Control),
                    new NetworkFunctionId("FocusFaderPath", AssignerRegularity.Instance, 0, 0,
                        AssignerFunctionLocation.Control),
                    new NetworkFunctionId("SelectFocusFaderSetupModeOn", AssignerRegularity.Instance,
                        0, 0, AssignerFunctionLocation.Control), null,
                    new NetworkFunctionId("FocusFaderLockState", AssignerRegularity.Instance, 0, 0,
                        AssignerFunctionLocation.Local),
                    Singleton<QueryManager>.Instance, systemModelDisablerGroupAssigner);
            // As with the focus fader, the setup function set "FocusFaderSetupFunctions" is
            // unprefixed.
            previousCategory =
                new TileStaticGroupAssigner(
                    currentPath.ToString() + ".FocusFaderSetupControls", AssignerRegularity.Instance, 0,
                    0, "FocusFaderSetupFunctions", AssignerRegularity.Instance, 0, 0,
                    currentPath.ToString() + ".FocusFaderSetupTestFunctions", AssignerRegularity.Instance,
                    0, 0, systemModelDisablerGroupAssigner);

            // Only this tile type adds the TS300 user A/B key and system groups.
            if (currentPath == TileType.DeviceService)
            {
                valuesCollection = new DeviceServicePaneEditor(systemModelDisablerGroupAssigner);
            }
        }

        /// <summary>
        /// InTestMode is read once, so every group and the extension receive the same value within
        /// one pass.
        /// </summary>
        protected override void DoAssignment()
        {
            bool inTestMode = InTestMode;
            nameHeader?.SetTestMode(inTestMode);
            optionsID?.SetTestMode(inTestMode);
            idCache?.SetTestMode(inTestMode);
            previousCategory?.SetTestMode(inTestMode);
            valuesCollection?.DoAssignment(inTestMode);
        }
    }
}
