/*
 * An extension assignment holding three fixed-name group assigners for ControlTileTs300: user A
 * keys, user B keys and system. All three use the enable-state source handed in by the owner. The
 * constructor runs DoAssignment with its default of false, so the groups begin outside test mode.
 * After that, the owning tile assignment passes its own test mode on each call.
 */
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
    internal class DeviceServicePaneEditor : IExtensionTileAssignment
    {
        private readonly TileStaticGroupAssigner valuesDisposed;
        private readonly TileStaticGroupAssigner currentPath;
        private readonly TileStaticGroupAssigner currentWindow;

        public DeviceServicePaneEditor(IHasGroupAssignmentEnableState valuesDisposed)
        {
            // Inside this constructor the bare name valuesDisposed is the enable-state parameter,
            // and only this.valuesDisposed names the field. All three assigners therefore receive
            // the parameter.
            this.valuesDisposed =
                new TileStaticGroupAssigner("ControlTileTs300.UserAKeyControls",
                    AssignerRegularity.Instance, 0, 0, "ControlTileTs300.UserAKeyFunctions",
                    AssignerRegularity.Instance, 0, 0,
                    "ControlTileTs300.UserAKeyTestFunctions", AssignerRegularity.Instance, 0,
                    0, valuesDisposed);

            currentPath =
                new TileStaticGroupAssigner("ControlTileTs300.UserBKeyControls",
                    AssignerRegularity.Instance, 0, 0, "ControlTileTs300.UserBKeyFunctions",
                    AssignerRegularity.Instance, 0, 0,
                    "ControlTileTs300.UserBKeyTestFunctions", AssignerRegularity.Instance, 0,
                    0, valuesDisposed);

            currentWindow =
                new TileStaticGroupAssigner("ControlTileTs300.SystemControls",
                    AssignerRegularity.Instance, 0, 0, "ControlTileTs300.SystemFunctions",
                    AssignerRegularity.Instance, 0, 0,
                    "ControlTileTs300.SystemTestFunctions", AssignerRegularity.Instance, 0, 0,
                    valuesDisposed);
            // Runs with inTestMode = false, once all three fields are set.
            DoAssignment();
        }

        /// <summary>
        /// The default parameter lets the constructor call this without an argument. The owner
        /// passes its InTestMode instead.
        /// </summary>
        public void DoAssignment(bool inTestMode = false)
        {
            valuesDisposed?.SetTestMode(inTestMode);
            currentPath?.SetTestMode(inTestMode);
            currentWindow?.SetTestMode(inTestMode);
        }
    }
}
