/*
 * Builds the control-group layout for a master tile inside AllocateMenu, starting from one
 * two-dimensional specifier at offsets (0, 0). Most group ids come from that specifier's
 * ToControlGroupId. The fader tile groups and the per-entry mute groups are instead constructed
 * directly from a name, a regularity and two offsets. Repeated sections are told apart by an index
 * or offset: studios by 0 to 3, mute entries by 1 to sessionHeader, and user keys by 1 to the soft
 * key count. Every group uses LocalControlCenter locality, and every leaf control but one is added
 * with Directly. The method also reads sessionHeader, focusFaderFPPrefix and masterFaderFPPrefix
 * from other members of the partial class and calls AddPathInfoControls.
 */
using PRIRORA.AssignerGroups;

using PRIRORA.GraphicsAssignerLib.SoftKeys;

using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : GroupBuilder
    {
        /// <summary>
        /// Creates groups and controls in one pass with no return value. Every id below is a
        /// literal or built from a literal, so a lookup elsewhere has to use exactly the same
        /// string, prefix included.
        /// </summary>
        private void AllocateMenu()
        {
            // Master Tile
            ControlGroupSpecifier masterTileGcs = new ControlGroupSpecifier(AssignerRegularity.TwoDimensional, 0, 0);
            // Root group for the tile. Its id has no index, unlike the studio ids built from the
            // same specifier inside the loop.
            ControlGroup masterTileControls =
                new ControlGroup(masterTileGcs.ToControlGroupId("MasterTile.Controls"), AssignerControlLocation.LocalControlCenter);
            
            // Sets both the number of studio groups and the number of encoder subgroups, because
            // each studio gets exactly one encoder group. Changing it to 2, for example, would
            // leave only studio indices 0 and 1.
            const int numberOfEncoders = 4;

            // Studio 1-4
            for (var s = 0; s < numberOfEncoders; s++)
            {
                // The studio id takes the zero-based loop index, so the ids run from 0 to 3. The
                // mute and user key loops further down start counting at 1 instead.
                var studioGcs = masterTileGcs.ToControlGroupId("MasterTile.Controls.Studio", s);
                // A new ControlGroup is created on each pass. The four studios are separate
                // objects that share one name and differ only by index.
                var studioTeGroup = new ControlGroup(studioGcs, AssignerControlLocation.LocalControlCenter);


                // The studio group is attached to the root before its own controls and encoder
                // subgroup are added to it.
                masterTileControls.AddControlGroup(studioTeGroup);

                // These four controls sit directly in the studio group, beside the encoder
                // subgroup rather than inside it.
                studioTeGroup.AddControl("MasterTile.Studio.Cut.Switch", locality: AssignerControlLocation.Directly);
                studioTeGroup.AddControl("MasterTile.Studio.Display", locality: AssignerControlLocation.Directly);
                studioTeGroup.AddControl("MasterTile.Studio.Display.Label", locality: AssignerControlLocation.Directly);
                studioTeGroup.AddControl("MasterTile.Studio.Talk.Switch", locality: AssignerControlLocation.Directly);

                // Encoder
                
                var studioEncoderGcs = masterTileGcs.ToControlGroupId("MasterTile.Controls.Studio.Encoder", s);
                
                // The encoder id uses the same index s as its studio. For s = 2, studio 2 and
                // encoder 2 carry matching indices.
                var studioEncoderGroupAllParts = new ControlGroup (studioEncoderGcs, AssignerControlLocation.LocalControlCenter);

                // The encoder group is nested in its studio, giving root, then studio, then
                // encoder.
                studioTeGroup.AddControlGroup(studioEncoderGroupAllParts);

                // Each encoder has three controls: position, switch and touch. The same trio is
                // repeated for the monitor encoders and the user key encoders below.
                studioEncoderGroupAllParts.AddControl("MasterTile.Studio.Encoder.Position", locality: AssignerControlLocation.Directly);
                studioEncoderGroupAllParts.AddControl("MasterTile.Studio.Encoder.Switch", locality: AssignerControlLocation.Directly);
                studioEncoderGroupAllParts.AddControl("MasterTile.Studio.Encoder.Touch", locality: AssignerControlLocation.Directly);
            }

            // UserKeys/BarLED
            masterTileControls.AddControl("MasterTile.UserKeys.ArrowLeft.Switch", locality: AssignerControlLocation.Directly);
            // The arrow keys, bar LED and layer display are added straight to the root, outside
            // any subgroup.
            masterTileControls.AddControl("MasterTile.UserKeys.ArrowRight.Switch", locality: AssignerControlLocation.Directly);
            masterTileControls.AddControl("MasterTile.UserKeys.BarLed", locality: AssignerControlLocation.Directly);
            
            // Only one layer display control is added here. The per-key user key displays are
            // added in the loop at the end.
            masterTileControls.AddControl("MasterTile.UserKeys.UserKeyLayerDisplay", locality: AssignerControlLocation.Directly);
            

            // Controls/Monitor
            var swapGroupsGcs = masterTileGcs.ToControlGroupId("MasterTile.Controls.Monitor");

            // This is the outer Monitor group. It holds nothing except the SwapGroup created on
            // the next lines.
            var monitorParentTeGroup = new ControlGroup(swapGroupsGcs, AssignerControlLocation.LocalControlCenter);
            masterTileControls.AddControlGroup(monitorParentTeGroup);

            // SwapGroup holds every monitor switch, the main display and the main encoder, and it
            // is also the parent of the Misc group.
            var monitorTeGroup = new ControlGroup(masterTileGcs.ToControlGroupId("MasterTile.Controls.Monitor.SwapGroup"), AssignerControlLocation.LocalControlCenter);
            monitorParentTeGroup.AddControlGroup(monitorTeGroup);

            // Ten switch controls follow, Rev through Cut, and they differ only in the middle name
            // part.
            monitorTeGroup.AddControl("MasterTile.Monitor.Rev.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Phase.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Pfl.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Ex1.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.St.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.M.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Alt.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Ex2.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Dim.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Cut.Switch", locality: AssignerControlLocation.Directly);
            // The main display has a separate Label control, following the same pattern as each
            // studio display.
            monitorTeGroup.AddControl("MasterTile.Monitor.Main.Display", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Main.Display.Label", locality: AssignerControlLocation.Directly);
            // The main encoder uses the same position, switch and touch trio as the studio
            // encoders.
            monitorTeGroup.AddControl("MasterTile.Monitor.Main.Encoder.Position", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Main.Encoder.Switch", locality: AssignerControlLocation.Directly);
            monitorTeGroup.AddControl("MasterTile.Monitor.Main.Encoder.Touch", locality: AssignerControlLocation.Directly);

            // Misc is attached to SwapGroup rather than to the outer Monitor group, so it sits
            // three levels below the root.
            var monitorMiscGroup = new ControlGroup(
                masterTileGcs.ToControlGroupId("MasterTile.Controls.Monitor.Misc"), AssignerControlLocation.LocalControlCenter);
            monitorTeGroup.AddControlGroup(monitorMiscGroup);


            // The misc display and encoder controls are separate from the main ones above.
            monitorMiscGroup.AddControl("MasterTile.Monitor.Misc.Display", locality: AssignerControlLocation.Directly);
            monitorMiscGroup.AddControl("MasterTile.Monitor.Misc.Encoder.Position", locality: AssignerControlLocation.Directly);
            monitorMiscGroup.AddControl("MasterTile.Monitor.Misc.Encoder.Switch", locality: AssignerControlLocation.Directly);
            monitorMiscGroup.AddControl("MasterTile.Monitor.Misc.Encoder.Touch", locality: AssignerControlLocation.Directly);

            // automation group switch
            masterTileControls.AddControl("MasterTile.Automation.Group.Switch", locality: AssignerControlLocation.Directly);
            // The ".PH" control is added right after the switch with the same base name. The same
            // pairing appears for Groups, Q and Call switches later in the method.
            masterTileControls.AddControl("MasterTile.Automation.Group.Switch.PH", locality: AssignerControlLocation.Directly);

            // absolute/relative switch
            masterTileControls.AddControl("MasterTile.Automation.Abs.Switch", locality: AssignerControlLocation.Directly);
            // Abs and Rel are separate controls, each added to the root.
            masterTileControls.AddControl("MasterTile.Automation.Rel.Switch", locality: AssignerControlLocation.Directly);

            // preview/new switch
            masterTileControls.AddControl("MasterTile.Automation.Preview.Switch", locality: AssignerControlLocation.Directly);
            // Preview and New are likewise added to the root as separate controls.
            masterTileControls.AddControl("MasterTile.Automation.New.Switch", locality: AssignerControlLocation.Directly);

            // auto switch
            masterTileControls.AddControl("MasterTile.Automation.Auto.Switch", locality: AssignerControlLocation.Directly);

            // home, store and undo switches
            masterTileControls.AddControl("MasterTile.Automation.Home.Switch", locality: AssignerControlLocation.Directly);
            // Home, Store and Undo follow the same pattern as the automation switches above.
            masterTileControls.AddControl("MasterTile.Automation.Store.Switch", locality: AssignerControlLocation.Directly);
            // This is the last of the automation switches held directly by the root.
            masterTileControls.AddControl("MasterTile.Automation.Undo.Switch", locality: AssignerControlLocation.Directly);

            // CueNav
            var upDownGroup = new ControlGroup(
                masterTileGcs.ToControlGroupId("MasterTile.Controls.CueNav"), AssignerControlLocation.LocalControlCenter);

            // The CueNav group is attached to the root before any of its controls are added.
            masterTileControls.AddControlGroup(upDownGroup);

            // Only Up, Down and Go are placed in CueNav.
            upDownGroup.AddControl("MasterTile.Automation.Up.Switch", locality: AssignerControlLocation.Directly);
            upDownGroup.AddControl("MasterTile.Automation.Down.Switch", locality: AssignerControlLocation.Directly);
            upDownGroup.AddControl("MasterTile.Automation.Go.Switch", locality: AssignerControlLocation.Directly);
            // The automation display and bar LED go to the root rather than to CueNav.
            masterTileControls.AddControl("MasterTile.Automation.Display", locality: AssignerControlLocation.Directly);
            masterTileControls.AddControl("MasterTile.Automation.BarLed", locality: AssignerControlLocation.Directly);

            // Focus and Master FaderTile
            for (int i = 0; i < 2; i++) {
                // The first pass builds Focus and the second builds Master, for example
                // "MasterTile.Focus.Fader.Position" and then "MasterTile.Master.Fader.Position".
                string focusOrMaster = (0 == i ? "Focus" : "Master");
                // Named directly as "MasterTile.FocusFaderTileControls" or
                // "MasterTile.MasterFaderTileControls", with its own regularity and (0, 0)
                // offsets, rather than through masterTileGcs.
                var focusOrMasterFaderTileGroup = new ControlGroup($"MasterTile.{focusOrMaster}FaderTileControls",  AssignerRegularity.TwoDimensional, l1Offset: 0, l2Offset: 0, locality: AssignerControlLocation.LocalControlCenter);
                // Both fader tile groups are attached to the root.
                masterTileControls.AddControlGroup(focusOrMasterFaderTileGroup);
                // Each fader tile gets position, touch and backstop controls.
                focusOrMasterFaderTileGroup.AddControl($"MasterTile.{focusOrMaster}.Fader.Position", locality: AssignerControlLocation.Directly);
                focusOrMasterFaderTileGroup.AddControl($"MasterTile.{focusOrMaster}.Fader.Touch", locality: AssignerControlLocation.Directly);
                focusOrMasterFaderTileGroup.AddControl($"MasterTile.{focusOrMaster}.Fader.Backstop", locality: AssignerControlLocation.Directly);
                // Each fader tile also gets a Pfl switch.
                focusOrMasterFaderTileGroup.AddControl($"MasterTile.{focusOrMaster}.Pfl.Switch", locality: AssignerControlLocation.Directly);
                // The IsInputDisabled part of the Disableable Pfl switch goes into the fader tile
                // group. Its DisableableSwitchControl part is added to the FaderControls group in
                // the later loop.
                focusOrMasterFaderTileGroup.AddControl($"MasterTile.{focusOrMaster}.Disableable.Pfl.Switch.IsInputDisabled", locality: AssignerControlLocation.Directly);

            }

            // Mute Switches
            var muteSwitchesControlsParentGroup = new ControlGroup(
                masterTileGcs.ToControlGroupId("MasterTile.MuteControls"), AssignerControlLocation.LocalControlCenter);

            // This group's id ends in "MuteSwitchesControlsParent". It is the middle link of the
            // chain MuteControls, then MuteSwitchesControlsParent, then MuteSwitchesControls.
            var muteSwitchesControlsGroup = new ControlGroup(
                masterTileGcs.ToControlGroupId("MasterTile.MuteSwitchesControlsParent"), AssignerControlLocation.LocalControlCenter);
            // It is nested under the MuteControls group created just above.
            muteSwitchesControlsParentGroup.AddControlGroup(muteSwitchesControlsGroup);

            // This group's id is "MasterTile.MuteSwitchesControls", and it becomes the parent of
            // the per-entry groups built in the loop.
            var muteSwitchControlsGroup = new ControlGroup(
                masterTileGcs.ToControlGroupId("MasterTile.MuteSwitchesControls"), AssignerControlLocation.LocalControlCenter);
            // It is nested under the MuteSwitchesControlsParent group, completing the three-level
            // chain.
            muteSwitchesControlsGroup.AddControlGroup(muteSwitchControlsGroup);

            // The range is 1 to sessionHeader inclusive. If sessionHeader is below 1, no entries
            // are created. If sessionHeader is 3, the loop makes three parent and child pairs with
            // offsets 1, 2 and 3, holding six controls in total.
            for (var l1 = 1; l1 <= (sessionHeader); l1++) {
                // Every pass reuses the same name. The loop counter goes in as the second offset
                // argument, after a first offset of 0, and that is what tells the entries apart.
                var parentGroup = new ControlGroup("MasterTile.MuteSwitchControlParent", AssignerRegularity.TwoDimensional, 0, l1, AssignerControlLocation.LocalControlCenter);
                muteSwitchControlsGroup.AddControlGroup(parentGroup);
                // The child group gets the same offsets as its parent, so each parent's child
                // carries the same counter value.
                var muteSwitchControl = new ControlGroup("MasterTile.MuteSwitchControl", AssignerRegularity.TwoDimensional, 0, l1, AssignerControlLocation.LocalControlCenter);
                parentGroup.AddControlGroup(muteSwitchControl);
                // Both controls go into the child group, not into the parent.
                muteSwitchControl.AddControl("MasterTile.Groups.Switch", locality: AssignerControlLocation.Directly);
                muteSwitchControl.AddControl("MasterTile.Groups.Switch.PH", locality: AssignerControlLocation.Directly);
            }
         
            // Focus+Master Misc Group
            for (int i = 0; i < 2; i++) {
                // Each pass produces a full set of groups for one fader, Focus first and then
                // Master.
                var focusOrMaster = (0 == i ? "Focus" : "Master");
                // The first pass pairs Focus with focusFaderFPPrefix and the second pairs Master with
                // masterFaderFPPrefix. Swapping the two order checks would swap the adaptor prefixes between
                // the two faders.
                var logSetOrChildLock = (0 == i ? focusFaderFPPrefix : masterFaderFPPrefix);
                
                // Its id is "MasterTile.FocusFaderControls" or "MasterTile.MasterFaderControls".
                // Within the loop body, this group, the FaderSetupControls group and the user key
                // group after the loop are built and filled but not added to any other group.
                var focusMasterMiscControls = new ControlGroup(masterTileGcs.ToControlGroupId("MasterTile." + focusOrMaster + "FaderControls"), AssignerControlLocation.LocalControlCenter);

                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Afl.Switch", locality: AssignerControlLocation.Directly);
                // This is the DisableableSwitchControl part of the same Disableable Pfl name whose
                // IsInputDisabled part is in the fader tile group.
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Disableable.Pfl.Switch.DisableableSwitchControl", locality: AssignerControlLocation.Directly);

                // The Query group has no controls of its own and exists only to hold the Content
                // group.
                var focusMasterMiscQueryControls = new ControlGroup(masterTileGcs.ToControlGroupId("MasterTile." + focusOrMaster + "FaderControls.Query"), AssignerControlLocation.LocalControlCenter);

                // Query is attached to FaderControls, and Content is attached to Query, giving a
                // two-level path down to the Q switches.
                focusMasterMiscControls.AddControlGroup(focusMasterMiscQueryControls);

                // The Content group holds the Q switch controls added next.
                var queryContent = new ControlGroup(masterTileGcs.ToControlGroupId("MasterTile." + focusOrMaster + "FaderControls.Query.Content"), AssignerControlLocation.LocalControlCenter);
                focusMasterMiscQueryControls.AddControlGroup(queryContent);


                // The Q switch is again paired with its ".PH" control.
                queryContent.AddControl("MasterTile." + focusOrMaster + ".Q.Switch", locality: AssignerControlLocation.Directly);
                queryContent.AddControl("MasterTile." + focusOrMaster + ".Q.Switch.PH", locality: AssignerControlLocation.Directly);

                // The Display control goes through AddPathInfoControls rather than AddControl like its
                // neighbours.
                AddPathInfoControls(focusMasterMiscControls, "MasterTile." + focusOrMaster + ".Display");
                // The FlipToFader and QueryFaders controls share the Display name stem and are
                // added after it.
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Display.FlipToFader", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Display.QueryFaders", locality: AssignerControlLocation.Directly);

                // Each fader gets its own Mute switch control.
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Mute.Switch", locality: AssignerControlLocation.Directly);

                // The Encoder and FaderBackstop adaptor names begin with the prefix chosen for
                // this pass, not with "MasterTile.".
                focusMasterMiscControls.AddControl(logSetOrChildLock + "FPAdaptor.Encoder", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl(logSetOrChildLock + "FPAdaptor.FaderBackstop", locality: AssignerControlLocation.Directly);

                // Each fader gets ten meter controls: two AutoMix meters, Signal, two sets of
                // DeEsser, Comp and Gate, and Remote.
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.AutoMix", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.AutoMixGate", locality: AssignerControlLocation.Directly);

                // The Signal meter is the first after the AutoMix pair. The numbered DeEsser, Comp
                // and Gate meters follow as two sets of three.
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.Signal", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.DeEsser1Mode", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.Comp1", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.Gate1", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.DeEsser2Mode", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.Comp2", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.Gate2", locality: AssignerControlLocation.Directly);
                focusMasterMiscControls.AddControl("MasterTile." + focusOrMaster + ".Meter.Remote", locality: AssignerControlLocation.Directly);

                // FaderSetupControls holds the OnCallPress and Lock controls and the per-mode
                // subgroup.
                var focusMasterMiscHighControls = new ControlGroup(
                    masterTileGcs.ToControlGroupId("MasterTile." + focusOrMaster + "FaderSetupControls"), AssignerControlLocation.LocalControlCenter);
                // This is the only leaf control given LocalControlCenter locality instead of
                // Directly. Its name also lacks the "MasterTile." prefix, for example
                // "FocusFaderSetup.OnCallPress".
                focusMasterMiscHighControls.AddControl(focusOrMaster + "FaderSetup.OnCallPress", locality: AssignerControlLocation.LocalControlCenter);
                focusMasterMiscHighControls.AddControl("MasterTile." + focusOrMaster + ".Lock.Switch", locality: AssignerControlLocation.Directly);


                // The id here starts with "BroadcastMaster." rather than "MasterTile.", so any
                // lookup by this id has to use that prefix.
                var focusMasterMiscEachModeControls = new ControlGroup(masterTileGcs.ToControlGroupId("BroadcastMaster." + focusOrMaster + "FaderSetupPerModeControls"), AssignerControlLocation.LocalControlCenter);

                focusMasterMiscHighControls.AddControlGroup(focusMasterMiscEachModeControls);

                // The Call switch and its ".PH" partner are the only controls in the per-mode
                // group.
                focusMasterMiscEachModeControls.AddControl("MasterTile." + focusOrMaster + ".Call.Switch", locality: AssignerControlLocation.Directly);
                focusMasterMiscEachModeControls.AddControl("MasterTile." + focusOrMaster + ".Call.Switch.PH", locality: AssignerControlLocation.Directly);
            }
            // UserKey Group
            var userKeyGroup = new ControlGroup(masterTileGcs.ToControlGroupId("MasterTile.UserKeyControls"), AssignerControlLocation.LocalControlCenter);
            // Keys are counted from 1 up to the soft key count for Master512GroupId, inclusive.
            // Each pass adds six controls whose names repeat and whose l1Offset is the key number.
            // With 8 keys, for example, that makes 48 controls at offsets 1 through 8.
            for (var i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Master512GroupId); i++) {
                // Each key gets a display with separate switch and encoder labels, followed by the
                // usual encoder trio of position, switch and touch.
                userKeyGroup.AddControl("MasterTile.UserKeys.UserKeyDisplay", locality: AssignerControlLocation.Directly, l1Offset: i);
                userKeyGroup.AddControl("MasterTile.UserKeys.UserKeyDisplay.SwitchLabel", locality: AssignerControlLocation.Directly, l1Offset: i);
                userKeyGroup.AddControl("MasterTile.UserKeys.UserKeyDisplay.EncoderLabel", locality: AssignerControlLocation.Directly, l1Offset: i);
                userKeyGroup.AddControl("MasterTile.UserKeys.Encoder.Position", locality: AssignerControlLocation.Directly, l1Offset: i);
                userKeyGroup.AddControl("MasterTile.UserKeys.Encoder.Switch", locality: AssignerControlLocation.Directly, l1Offset: i);
                userKeyGroup.AddControl("MasterTile.UserKeys.Encoder.Touch", locality: AssignerControlLocation.Directly, l1Offset: i);
            }
        }
    }
}
