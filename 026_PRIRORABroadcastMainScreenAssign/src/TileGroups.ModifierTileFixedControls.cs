/*
 * Builds a nested tree of assigner control groups for one tile type, naming every control from
 * that tile type's enum name. A root "Controls" group gets Studio, Monitor and focus-fader
 * branches. Separate focus AFL, focus setup and user C key groups are built the same way. All
 * group ids except the focus-fader one come from a single Source-regularity specifier. After the
 * groups are built, the tile type decides the last step: ChanTile stops there, BroadcastMasterTile
 * also calls DisposeServer, and any other value throws.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.SoftKeys;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : AssignerGroups.GroupBuilder
    {
        /// <summary>
        /// Only ChanTile and BroadcastMasterTile are accepted. Every group below is built before
        /// the tile type is checked, so an unsupported value still runs all the construction and
        /// only throws at the end.
        /// </summary>
        private void CloseDatabase(NetworkTypes.TileType captionSet)
        {
            // Regularity Source with index 0. Every ToControlGroupId call below uses this one
            // specifier, so those group ids differ only by their name string.
            var acGroupSpecifier = new AssignerGroups.ControlGroupSpecifier(NetworkTypes.AssignerRegularity.Source, 0);

            // Names come from the enum's string form. For ChanTile this yields
            // "ChanTile.Controls", and later ones such as "ChanTile.Controls.Studio".
            var controlsId = acGroupSpecifier.ToControlGroupId($"{captionSet}.Controls");
            var controls = new AssignerGroups.ControlGroup(controlsId, NetworkTypes.AssignerControlLocation.ControlPanel);

            var studioControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".Controls.Studio");
            var studioControls = new AssignerGroups.ControlGroup(studioControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            // Nesting follows the dotted names: Studio hangs under Controls, just as Monitor and
            // the focus-fader group do further down.
            controls.AddControlGroup(studioControls);

            // Four controls share one name and differ only by index, 0 to 3.
            for (var i = 0; i < 4; i++)
                studioControls.AddControl(captionSet + ".Studio.Call.Switch", index: i, acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var studioSwapGroupControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".Controls.Studio.SwapGroup");
            var studioSwapGroupControls = new AssignerGroups.ControlGroup(studioSwapGroupControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            // The swap group is a child of Studio, not of Controls. Its cut, display, label and
            // talk controls therefore sit one level below the four call switches.
            studioControls.AddControlGroup(studioSwapGroupControls);

            studioSwapGroupControls.AddControl(captionSet + ".Studio.Cut.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            studioSwapGroupControls.AddControl(captionSet + ".Studio.Display", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            studioSwapGroupControls.AddControl(captionSet + ".Studio.Display.Label", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            studioSwapGroupControls.AddControl(captionSet + ".Studio.Talk.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var studioEncoderControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".Controls.Studio.Encoder");
            var studioEncoderControls = new AssignerGroups.ControlGroup(studioEncoderControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            // This makes the encoder's position, switch and touch controls four levels deep:
            // Controls, Studio, SwapGroup, Encoder.
            studioSwapGroupControls.AddControlGroup(studioEncoderControls);

            studioEncoderControls.AddControl(captionSet + ".Studio.Encoder.Position", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            studioEncoderControls.AddControl(captionSet + ".Studio.Encoder.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            studioEncoderControls.AddControl(captionSet + ".Studio.Encoder.Touch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var monitorControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".Controls.Monitor");
            var monitorControls = new AssignerGroups.ControlGroup(monitorControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            controls.AddControlGroup(monitorControls);

            var monitorSwapGroupControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".Controls.Monitor.SwapGroup");
            var monitorSwapGroupControls = new AssignerGroups.ControlGroup(monitorSwapGroupControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            monitorControls.AddControlGroup(monitorSwapGroupControls);

            // Two dummy controls are added to the swap group before any real monitor control. Any
            // edit that adds or removes a call before the Pfl switch changes what precedes every
            // later monitor control in this group.
            monitorSwapGroupControls.AddDummyControl();
            monitorSwapGroupControls.AddDummyControl();

            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Pfl.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Ex1.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.St.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.M.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Alt.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Ex2.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Dim.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Cut.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Display", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Display.Label", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            // The main encoder's three controls go straight into the swap group. The misc encoder
            // below gets its own child group, which has one dummy of its own ahead of its
            // controls.
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Main.Encoder.Position", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Main.Encoder.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorSwapGroupControls.AddControl(captionSet + ".Monitor.Main.Encoder.Touch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var monitorMiscControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".Controls.Monitor.Misc");
            var monitorMiscControls = new AssignerGroups.ControlGroup(monitorMiscControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            monitorSwapGroupControls.AddControlGroup(monitorMiscControls);

            monitorMiscControls.AddDummyControl();

            monitorMiscControls.AddControl(captionSet + ".Monitor.Misc.Encoder.Position", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorMiscControls.AddControl(captionSet + ".Monitor.Misc.Encoder.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            monitorMiscControls.AddControl(captionSet + ".Monitor.Misc.Encoder.Touch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            // Unlike the other groups, this id is a plain string, not the result of
            // ToControlGroupId. The constructor instead takes Source and two zero values directly,
            // together with the location.
            var focusFaderControlsId = captionSet + ".Focus.FaderTileControls";
            var focusFaderControls = new AssignerGroups.ControlGroup(focusFaderControlsId, NetworkTypes.AssignerRegularity.Source, 0, 0, NetworkTypes.AssignerControlLocation.ControlPanel);
            controls.AddControlGroup(focusFaderControls);

            focusFaderControls.AddControl(captionSet + ".Focus.Fader.Position", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderControls.AddControl(captionSet + ".Focus.Fader.Touch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderControls.AddControl(captionSet + ".Focus.Fader.Backstop", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderControls.AddControl(captionSet + ".Focus.Pfl.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            // This name is fixed and not prefixed by the tile type, so both ChanTile and
            // BroadcastMasterTile register the same "MasterTile" control here.
            focusFaderControls.AddControl("MasterTile.Focus.Disableable.Pfl.Switch.IsInputDisabled", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            // The AFL group is built with the same specifier as the root, but it is never passed
            // to AddControlGroup on the root tree.
            var focusFaderAflControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".FocusFaderControls");
            var focusFaderAflControls = new AssignerGroups.ControlGroup(focusFaderAflControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Afl.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            // Pairs with the fixed name in the focus-fader group: that group gets the
            // IsInputDisabled control and this one gets DisableableSwitchControl, under the same
            // "MasterTile" prefix.
            focusFaderAflControls.AddControl("MasterTile.Focus.Disableable.Pfl.Switch.DisableableSwitchControl", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var focusFaderQueryControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".FocusFaderControls.Query");
            var focusFaderQueryControls = new AssignerGroups.ControlGroup(focusFaderQueryControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            // Nesting here is AFL > Query > Content, and only Content holds controls: the Q switch
            // and its ".PH" companion.
            focusFaderAflControls.AddControlGroup(focusFaderQueryControls);

            var focusFaderQueryContentControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".FocusFaderControls.Query.Content");
            var focusFaderQueryContentControls = new AssignerGroups.ControlGroup(focusFaderQueryContentControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            focusFaderQueryControls.AddControlGroup(focusFaderQueryContentControls);

            focusFaderQueryContentControls.AddControl(captionSet + ".Focus.Q.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderQueryContentControls.AddControl(captionSet + ".Focus.Q.Switch.PH", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            // The helper receives the AFL group and the ".Focus.Display" base name. The display's
            // FlipToFader and QueryFaders controls are added right after it.
            AddPathInfoControls(focusFaderAflControls, captionSet + ".Focus.Display");
            focusFaderAflControls.AddControl(captionSet + ".Focus.Display.FlipToFader", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Display.QueryFaders", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            focusFaderAflControls.AddControl(captionSet + ".Focus.Mute.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            // These two names are appended to the tile type with no separating dot. For ChanTile
            // the first becomes "ChanTileTile.FocusFaderFP.FPAdaptor.Encoder".
            focusFaderAflControls.AddControl(captionSet + "Tile.FocusFaderFP.FPAdaptor.Encoder", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + "Tile.FocusFaderFP.FPAdaptor.FaderBackstop", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.AutoMix", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.AutoMixGate", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.Signal", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            // Two numbered processing sets follow. Each has a de-esser mode, a compressor and a
            // gate meter, all numbered 1 then 2.
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.DeEsser1Mode", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.Comp1", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.Gate1", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.DeEsser2Mode", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.Comp2", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.Gate2", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            focusFaderAflControls.AddControl(captionSet + ".Focus.Meter.Remote", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var focusFaderSetupControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".FocusFaderSetupControls");
            var focusFaderSetupControls = new AssignerGroups.ControlGroup(focusFaderSetupControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);
            // This is the only control in the method whose qualifier is ControlPanel rather than
            // OnPanel. Its name is also fixed rather than built from the tile type.
            focusFaderSetupControls.AddControl("FocusFaderSetup.OnCallPress", acQualifier: NetworkTypes.AssignerControlLocation.ControlPanel);
            focusFaderSetupControls.AddControl(captionSet + ".Focus.Lock.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var focusFaderSetupPerModeControlsId = acGroupSpecifier.ToControlGroupId(captionSet + ".FocusFaderSetupPerModeControls");
            var focusFaderSetupPerModeControls = new AssignerGroups.ControlGroup(focusFaderSetupPerModeControlsId,
                NetworkTypes.AssignerControlLocation.ControlPanel);
            // The per-mode group holding the call switch and its ".PH" companion is nested inside
            // the setup group, after the lock switch.
            focusFaderSetupControls.AddControlGroup(focusFaderSetupPerModeControls);

            focusFaderSetupPerModeControls.AddControl(captionSet + ".Focus.Call.Switch", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            focusFaderSetupPerModeControls.AddControl(captionSet + ".Focus.Call.Switch.PH", acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            var userCKeyControlsId = acGroupSpecifier.ToControlGroupId($"{captionSet}.UserCKeyControls");
            var userCKeyControls = new AssignerGroups.ControlGroup(userCKeyControlsId, NetworkTypes.AssignerControlLocation.ControlPanel);

            // Both display rows are first registered once at index 0, before the loop adds their
            // per-key labels.
            userCKeyControls.AddControl($"{captionSet}.UserCKeys.UpperDisplay", index: 0, acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            userCKeyControls.AddControl($"{captionSet}.UserCKeys.LowerDisplay", index: 0, acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);

            // Keys are numbered from 1, and the count comes from the Ts300 user C group. Worked
            // example: i=1..4 give Upper labels at indices 0..3, and i=5..8 give Lower labels at
            // 0..3. Switches use i itself, so their indices run 1..8. Past eight, the label index
            // wraps again and the row stays Lower. With zero keys, only the two index-0 displays
            // exist.
            for (var i = 1; i <= SoftKeyGroupIdUtils.NumberOfSoftKeys(NetworkTypes.SoftKeyGroupId.Ts300UserCGroupId); i++)
            {
                // Splits the key number into a column within its row, four keys per row.
                var iIndex = (i - 1) % 4;
                var sDisplayRow = i <= 4 ? "Upper" : "Lower";

                userCKeyControls.AddControl($"{captionSet}.UserCKeys.{sDisplayRow}Display.Label",
                    index: iIndex, acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
                userCKeyControls.AddControl($"{captionSet}.UserCKeys.Switch",
                    index: i, acQualifier: NetworkTypes.AssignerControlLocation.OnPanel);
            }

            // The tile type is checked only now, after every group above has been created.
            switch (captionSet)
            {
                case NetworkTypes.TileType.ChanTile:
                    break;

                case NetworkTypes.TileType.BroadcastMasterTile:
                    // For the master tile the group construction ends with a call to
                    // DisposeServer; ChanTile returns without further work.
                    DisposeServer();
                    break;

                default:
                    // Any tile type other than the two handled ones ends here, with the value
                    // passed as the actual value.
                    throw new ArgumentOutOfRangeException("tileType", captionSet, null);
            }
        }
    }
}
