/*
 * Sets up the TcrPowerTile with two assigners. One is a static group with no enable-state source,
 * so it is not tied to any system model. The other is a function-static group for the stow
 * functions. DoAssignment pushes the current test mode into both, but the constructor does not
 * call it.
 */
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
    internal class TextFilePaneEditor : PRIRORA.ControlSurfaceInfo.TileAssignment
    {
        private readonly TileStaticGroupAssigner messageEnabled;

        private readonly TileFunctionStaticGroupAssigner childCaption;

        public TextFilePaneEditor(int valuesDisposed) : base(valuesDisposed)
        {
            // The typed null passes no enable-state source and fixes which constructor overload
            // binds.
            messageEnabled =
                new TileStaticGroupAssigner("TcrPowerTile.Controls", AssignerRegularity.Instance,
                    0, 0, "TcrPowerTile.Functions", AssignerRegularity.Instance, 0, 0,
                    "TcrPowerTile.TestFunctions", AssignerRegularity.Instance, 0, 0,
                    (IHasGroupAssignmentEnableState)null);
            // This assigner takes the function set first, then the controls, then the test
            // controls.
            childCaption = new TileFunctionStaticGroupAssigner("TcrPowerTile.Stow.Functions",
                AssignerRegularity.Instance, 0, 0, "TcrPowerTile.Stow.Controls",
                AssignerRegularity.Instance, 0, 0, "TcrPowerTile.Stow.TestControls",
                AssignerRegularity.Instance, 0, 0);
        }

        /// <summary>
        /// Each assigner is null-checked before its test mode is set.
        /// </summary>
        protected sealed override void DoAssignment()
        {
            if (messageEnabled != null)
            {
                messageEnabled.SetTestMode(InTestMode);
            }

            if (childCaption != null)
            {
                childCaption.SetTestMode(InTestMode);
            }
        }
    }
}
