/*
 * Builds the control-group layout for one kind of tile strip, once for every tile control-group
 * specifier returned by GroupBuilder. For each specifier it creates a three-level query tree that
 * ends in the QSwitch controls, plus a strip group that holds, in order, a bitmap display group, a
 * solo group, the mute switch, a meter group and the remote control. The argument is prefixed to
 * control names and group ids throughout, and Beam tiles differ from all others. Where the
 * standard layout adds real controls, Beam adds dummy controls, and where Beam adds path info
 * controls, the others add dummies.
 */
using PRIRORA.AssignerGroups;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	using PRIRORA.NetworkTypes;
	using static PRIRORA.NetworkTypes.AssignerControlLocation;
    using static PRIRORA.NetworkTypes.AssignerRegularity;    
    using static PRIRORA.NetworkTypes.TileType;

    public partial class TileGroups : AssignerGroups.GroupBuilder
    {
        /// <summary>
        /// The captionSet prefixes control names and ids: for Beam, the first group id is built
        /// from "BeamTile.QueryControls".
        /// </summary>
        private void ListActivator(TileType captionSet)
        {
            var tileGroupNames = AssignerGroups.GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Tile);
            bool isBeam = captionSet == Beam;
            // This is exactly the negation of isBeam, so every TileType other than Beam takes the
            // standard branches below.
            bool isStandard = captionSet != Beam;
            // Each specifier gets its own set of groups because ids pass through ToControlGroupId,
            // while the control names added inside stay the same for every specifier.
            foreach (var tileGroupName in tileGroupNames)
            {
                // The nesting is QueryControls, then Query, then Content, and only the innermost
                // level holds controls. This tree is not added to tileGroup.
                var queryControlGroup =
                    new ControlGroup(tileGroupName.ToControlGroupId(captionSet + "Tile.QueryControls"),
                        controls);

                var queryControlSubgroup =
                    new ControlGroup(
                        tileGroupName.ToControlGroupId(captionSet + "Tile.QueryControls.Query"),
                        controls);
                queryControlGroup.AddControlGroup(queryControlSubgroup);

                var queryContentGroup =
                    new ControlGroup(
                        tileGroupName.ToControlGroupId(captionSet + "Tile.QueryControls.Query.Content"),
                        controls);
                queryControlSubgroup.AddControlGroup(queryContentGroup);

                // QSwitch and its PH companion are added as a pair in this order.
                queryContentGroup.AddControl(captionSet + "Tile.Strip.QSwitch", location: private_);
                queryContentGroup.AddControl(captionSet + "Tile.Strip.QSwitch.PH", location: private_);

                // The strip group gains its children in a fixed order: bitmap group, solo group,
                // mute, meter group, remote.
                var tileGroup =
                    new ControlGroup(tileGroupName.ToControlGroupId(captionSet + "TileStripControls"),
                        controls);

                if (isBeam)
                {
                    var bitmapsGroup =
                        new ControlGroup(
                            tileGroupName.ToControlGroupId(captionSet + "Tile.Strip.BitmapDisplayGroup"),
                            controls);
                    tileGroup.AddControlGroup(bitmapsGroup);
                    AddPathInfoControls(bitmapsGroup, captionSet + "Tile.Strip.BitmapDisplay");
                }
                else
                {
                    // This uses the same group id as the Beam branch, so both tile kinds have a
                    // group under that id. It holds seven dummy controls instead of path info
                    // controls.
                    var dummyControlsGroup =
                        new ControlGroup(
                            tileGroupName.ToControlGroupId(captionSet + "Tile.Strip.BitmapDisplayGroup"),
                            controls);
                    tileGroup.AddControlGroup(dummyControlsGroup);

                    dummyControlsGroup.AddDummyControl();
                    dummyControlsGroup.AddDummyControl();
                    dummyControlsGroup.AddDummyControl();
                    dummyControlsGroup.AddDummyControl();
                    dummyControlsGroup.AddDummyControl();
                    dummyControlsGroup.AddDummyControl();
                    dummyControlsGroup.AddDummyControl();

                }

                var soloGroup =
                    new ControlGroup(
                        tileGroupName.ToControlGroupId(captionSet + "Tile.SoloGroup"),
                        controls);
                tileGroup.AddControlGroup(soloGroup);

                soloGroup.AddControl(captionSet + "Tile.Strip.AflSwitch", location: private_);
                // This name is a literal and not prefixed with captionSet, so every tile kind,
                // Beam included, adds this same Chan PFL control after its own AFL switch.
                soloGroup.AddControl("ChanTile.Strip.Disableable.PflSwitch.DisableableSwitchControl", location: private_);
                // Mute is added directly to the strip group, after the solo group and before the
                // meter group.
                tileGroup.AddControl(captionSet + "Tile.Strip.MuteSwitch", location: private_);

                var meterControlGroup =
                    new ControlGroup(
                        tileGroupName.ToControlGroupId(captionSet + "Tile.MeterGroup"),
                        controls);
                tileGroup.AddControlGroup(meterControlGroup);

                if (isStandard)
                {
                    // The nine meters come in three threes: automix, automix gate and signal, then
                    // de-esser, compressor and gate for stage 1, then the same for stage 2.
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.AutoMix",
                        location: private_);
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.AutoMixGate",
                        location: private_);
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.Signal",
                        location: private_);

                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.DeEsser1Mode",
                        location: private_);
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.Comp1",
                        location: private_);
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.Gate1",
                        location: private_);

                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.DeEsser2Mode",
                        location: private_);
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.Comp2",
                        location: private_);
                    meterControlGroup.AddControl(captionSet + "Tile.Strip.Meter.Gate2",
                        location: private_);
                }
                else
                {
                    // There is one dummy for each of the nine standard meter controls, so the
                    // meter group has nine entries for every tile kind.
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                    meterControlGroup.AddDummyControl();
                }

                if (isStandard)
                {
                    tileGroup.AddControl(captionSet + "Tile.Strip.Remote",
                        location: private_);
                }
                else
                {
                    // A single dummy takes the place of Remote, so the strip group ends with one
                    // entry for every tile kind.
                    tileGroup.AddDummyControl();
                }


            }

        }
    }
}
