/*
 * Builds the assigner function-group trees for the master tile, and the user key selection groups
 * for the control and master tiles, registering soft key groups with the shared
 * SoftKeyFunctionGroupManager.TheInstance. GenerateMasterTileGroupings fills a root group with one
 * group per studio monitor, the cue navigator controls and the focus and master fader adaptors,
 * then builds the mute and user-switch groups and a soft key grid of six slots per key.
 * GenerateUserKeySelectionGroupings gives each control and master soft key its own group holding a
 * placeholder and an empty slot, then sets Automation and Effects as the defaults for keys 1 and
 * 2. Within each group, a slot's position comes from the order of the add calls, and NoFunctionId
 * keeps gaps open. Both methods register groups under Master512GroupId with the same manager
 * instance.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : GroupBuilder
    {
        #region Class Methods

        private void GenerateMasterTileGroupings()
        {
            // The Global 0,0 specifier supplies the ids of every root-level group built here:
            // MasterTile.Functions, the two cue navigator subgroups, both fader adaptor groups,
            // MuteFunctions and UserKeyFunctions.
            FunctionGroupSpecifier rootFunctionGroupSpecifier =
                new FunctionGroupSpecifier(AssignerRegularity.Global, 0, 0);

            FunctionGroup masterTileFunctions =
                new FunctionGroup(rootFunctionGroupSpecifier.ToFunctionGroupId(
                    "MasterTile.Functions"));

            // One studio group is built for each specifier returned for StudioMonitors. If none
            // are returned, no studio groups exist, and the empty slots below become the first
            // entries of masterTileFunctions.
            foreach (FunctionGroupSpecifier studioFunctionGroup
                in GetFunctionGroupSpecifiers(AssignerRegularity.StudioMonitors))
            {
                FunctionGroup studioGroup = new FunctionGroup(studioFunctionGroup.
                    ToFunctionGroupId("MasterTile.Functions.Studio"));

                // Studio groups are added before anything else, so they take the first positions
                // in masterTileFunctions, ahead of the four empty slots and the cue navigator
                // functions.
                masterTileFunctions.AddFunctionGroup(studioGroup, null);

                // Each studio group has four slots: cut state, an empty gap, route name and
                // momentary talkback. These calls pass null in the three positions where the cue
                // navigator calls pass a regularity and two zero indices.
                studioGroup.AddFunction("StudioMonitorCutState", null, null, null,
                    AssignerFunctionLocation.BroadcastRemote);
                studioGroup.AddFunction(NoFunctionId);
                studioGroup.AddFunction("StudioMonitorRouteName", null, null, null,
                    AssignerFunctionLocation.BroadcastRemote);
                studioGroup.AddFunction("Momentary.StudioMonitorTalkbackState", null, null, null,
                    AssignerFunctionLocation.BroadcastRemote);

                // The encoder group's id comes from the same studio specifier, so each studio gets
                // its own level encoder group, placed after that studio's four slots.
                FunctionGroup levelEncoderGroup = new FunctionGroup(studioFunctionGroup.
                    ToFunctionGroupId("MasterTile.Functions.Studio.Encoder.Level"));

                studioGroup.AddFunctionGroup(levelEncoderGroup, null);

                // Level takes the first slot, and the two NoFunctionId entries pad the encoder
                // group to three slots.
                levelEncoderGroup.AddFunction("StudioMonitorMonitorLevel", null, null, null,
                    AssignerFunctionLocation.BroadcastRemote);
                levelEncoderGroup.AddFunction(NoFunctionId);
                levelEncoderGroup.AddFunction(NoFunctionId);
            }

            // These four empty slots and the panelGroupsAssigner group come before the cue navigator
            // functions. Changing their count moves every later master tile control.
            masterTileFunctions.AddFunction(NoFunctionId);
            masterTileFunctions.AddFunction(NoFunctionId);
            masterTileFunctions.AddFunction(NoFunctionId);
            masterTileFunctions.AddFunction(NoFunctionId);
            masterTileFunctions.AddFunctionGroup(panelGroupsAssigner, null);

            // Every cue navigator function uses Broadcast regularity with indices 0,0 and the
            // BroadcastRemote location. Their order here fixes their slots, which start after the
            // panel groups.
            masterTileFunctions.AddFunction("Cue Navigator Group Edit From Press", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunction("Cue Navigator Group Edit", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunction("Cue Navigator Abs", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunction("Cue Navigator Rel", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);

            // Only the hold function's id from each press-hold switch goes into the group, so the
            // slot refers to that function rather than to the switch object. The preview and auto
            // store switches differ only in the first boolean, true here and false below.
            PressHoldSwitch previewSwitch = new PressHoldSwitch("Cue Navigator Preview",
                AssignerRegularity.Broadcast, 0, 0, AssignerFunctionLocation.BroadcastRemote,
                "Cue Navigator Preview.PH", true, false, null, null);
            masterTileFunctions.AddFunction(previewSwitch.HoldAssignerFunction.Id);

            masterTileFunctions.AddFunction("Cue Navigator New", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);

            PressHoldSwitch autoStoreSwitch = new PressHoldSwitch("Cue Navigator Auto Store",
                AssignerRegularity.Broadcast, 0, 0, AssignerFunctionLocation.BroadcastRemote,
                "Cue Navigator Auto Store.PH", false, false, null, null);
            masterTileFunctions.AddFunction(autoStoreSwitch.HoldAssignerFunction.Id);

            masterTileFunctions.AddFunction("Cue Navigator Home", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunction("Cue Navigator Store", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunction("Cue Navigator Undo Fire", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);

            // Up, Down and Fire sit in their own subgroup. It is added with the name
            // "CueNavEnabledSwap", whereas most other subgroups here are added with null.
            FunctionGroup cueNavEnabled = new FunctionGroup(rootFunctionGroupSpecifier.ToFunctionGroupId(
                "MasterTile.Functions.CueNavEnabled"));
            cueNavEnabled.AddFunction("Cue Navigator Up", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            cueNavEnabled.AddFunction("Cue Navigator Down", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            cueNavEnabled.AddFunction("Cue Navigator Fire", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunctionGroup(cueNavEnabled, "CueNavEnabledSwap");

            FunctionGroup cueNavDisabled = new FunctionGroup(rootFunctionGroupSpecifier.ToFunctionGroupId(
                "MasterTile.Functions.CueNavDisabled"));
            cueNavDisabled.AddFunction(NoFunctionId);
            cueNavDisabled.AddFunction(NoFunctionId);
            cueNavDisabled.AddFunction(NoFunctionId);

            // Display and Group follow the enabled subgroup, so they come after Up, Down and Fire
            // in slot order.
            masterTileFunctions.AddFunction("Cue Navigator Display", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);
            masterTileFunctions.AddFunction("Cue Navigator Group", AssignerRegularity.Broadcast, 0, 0,
                AssignerFunctionLocation.BroadcastRemote);

            // The loop runs twice: pass 0 uses "Focus" with focusFaderFPPrefix, and pass 1 uses
            // "Master" with masterFaderFPPrefix. For example, pass 1 builds the group id
            // "MasterTile.MasterFaderLabelAdaptorFunctions".
            for (int faderIndex = 0; faderIndex < 2; faderIndex++)
            {
                string faderName = faderIndex == 0 ? "Focus" : "Master";
                // focusFaderFPPrefix and masterFaderFPPrefix are front panel adaptor prefixes that are joined directly
                // to "FPAdaptor.*", so they must already end in any separator they need.
                string faderPrefix = faderIndex == 0 ? focusFaderFPPrefix : masterFaderFPPrefix;

                FunctionGroup faderLabelAdaptor = new FunctionGroup(rootFunctionGroupSpecifier.ToFunctionGroupId(
                    "MasterTile." + faderName + "FaderLabelAdaptorFunctions"));

                masterTileFunctions.AddFunctionGroup(faderLabelAdaptor, null);

                // The first three ids are the prefix joined to a fixed suffix, all at the
                // FrontPanel location. The fourth id is built from faderName, for example
                // "MasterTile.Focus.Disableable.Pfl.Switch.DisableableSwitchFunction" on pass 0.
                faderLabelAdaptor.AddFunction(faderPrefix + "FPAdaptor.Encoder", null, null, null,
                    AssignerFunctionLocation.FrontPanel);
                faderLabelAdaptor.AddFunction(faderPrefix + "FPAdaptor.Encoder.Touch", null, null, null,
                    AssignerFunctionLocation.FrontPanel);
                faderLabelAdaptor.AddFunction(faderPrefix + "FPAdaptor.FaderBackstop", null, null, null,
                    AssignerFunctionLocation.FrontPanel);
                faderLabelAdaptor.AddFunction("MasterTile." + faderName + ".Disableable.Pfl.Switch.DisableableSwitchFunction",
                    null, null, null, AssignerFunctionLocation.FrontPanel);
                // This id has no fader part, so both adaptor groups end with the same
                // DisableTilePflSwitch function at Global 0,0 on the BroadcastMonitor.
                faderLabelAdaptor.AddFunction("DisableTilePflSwitch", AssignerRegularity.Global, 0, 0,
                    AssignerFunctionLocation.BroadcastMonitor);
            }

            #region Mutes

            FunctionGroup muteFunctions = new FunctionGroup(rootFunctionGroupSpecifier.ToFunctionGroupId(
                "MasterTile.MuteFunctions"));

            // Unlike the groups above, the mute groups are built from a plain id plus a regularity
            // and two indices rather than from the root specifier.
            FunctionGroup muteSwitchesFunctions = new FunctionGroup("MasterTile.MuteSwitchesFunctions",
                AssignerRegularity.Global, 0, 0);
            muteFunctions.AddFunctionGroup(muteSwitchesFunctions, "MuteOrMuteUser");

            FunctionGroup muteSwitchFunctions = new FunctionGroup("MasterTile.MuteSwitchFunctions.Mute",
                AssignerRegularity.Global, 0, 0);
            muteSwitchesFunctions.AddFunctionGroup(muteSwitchFunctions, null);

            // Mute groups are numbered from 1 up to sessionHeader, inclusive. If sessionHeader is
            // below 1, the loop body never runs and muteSwitchFunctions stays empty.
            for (int muteGroup = 1; muteGroup <= sessionHeader; muteGroup++)
            {
                // The mute group number is the first index of the groups (MuteGroup, n, 0) but the
                // second index of their functions (0, n). For mute group 3, the group is
                // MuteGroup,3,0 and the master switch is Broadcast,0,3.
                FunctionGroup muteGroupMaster = new FunctionGroup("MuteGroupMasterFunctionGroup",
                    AssignerRegularity.MuteGroup, muteGroup, 0);
                muteSwitchFunctions.AddFunctionGroup(muteGroupMaster, null);

                FunctionGroup muteGroupNormal = new FunctionGroup("MuteGroupMasterFunctionGroup.Normal",
                    AssignerRegularity.MuteGroup, muteGroup, 0);
                muteGroupMaster.AddFunctionGroup(muteGroupNormal, "MuteSwitch");

                // In the normal subgroup, the master switch goes to BroadcastRemote at Broadcast
                // regularity, and the setup switch stays Local at Global regularity.
                muteGroupNormal.AddFunction("MuteGroupingMasterSwitch", AssignerRegularity.Broadcast, 0, muteGroup,
                    AssignerFunctionLocation.BroadcastRemote);
                muteGroupNormal.AddFunction("MuteGroupingMasterSetupSwitch", AssignerRegularity.Global, 0, muteGroup,
                    AssignerFunctionLocation.Local);

                FunctionGroup muteGroupSetup = new FunctionGroup("MuteGroupMasterFunctionGroup.Setup",
                    AssignerRegularity.MuteGroup, muteGroup, 0);
                muteGroupSetup.AddFunction("MuteGroupingMasterSetupSwitch", AssignerRegularity.Global, 0, muteGroup,
                    AssignerFunctionLocation.Local);
                muteGroupSetup.AddFunction("MuteGroupingMasterSetupSwitch", AssignerRegularity.Global, 0, muteGroup,
                    AssignerFunctionLocation.Local);
            }

            FunctionGroup muteUserSwitchesFunctions = new FunctionGroup("MasterTile.MuteUserSwitchesFunctions",
                AssignerRegularity.Global, 0, 0);

            // The mute side of the mute/user switches is added under the name "MuteOrUser".
            FunctionGroup muteUserMute = new FunctionGroup("MasterTile.MuteUserSwitchesFunctions.Mute",
                AssignerRegularity.Global, 0, 0);
            muteUserSwitchesFunctions.AddFunctionGroup(muteUserMute, "MuteOrUser");

            // This overload takes the id, regularity and indices directly and builds the group
            // itself. Its count is fixed at nine, one for each MuteGroup index from 1 to 9.
            for (int muteGroup = 1; muteGroup <= 9; muteGroup++)
            {
                muteUserMute.AddFunctionGroup("MuteGroupMasterFunctionGroup", AssignerRegularity.MuteGroup,
                    muteGroup, 0, null);
            }

            // The toggle group contains a wrapper holding the Local mode-cycle function followed
            // by a gap. The same muteUserToggle object is also passed to muteUserUser further
            // down.
            FunctionGroup muteUserToggle = new FunctionGroup("MuteGroupMuteUserToggle",
                AssignerRegularity.Global, 0, 0);
            muteUserMute.AddFunctionGroup(muteUserToggle, null);

            FunctionGroup muteUserToggleWrapper = new FunctionGroup("MuteGroupMuteUserToggleWrapper",
                AssignerRegularity.Global, 0, 0);
            muteUserToggle.AddFunctionGroup(muteUserToggleWrapper, null);

            muteUserToggleWrapper.AddFunction("MasterTile.MuteOrUserMode.Cycle", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.Local);
            muteUserToggleWrapper.AddFunction(NoFunctionId);

            FunctionGroup muteUserUser = new FunctionGroup("MasterTile.MuteUserSwitchesFunctions.User",
                AssignerRegularity.Global, 0, 0);

            // The user side has nine groups, each at Global 0,n. Each one contains a soft key
            // group with the placeholder for key n and a gap, and that soft key group is
            // registered with the manager under MuteGroupId.
            for (int counter = 1; counter <= 9; counter++)
            {
                FunctionGroup userSwitchGroup = new FunctionGroup("UserSwitchFunctionGroup",
                    AssignerRegularity.Global, 0, counter);
                muteUserUser.AddFunctionGroup(userSwitchGroup, null);

                SoftKeyFunctionGroup softKeyFunctionGroup = new SoftKeyFunctionGroup(
                    "UserSwitchSoftKeyFunctionGroup", AssignerRegularity.Global, 0, counter);
                userSwitchGroup.AddFunctionGroup(softKeyFunctionGroup, null);

                softKeyFunctionGroup.AddPlaceholderFunction(counter);
                softKeyFunctionGroup.AddFunction(NoFunctionId);

                SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(
                    SoftKeyGroupId.MuteGroupId, softKeyFunctionGroup);
            }

            // Adding the toggle after the loop makes it the last entry of muteUserUser, after the
            // nine user switch groups, just as it follows the nine mute groups in muteUserMute.
            muteUserUser.AddFunctionGroup(muteUserToggle, null);

            #endregion Mutes

            // The loop runs once per soft key counted for Master512GroupId and writes six slots
            // for each key: gap, label, gap, gap, placeholder, gap. For key k, the label is at
            // zero-based slot 6(k-1)+1 and the placeholder at 6(k-1)+4; key 2 gives slots 7 and
            // 10.
            SoftKeyFunctionGroup userKeyFunctions = new SoftKeyFunctionGroup(
                rootFunctionGroupSpecifier.ToFunctionGroupId("MasterTile.UserKeyFunctions"));

            for (int counter = 1; counter <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Master512GroupId); counter++)
            {
                userKeyFunctions.AddFunction(NoFunctionId);
                userKeyFunctions.AddSoftKeyLabelFunction(counter);
                userKeyFunctions.AddFunction(NoFunctionId);
                userKeyFunctions.AddFunction(NoFunctionId);
                userKeyFunctions.AddPlaceholderFunction(counter);
                userKeyFunctions.AddFunction(NoFunctionId);
            }

            // This grid goes under Master512GroupId, the same key that
            // GenerateUserKeySelectionGroupings uses for its per-key master groups. If the key
            // count is zero, an empty group is still registered.
            SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(
                SoftKeyGroupId.Master512GroupId, userKeyFunctions);
        }

        private void GenerateUserKeySelectionGroupings()
        {
            // Each control soft key gets its own group at Global 0,n, added under the name
            // "UserSwitch" plus the key number; key 4 is added as "UserSwitch4". Each group holds
            // that key's placeholder and one gap.
            FunctionGroup controlUserKeySelection = new FunctionGroup("ControlTile.UserKeySelectionFunctions",
                AssignerRegularity.Global, 0, 0);

            for (int counter = 1; counter <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Control512GroupId); counter++)
            {
                SoftKeyFunctionGroup softKeyFunctionGroup = new SoftKeyFunctionGroup(
                    "ControlUserSwitchFunctionGroup", AssignerRegularity.Global, 0, counter);
                controlUserKeySelection.AddFunctionGroup(softKeyFunctionGroup, "UserSwitch" + counter.ToString());

                softKeyFunctionGroup.AddPlaceholderFunction(counter);
                softKeyFunctionGroup.AddFunction(NoFunctionId);

                SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(
                    SoftKeyGroupId.Control512GroupId, softKeyFunctionGroup);
            }

            // These defaults are given to the manager for key 1 (Automation) and key 2 (Effects)
            // of the control soft key set. Each points to a ScreenPageRootItem menu entry at
            // Global 0,0 on the BroadcastMonitor.
            SoftKeyFunctionGroupManager.TheInstance.AddDefaultFunction(SoftKeyGroupId.Control512GroupId, 1,
                new SoftKeyFunctionMenuItem("Automation", "ScreenPageRootItem.Automation",
                    AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.BroadcastMonitor, false, null, null, null));
            SoftKeyFunctionGroupManager.TheInstance.AddDefaultFunction(SoftKeyGroupId.Control512GroupId, 2,
                new SoftKeyFunctionMenuItem("Effects", "ScreenPageRootItem.Effects",
                    AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.BroadcastMonitor, false, null, null, null));

            // The master side repeats the control pattern, using the Master512GroupId key count,
            // the MasterUserSwitchFunctionGroup id and the same two defaults.
            FunctionGroup masterUserKeySelection = new FunctionGroup("MasterTile.UserKeySelectionFunctions",
                AssignerRegularity.Global, 0, 0);

            for (int counter = 1; counter <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Master512GroupId); counter++)
            {
                SoftKeyFunctionGroup softKeyFunctionGroup = new SoftKeyFunctionGroup(
                    "MasterUserSwitchFunctionGroup", AssignerRegularity.Global, 0, counter);
                masterUserKeySelection.AddFunctionGroup(softKeyFunctionGroup, "UserSwitch" + counter.ToString());

                softKeyFunctionGroup.AddPlaceholderFunction(counter);
                softKeyFunctionGroup.AddFunction(NoFunctionId);

                SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(
                    SoftKeyGroupId.Master512GroupId, softKeyFunctionGroup);
            }

            SoftKeyFunctionGroupManager.TheInstance.AddDefaultFunction(SoftKeyGroupId.Master512GroupId, 1,
                new SoftKeyFunctionMenuItem("Automation", "ScreenPageRootItem.Automation",
                    AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.BroadcastMonitor, false, null, null, null));
            SoftKeyFunctionGroupManager.TheInstance.AddDefaultFunction(SoftKeyGroupId.Master512GroupId, 2,
                new SoftKeyFunctionMenuItem("Effects", "ScreenPageRootItem.Effects",
                    AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.BroadcastMonitor, false, null, null, null));
        }

        #endregion Class Methods
    }
}
