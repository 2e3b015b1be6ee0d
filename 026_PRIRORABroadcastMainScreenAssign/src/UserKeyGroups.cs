/*
 * Builds soft-key assignment groups for eight SoftKeyGroupId values. Control groups are built
 * twice, for MainScreen and SmallScreen, with the location appended to each name, while function
 * groups are built once per soft-key group. In both cases a parent group at screenIndex 0 gets one
 * child per soft key, numbered 1 to NumberOfSoftKeys. Each function child is also registered with
 * SoftKeyFunctionGroupManager under its SoftKeyGroupId.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class UserKeyGroups : GroupBuilder
    {
        public UserKeyGroups()
        {
        }

        protected override void BuildControlGroups()
        {
            BuildUserKeyControlGroups(AssignerControlLocation.MainScreen);
            BuildUserKeyControlGroups(AssignerControlLocation.SmallScreen);
        }

        protected override void BuildFunctionGroups()
        {
            BuildUserKeyFunctionGroups();
        }

        /// <summary>
        /// Child groups reuse the parent's name and are told apart only by screenIndex. Children
        /// start at 1, so they never share the parent's index of 0.
        /// </summary>
        private void BuildUserKeyControlGroup(string controlGroupName, SoftKeyGroupId softKeyGroupId, AssignerControlLocation controlLocation)
        {
            var theUserKeySoftKeyNameAndIndexControlGroups = new ControlGroup(controlGroupName,
                    AssignerRegularity.AFL, channel:0, screenIndex:0,
                    controlLocation: controlLocation);

            string groupName = SoftKeyGroupIdUtils.GetGroupName(softKeyGroupId);

            // The upper bound is inclusive, and a soft-key group with zero keys gives a parent
            // with no children.
            for (int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(softKeyGroupId); ++i)
            {
                var theUserKeySoftKeyGroup =
                    new ControlGroup(controlGroupName, AssignerRegularity.AFL, channel:0, screenIndex:i, controlLocation:controlLocation);

                // Both controls of a key carry its index, so key 3 gets groupName + "_DisplayName"
                // and groupName + "_DisplayIndex" at screenIndex 3.
                theUserKeySoftKeyGroup.AddControl(groupName + "_DisplayName", screenIndex:i);
                theUserKeySoftKeyGroup.AddControl(groupName + "_DisplayIndex", screenIndex: i);

                theUserKeySoftKeyNameAndIndexControlGroups.AddControlGroup (theUserKeySoftKeyGroup);
            }
        }

        private void BuildUserKeyControlGroups(AssignerControlLocation controlLocation)
        {
            // The suffix keeps the two locations' groups apart, for example
            // "ControlTileUserKeySelectionControls_MainScreen".
            string suffix = "_" + controlLocation;
            BuildUserKeyControlGroup("ControlTileUserKeySelectionControls" + suffix, SoftKeyGroupId.Control512GroupId, controlLocation);
            BuildUserKeyControlGroup("MasterTileUserKeySelectionControls" + suffix, SoftKeyGroupId.Master512GroupId, controlLocation);
            BuildUserKeyControlGroup("SmallScreenUserKeySelectionControls" + suffix, SoftKeyGroupId.SmallScreen256GroupId, controlLocation);
            BuildUserKeyControlGroup("UserAUserKeySelectionControls" + suffix, SoftKeyGroupId.Ts300UserAGroupId, controlLocation);
            BuildUserKeyControlGroup("UserBUserKeySelectionControls" + suffix, SoftKeyGroupId.Ts300UserBGroupId, controlLocation);
            BuildUserKeyControlGroup("UserCUserKeySelectionControls" + suffix, SoftKeyGroupId.Ts300UserCGroupId, controlLocation);
            BuildUserKeyControlGroup("MasterTileMuteUserKeySelectionControls" + suffix, SoftKeyGroupId.MuteGroupId, controlLocation);
            BuildUserKeyControlGroup("ChannelViewPopoutUserKeySelectionControls" + suffix, SoftKeyGroupId.ChannelViewGroupId, controlLocation);
        }

        private void BuildUserKeyFunctionGroup(string functionGroupName, SoftKeyGroupId softKeyGroupId)
        {
            // Unlike the control names, the function group name has no location suffix, because it
            // is built once per soft-key group.
            var theUserKeySoftKeyFunctionGroups = new FunctionGroup(functionGroupName, AssignerRegularity.AFL, channel:0, screenIndex:0);

            for (int i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(softKeyGroupId); ++i)
            {
                var theUserKeySoftKeyFunctionGroup =
                    new SoftKeyFunctionGroup(functionGroupName, AssignerRegularity.AFL, channel:0, screenIndex:i);

                // Each child is attached to the parent under its own name, "UserSwitch1",
                // "UserSwitch2" and so on, before its functions are added.
                theUserKeySoftKeyFunctionGroups.AddFunctionGroup(theUserKeySoftKeyFunctionGroup, "UserSwitch" + i);

                theUserKeySoftKeyFunctionGroup.AddSoftKeyLabelFunction(i);
                // Adds a display function for the key number as text, for example "3" for key 3,
                // with its LED off.
                theUserKeySoftKeyFunctionGroup.AddFunction(CommonFunctionStore.GetDisplayFunctionId(i.ToString(),
                                                                                                    LedColourType.Off));

                // Registration happens once per key, so for each SoftKeyGroupId the manager
                // receives NumberOfSoftKeys groups, each after its functions are added.
                SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(softKeyGroupId,
                                                                                   theUserKeySoftKeyFunctionGroup);
            }
        }

        /// <summary>
        /// Covers the same eight soft-key groups, in the same order, as BuildUserKeyControlGroups.
        /// </summary>
        private void BuildUserKeyFunctionGroups()
        {
            BuildUserKeyFunctionGroup("ControlTileUserKeySelectionFunctions", SoftKeyGroupId.Control512GroupId);
            BuildUserKeyFunctionGroup("MasterTileUserKeySelectionFunctions", SoftKeyGroupId.Master512GroupId);
            BuildUserKeyFunctionGroup("SmallScreenUserKeySelectionFunctions", SoftKeyGroupId.SmallScreen256GroupId);
            BuildUserKeyFunctionGroup("UserAUserKeySelectionFunctions", SoftKeyGroupId.Ts300UserAGroupId);
            BuildUserKeyFunctionGroup("UserBUserKeySelectionFunctions", SoftKeyGroupId.Ts300UserBGroupId);
            BuildUserKeyFunctionGroup("UserCUserKeySelectionFunctions", SoftKeyGroupId.Ts300UserCGroupId);
            BuildUserKeyFunctionGroup("MasterTileMuteUserKeySelectionFunctions", SoftKeyGroupId.MuteGroupId);
            BuildUserKeyFunctionGroup("ChannelViewPopoutUserKeySelectionFunctions", SoftKeyGroupId.ChannelViewGroupId);
        }
    }
}
