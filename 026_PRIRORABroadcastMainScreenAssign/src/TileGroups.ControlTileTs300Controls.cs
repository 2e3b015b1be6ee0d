/*
 * Defines the control groups for a TS300 control tile: one group of console system controls, one
 * of User A soft keys and one of User B soft keys with their display labels. Each group is
 * attached at GpioCpm and each control at Loopback. The two soft-key groups size their loops from
 * the soft-key count of their soft-key group.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib.SoftKeys;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : GroupBuilder
    {
        private void DisposeServer()
        {
            ControlGroupSpecifier regularity;

            // Per-control-system regularity with both values 0. It names the two user-key groups,
            // and the system group is given the same values directly.
            regularity = new ControlGroupSpecifier(AssignerRegularity.PerControlSystem, 0, 0);
            var systemControlsGroup = new ControlGroup("ControlTileTs300.SystemControls", AssignerRegularity.PerControlSystem, 0, 0, AssignerControlLocation.GpioCpm);
            systemControlsGroup.AddControl("ControlTileTs300.Console.Redundancy.Switch", controlLocation: AssignerControlLocation.Loopback);
            systemControlsGroup.AddControl("ControlTileTs300.Console.Power.Switch", controlLocation: AssignerControlLocation.Loopback);
            systemControlsGroup.AddControl("ControlTileTs300.Console.Power.StatusA", controlLocation: AssignerControlLocation.Loopback);
            systemControlsGroup.AddControl("ControlTileTs300.Console.Power.StatusB", controlLocation: AssignerControlLocation.Loopback);

            var userAKeyControlsGroup = new ControlGroup(regularity.ToControlGroupId("ControlTileTs300.UserAKeyControls"), AssignerControlLocation.GpioCpm);
            var numKeys = SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserAGroupId);
            // Keys are numbered from 1 through numKeys inclusive, so a count of zero adds no key
            // controls. Each key gets a label and a switch at the same index.
            for (var key=1; key<=numKeys; ++key)
            {
                userAKeyControlsGroup.AddControl("ControlTileTs300.UserAKeys.Switch.Label", controlIndex: key, controlLocation: AssignerControlLocation.Loopback);
                userAKeyControlsGroup.AddControl("ControlTileTs300.UserAKeys.Switch",       controlIndex: key, controlLocation: AssignerControlLocation.Loopback);
            }

            var userBKeyControlsGroup = new ControlGroup(regularity.ToControlGroupId("ControlTileTs300.UserBKeyControls"), AssignerControlLocation.GpioCpm);
            userBKeyControlsGroup.AddControl("ControlTileTs300.UserBKeys.UpperDisplay", controlIndex: 0, controlLocation: AssignerControlLocation.Loopback);
            userBKeyControlsGroup.AddControl("ControlTileTs300.UserBKeys.LowerDisplay", controlIndex: 0, controlLocation: AssignerControlLocation.Loopback);
            numKeys = SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserBGroupId);
            for (var key=1; key<=numKeys; ++key)
            {
                // Label indexes cycle through 0 to 3. For example, keys 1 to 4 map to Upper labels
                // 0 to 3, keys 5 to 8 map to Lower labels 0 to 3, and any key past 4 counts as
                // Lower.
                var index = (key-1) % 4;
                var displayString = key <= 4 ? "Upper" : "Lower";
                userBKeyControlsGroup.AddControl($"ControlTileTs300.UserBKeys.{displayString}Display.Label", controlIndex: index, controlLocation: AssignerControlLocation.Loopback);
                // The switch keeps the 1-based key number, while its label uses the 0-based index
                // computed above.
                userBKeyControlsGroup.AddControl($"ControlTileTs300.UserBKeys.Switch",                      controlIndex: key,   controlLocation: AssignerControlLocation.Loopback);
            }
        }
    }
}
