/*
 * Sets up the master tile with seven group assigners under fixed "MasterTile." names. The groups
 * cover the main controls, mute, user keys, the master fader with its setup, and the focus fader
 * with its setup. All seven share one disabler built from the given models. The two fader groups
 * are path selectors with different wiring. The master fader has no lock state or query handler,
 * while the focus fader has both. The constructor ends by calling DoAssignment, which pushes
 * InTestMode into each group in construction order.
 */
using System.Collections.Generic;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace Frontpanel.Broadcast
{
    internal class FunctionScopePaneEditor : PRIRORA.ControlSurfaceInfo.TileAssignment
    {
        private readonly TileStaticGroupAssigner nameHeader;

        private readonly TileStaticGroupAssigner userDataID;

        private readonly TileStaticGroupAssigner optionsID;

        /// <summary>
        /// Master fader path selector.
        /// </summary>
        private readonly TileMultiplePathSelectorGroupAssigner firstFilter;

        /// <summary>
        /// Focus fader path selector.
        /// </summary>
        private readonly TileMultiplePathSelectorGroupAssigner idCache;

        /// <summary>
        /// Focus fader setup group.
        /// </summary>
        private readonly TileStaticGroupAssigner previousCategory;

        /// <summary>
        /// Master fader setup group.
        /// </summary>
        private readonly TileStaticGroupAssigner timerPosition;

        public FunctionScopePaneEditor(int valuesDisposed, IEnumerable<Model> currentPath) : base(valuesDisposed)
        {
            // Shared by all seven groups, so they switch together with the system model state.
            SystemModelGroupAssignerDisabler systemModelDisablerGroupAssigner =
                new SystemModelGroupAssignerDisabler(currentPath);

            nameHeader =
                new TileStaticGroupAssigner(
                    "MasterTile.Controls",
                    AssignerRegularity.Instance,
                    0,
                    0, "MasterTile.Functions", AssignerRegularity.Instance,
                    0, 0, "MasterTile.TestFunctions", AssignerRegularity.Instance,
                    0, 0,
                    systemModelDisablerGroupAssigner);

            userDataID =
                new TileStaticGroupAssigner("MasterTile.MuteControls", AssignerRegularity.Instance,
                    0, 0, "MasterTile.MuteFunctions", AssignerRegularity.Instance,
                    0, 0, "MasterTile.MuteTestFunctions", AssignerRegularity.Instance,
                    0, 0, systemModelDisablerGroupAssigner);

            optionsID =
                new TileStaticGroupAssigner("MasterTile.UserKeyControls", AssignerRegularity.Instance,
                    0, 0, "MasterTile.UserKeyFunctions", AssignerRegularity.Instance,
                    0, 0, "MasterTile.UserKeyTestFunctions", AssignerRegularity.Instance,
                    0, 0, systemModelDisablerGroupAssigner);

            // Wired to the master-selected path, the master fader path and master fader setup
            // mode. The function set "MasterFaderFunctions" has no "MasterTile." prefix. The typed
            // nulls leave out a function group, a lock-state id and a query handler, and the casts
            // fix which constructor overload binds. The flag here is false, whereas the focus
            // fader passes true.
            firstFilter =
                new TileMultiplePathSelectorGroupAssigner("MasterTile.MasterFaderControls",
                    AssignerRegularity.Instance, 0, 0, "MasterFaderFunctions",
                    "MasterTile.MasterFaderTestFunctions",
                    AssignerRegularity.Instance, 0, false,
                    new NetworkFunctionId("MasterSelectedPath", AssignerRegularity.Instance, 0, 0,
                        AssignerFunctionLocation.Control),
                    new NetworkFunctionId("MasterFaderPath", AssignerRegularity.Instance, 0, 0,
                        AssignerFunctionLocation.Control),
                    new NetworkFunctionId("SelectMasterFaderSetupModeOn", AssignerRegularity.Instance,
                        0, 0, AssignerFunctionLocation.Control), (FunctionGroupId)null, (NetworkFunctionId)null,
                    (IHandlesQueryEvents)null,
                    systemModelDisablerGroupAssigner);
            // The setup function set "MasterFaderSetupFunctions" is likewise unprefixed.
            timerPosition =
                new TileStaticGroupAssigner(
                    "MasterTile.MasterFaderSetupControls", AssignerRegularity.Instance, 0,
                    0, "MasterFaderSetupFunctions", AssignerRegularity.Instance,
                    0, 0, "MasterTile.MasterFaderSetupTestFunctions", AssignerRegularity.Instance, 0,
                    0, systemModelDisablerGroupAssigner);
            // Matches the focus fader wiring in the per-type tile editor, but with "MasterTile."
            // control names. It adds a local lock state and routes query events to the
            // QueryManager singleton.
            idCache =
                new TileMultiplePathSelectorGroupAssigner("MasterTile.FocusFaderControls",
                    AssignerRegularity.Instance, 0, 0, "FocusFaderFunctions",
                    "MasterTile.FocusFaderTestFunctions",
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

            previousCategory =
                new TileStaticGroupAssigner(
                    "MasterTile.FocusFaderSetupControls",
                    AssignerRegularity.Instance, 0, 0, "FocusFaderSetupFunctions",
                    AssignerRegularity.Instance, 0, 0,
                    "MasterTile.FocusFaderSetupTestFunctions", AssignerRegularity.Instance, 0,
                    0, systemModelDisablerGroupAssigner);
            // Called last, after every field is set, so none of the null checks below skip a group
            // here. Because the override is sealed, no derived class can replace what runs during
            // construction.
            DoAssignment();
        }

        /// <summary>
        /// Each group is checked for null before use, so any assigner not yet created is skipped.
        /// The order follows construction: the master fader setup comes before the focus fader.
        /// </summary>
        protected sealed override void DoAssignment()
        {
            bool inTestMode = InTestMode;
            if (nameHeader != null)
            {
                nameHeader.SetTestMode(inTestMode);
            }

            if (userDataID != null)
            {
                userDataID.SetTestMode(inTestMode);
            }

            if (optionsID != null)
            {
                optionsID.SetTestMode(inTestMode);
            }

            if (firstFilter != null)
            {
                firstFilter.SetTestMode(inTestMode);
            }

            if (timerPosition != null)
            {
                timerPosition.SetTestMode(inTestMode);
            }

            if (idCache != null)
            {
                idCache.SetTestMode(inTestMode);
            }

            if (previousCategory != null)
            {
                previousCategory.SetTestMode(inTestMode);
            }
        }
    }
}
