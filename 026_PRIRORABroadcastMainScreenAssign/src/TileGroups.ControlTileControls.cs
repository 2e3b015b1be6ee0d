/*
 * Describes the control-tile layout as four control groups, each created with
 * AssignerRegularity.Corporate, the values 0 and 0, and AssignerControlLocation.GROUP: console
 * system controls, a nested per-surface context group, panel-console context controls, and
 * soft-key controls. Every control is added by name with AssignerControlLocation.FROM_DEFINITION.
 * The per-surface group is a four-level chain (PerSurface, Section, Page, Group), and its controls
 * sit only in the innermost level. The soft-key group is built from a ControlGroupSpecifier
 * instead of a plain name. Its controls come from a loop whose length is set by the
 * Control512GroupId soft-key count. All groups are held in local variables of OrderOutline.
 */
using System;

using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders {
    /// <summary>
    /// Group Builder for the control tiles.
    /// </summary>
    public partial class TileGroups : GroupBuilder {



        // Order the different types of control tile groups
        private void OrderOutline() {

            // System-control group. Its controls are added in the listed order and pass null for
            // the regularity argument, unlike the panel-console controls further down.
            ControlGroup consoleSysControlPos = new ControlGroup("ControlTile.SystemControls", AssignerRegularity.Corporate, 0, 0, AssignerControlLocation.GROUP);

            // add controls at this point
            consoleSysControlPos.AddControl("ControlTile.Console.Brightness.Screen.Switch", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            // Screen brightness has three entries: the switch added just above, this .PH variant
            // of it, and the touch control below.
            consoleSysControlPos.AddControl("ControlTile.Console.Brightness.Screen.Switch.PH", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            // The touch entry completes the screen-brightness trio before the surface trio begins.
            consoleSysControlPos.AddControl("ControlTile.Console.Brightness.Screen.Touch", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Surface brightness repeats the screen pattern exactly: switch, .PH variant, then
            // touch.
            consoleSysControlPos.AddControl("ControlTile.Console.Brightness.Surface.Switch", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleSysControlPos.AddControl("ControlTile.Console.Brightness.Surface.Switch.PH", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleSysControlPos.AddControl("ControlTile.Console.Brightness.Surface.Touch", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Redundancy has a single switch and no status or label entries.
            consoleSysControlPos.AddControl("ControlTile.Console.Redundancy.Switch", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Power has one switch, followed by two separate status entries.
            consoleSysControlPos.AddControl("ControlTile.Console.Power.Switch", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // StatusA and StatusB are added as distinct controls right after the power switch.
            consoleSysControlPos.AddControl("ControlTile.Console.Power.StatusA", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleSysControlPos.AddControl("ControlTile.Console.Power.StatusB", null, null, null, AssignerControlLocation.FROM_DEFINITION);


            // per surface context controls

            ControlGroup consoleControlPerSurfacePos = new ControlGroup("ControlTileContextControls.PerSurface", AssignerRegularity.Corporate, 0, 0, AssignerControlLocation.GROUP);

            // The section level is created and attached to the per-surface group at once, forming
            // the first step of the nesting chain.
            ControlGroup consoleControlPerSurfaceSectionPos = new ControlGroup("ControlTileContextControlsSection", AssignerRegularity.Corporate, 0, 0, AssignerControlLocation.GROUP);
            consoleControlPerSurfacePos.AddControlGroup(consoleControlPerSurfaceSectionPos);

            // The page level is attached beneath the section level.
            ControlGroup consoleControlPerSurfacePagePos = new ControlGroup("ControlTileContextControlsPage", AssignerRegularity.Corporate, 0, 0, AssignerControlLocation.GROUP);
            consoleControlPerSurfaceSectionPos.AddControlGroup(consoleControlPerSurfacePagePos);

            // Innermost level of the chain. Every FPAdaptor control below is added here, so the
            // outer groups reach these controls only through nesting.
            ControlGroup consoleControlPerSurfaceGroupPos = new ControlGroup("ControlTileContextControlsGroup", AssignerRegularity.Corporate, 0, 0, AssignerControlLocation.GROUP);
            consoleControlPerSurfacePagePos.AddControlGroup(consoleControlPerSurfaceGroupPos);

            // types
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.Title", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Top-left switch and its label form a pair. The same switch-then-label pairing
            // repeats for bottom-left and bottom-right.
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.TopLeftSwitch", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.TopLeftLabel", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // The encoder block groups the encoder, its press action, and a label for each, in
            // that order.
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.Encoder", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.EncoderPress", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.EncoderLabel", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.EncoderPressLabel", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            // The fader backstop is added at the end of the encoder block, before the bottom
            // switches.
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.FaderBackstop", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Bottom-left switch and label pair.
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.BottomLeftSwitch", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.BottomLeftLabel", null, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Bottom-right switch and label pair; it is the last entry of the per-surface group.
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.BottomRightSwitch", null, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPerSurfaceGroupPos.AddControl("ControlTile.Context.FPAdaptor.BottomRightLabel", null, null, null, AssignerControlLocation.FROM_DEFINITION);


            // context controls (PanelConsole)
            ControlGroup consoleControlPanelConsolePos = new ControlGroup("ControlTile.ContextControls", AssignerRegularity.Corporate, 0, 0, AssignerControlLocation.GROUP);

            // types
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Display", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Panel-console controls pass AssignerRegularity.Corporate as the second argument
            // instead of null. The display entry above has four sub-entries, and this is the first
            // of them.
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Display.FlipToFader", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Display.ShowFollowDetail", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Display.QueriedPathLabel", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Display.QueryState", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);

            // A single context label sits between the display entries and the switch and encoder
            // entries.
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Label", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Top-left switch, followed by its own .Label entry.
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.TopLeftSwitch", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.TopLeftSwitch.Label", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);

            // The encoder has three entries here (position, switch, touch), where the per-surface
            // group uses encoder, press and labels instead.
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Encoder.Position", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Encoder.Switch", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.Encoder.Touch", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Bottom-left switch and its label.
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.BottomLeftSwitch", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.BottomLeftSwitch.Label", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);

            // Bottom-right switch and its label close the panel-console list.
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.BottomRightSwitch", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);
            consoleControlPanelConsolePos.AddControl("ControlTile.Context.BottomRightSwitch.Label", AssignerRegularity.Corporate, null, null, AssignerControlLocation.FROM_DEFINITION);


            // softkeys
            ControlGroup consoleControlSoftKeysPos = new ControlGroup(new ControlGroupSpecifier(AssignerRegularity.Corporate, 0, 0).ToControlGroupId("ControlTile.UserKeyControls"), AssignerControlLocation.GROUP);

            // Key numbers run from 1 up to the soft-key count, inclusive. With a count of 4, keyNo
            // takes 1, 2, 3, 4, and 12 controls are added. With a count of 0 the loop body never
            // runs and the group stays empty.
            for (int keyNo = 1; keyNo <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Control512GroupId); keyNo++) {
                // Each key adds the same three control names. Only the key number, passed as the
                // fourth argument, differs between iterations.
                consoleControlSoftKeysPos.AddControl("ControlTile.UserKeys.Display", null, null, keyNo, AssignerControlLocation.FROM_DEFINITION);
                consoleControlSoftKeysPos.AddControl("ControlTile.UserKeys.Display.SwitchLabel", null, null, keyNo, AssignerControlLocation.FROM_DEFINITION);
                consoleControlSoftKeysPos.AddControl("ControlTile.UserKeys.Switch", null, null, keyNo, AssignerControlLocation.FROM_DEFINITION);
            }
        }
    }
}
