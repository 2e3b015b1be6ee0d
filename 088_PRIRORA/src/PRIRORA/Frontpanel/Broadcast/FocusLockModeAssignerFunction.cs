/*
 * A front-panel switch function that asks its manager to flip the focus lock mode on each push.
 * The manager's project item then drives this function's LED to show whether the control tile is
 * linked.
 */
namespace PRIRORA.Frontpanel.Broadcast
{
    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.FrontPanel.Shared.Functions;
    using PRIRORA.FrontPanel.Shared.Query;
    using PRIRORA.GraphicsAssignerLib.GroupAssigners;
    using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
    using PRIRORA.NetworkTypes;
    using PRIRORA.ProjectLib;
    using static PRIRORA.RalneRen.Platform.SettingsViewer.AppNetworkModeSettingsViewer;
    using PRIRORA.Utils;

    public class FocusLockModeAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// This single legend is added in the constructor.
        /// </summary>
        private static readonly string[] Tooltips = { "Link Channel Control Tile" };
        private readonly FocusLockModeManager manager;

        public FocusLockModeAssignerFunction(FocusLockModeManager masterFadersManager)
            : base("FocusLockMode", AssignerRegularity.Normal, 0, 0, DisplayAs.AsFloat, null, InputValidity.Relative, OutputValidity.Relative, DisplayUnits.None, LedColourType.Off, true)
        {
            this.AddLegends(Tooltips);
            this.manager = masterFadersManager;
        }

        protected override void Input(ValueEventArgs e)
        {
            // Only a switch event of type Push acts. Any other switch event type, and any
            // non-switch input, is ignored, so each push calls ToggleMode once.
            if (!(e is SwitchValueEventArgs switchValue) || switchValue.SwitchValue != SwitchEventType.Push)
            {
                return;
            }

            this.manager.ToggleMode();
        }
    }
}
