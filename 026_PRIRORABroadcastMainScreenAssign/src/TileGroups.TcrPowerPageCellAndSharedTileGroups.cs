using System;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : GroupBuilder
    {
        /// <summary>
        /// Builds GFG for the TCR power control tile.
        /// </summary>
        private void BuildTcrPowerTileGroups()
        {
            // Controls
            var button = new ControlGroup("TcrPowerTile.Controls", AssignerRegularity.Tempest);

            // Console standby switch in Auxiliary Master Group.
            button.AddControl("TcrPowerTile.Console.Standby.Switch", locationOverride: AssignerControlLocation.PrimaryPageAuxiliaryMaster);

            // Primary console power switch( s also feature dual redundant LEDs.)
            button.AddControl("TcrPowerTile.Console.Power.Switch", locationOverride: AssignerControlLocation.PrimaryPageAuxiliaryMaster);
            // The power switch, its .PH companion and both status LEDs all share the auxiliary
            // master location, keeping the redundant pair together with the switch.
            button.AddControl("TcrPowerTile.Console.Power.Switch.PH", locationOverride: AssignerControlLocation.PrimaryPageAuxiliaryMaster);
            button.AddControl("TcrPowerTile.Console.Power.StatusA", locationOverride: AssignerControlLocation.PrimaryPageAuxiliaryMaster);
            button.AddControl("TcrPowerTile.Console.Power.StatusB", locationOverride: AssignerControlLocation.PrimaryPageAuxiliaryMaster);

            // Functions
            var function = new FunctionGroup("TcrPowerTile.Stow.Functions", AssignerRegularity.Tempest);
            // The stow state function sits on the auxiliary PFK location, not with the power
            // controls.
            function.AddFunction("TileIsScreenStowedFunction", AssignerRegularity.Tempest, 0, 0, AssignerFunctionLocation.PrimaryPageAuxiliaryPfk);
        }

        /// <summary>
        /// Build a function group in a primary page cell comprising:
        ///     1) Main input functions for continuous control.
        ///     2) Path name display functions.
        ///     3) Gain display functions.
        ///     4) Space for format name function for continuous control.
        ///     5) LCD display mode function for continuous control.
        /// </summary>
        /// <param name="primaryPageCell"></param>
        /// <param name="assignerRegularity"></param>
        /// <param name="generatorId"></param>
        private void BuildPrimaryPageCellFunctions(FunctionGroup primaryPageCell, AssignerRegularity assignerRegularity, int generatorId)
        {

            // Encoder / fader value control function group
            primaryPageCell.AddFunction(NoFunctionId);

            // Slot order must stay in step with BuildStowedPrimaryPageCellFunctions, which fills
            // the same seven positions with NoFunctionId.
            primaryPageCell.AddFunction("PathLabel", locationOverride: AssignerFunctionLocation.PrimaryPageContinuousOptionUnnamed);

            // Continuous value display function region
            var regularity = AssignerRegularityHelper.IsSlaveRegularity(assignerRegularity) ? AssignerRegularityHelper.GetMasterRegularity(assignerRegularity) : assignerRegularity;

            // Slave paths take the display function id from their master's regularity label, so a
            // slave cell shows the same gain label as its master.
            var gainDisplayFunctionId = CommonFunctionStore.GetDisplayFunctionId(AssignerRegularityHelper.Label(regularity));
            // The value display keeps the cell's own regularity and generator id rather than the
            // master's. "{0:00}" pads to two digits, so 5 shows as "05".
            var gainValueDisplayFunction = CommonTempestFunctionStore.GetRegularFormatDisplayFunction(assignerRegularity, generatorId, "{0:00}", true);
            primaryPageCell.AddFunction(gainDisplayFunctionId);
            primaryPageCell.AddFunction(gainValueDisplayFunction);
                 
            // Format label - only formatted paths
            if (PathRegularityConfig.IsFormattedPath(assignerRegularity) && !AssignerRegularityHelper.IsSlaveRegularity(assignerRegularity))
            {
                // Slave paths never get a format label even when formatted; they fall through to
                // the empty slot.
                primaryPageCell.AddFunction("FormatShortName", locationOverride: AssignerFunctionLocation.PrimaryPageContinuousOptionUnnamed);
            }
            else
            {
                // The empty entry keeps the slot count fixed, so the LCD type and DSP slots that
                // follow keep their positions whether or not a format label is present.
                primaryPageCell.AddFunction(NoFunctionId);
            }

            // This is always registered with Tempest regularity and indices 0, 0, whatever the
            // cell's own regularity.
            primaryPageCell.AddFunction("ChanTileLcdShowType", AssignerRegularity.Tempest, 0, 0, AssignerFunctionLocation.PrimaryPageContinuousOption);

            if (PathRegularityConfig.IsAudioPath(assignerRegularity))
            {
                primaryPageCell.AddFunction("DSPDeallocated", locationOverride: AssignerFunctionLocation.PrimaryPageContinuousOptionUnnamed);
            }
            else
            {
                // Non-audio paths get an empty slot here so every cell ends with the same number
                // of functions.
                primaryPageCell.AddFunction(NoFunctionId);
            }
        }

        /// <summary>
        /// Called to create the tile that is stowed when there are no previous tiles
        /// </summary>
        /// <param name="primaryPageCell"></param>
        /// <param name="networkFunctionId"></param>
        private void BuildStowedPrimaryPageCellFunctions(FunctionGroup primaryPageCell, NetworkFunctionId networkFunctionId)
        {
            // Encoder / fader value control
            primaryPageCell.AddFunction(networkFunctionId);

            // Path name display
            primaryPageCell.AddFunction(NoFunctionId);

            // Gain display
            primaryPageCell.AddFunction(NoFunctionId);

            // Gain value display
            primaryPageCell.AddFunction(NoFunctionId);

            // Format name display
            primaryPageCell.AddFunction(NoFunctionId);

            // Channel LCD display type
            primaryPageCell.AddFunction(NoFunctionId);

            // No dsp deallocated error on a stowed screen!
            primaryPageCell.AddFunction(NoFunctionId);
        }

        /// <summary>
        /// Builds GFG for the Shared disconnect/stow/swap tiles.
        /// </summary>
        /// <param name="tileType"></param>
        private void BuildSharedTileFunctions(TileType tileType)
        {
            var functionGroupSpecifier = new FunctionGroupSpecifier(AssignerRegularity.Tempest);
            // Group ids are built from the enum name, so TileType.BroadcastMasterTile yields
            // "BroadcastMasterTile.Functions".
            var functionGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId(tileType + ".Functions"));
            var studioGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId(tileType + ".Functions.Studio"));
            functionGroup.AddFunctionGroup(studioGroup);

            // Registers Ts300StudioSelectionStudio0 through Studio3.
            for (int i = 0; i < 4; i++)
            {
                var functionName = "Ts300StudioSelectionStudio" + i;
                studioGroup.AddFunction(functionName, AssignerRegularity.Tempest, 0, 0, AssignerFunctionLocation.PrimaryPageAuxiliaryOption);
            }

            // The swap group has a fixed name and Any regularity with indices 1, 0, so every tile
            // type refers to the same swap group.
            var swapGroupName = new FunctionGroupId("Ts300MasterTile.SharedFunctions.Studio.SwapGroup", AssignerRegularity.Any, 1, 0);
            studioGroup.AddFunctionGroup(swapGroupName, "Ts300StudioSelectionSwapPoint");

            functionGroup.AddFunctionGroup(panelGroupsAssigner);

            var focusFaderfocusFaderLabelAdaptorFunctionGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId(tileType + ".FocusFaderLabelAdaptorFunctions"));
            functionGroup.AddFunctionGroup(focusFaderfocusFaderLabelAdaptorFunctionGroup);
            // Names join the tile type with "Tile", so Master gives
            // "MasterTile.FocusFaderFP.FPAdaptor.Encoder".
            focusFaderfocusFaderLabelAdaptorFunctionGroup.AddFunction(tileType + "Tile.FocusFaderFP.FPAdaptor.Encoder", locationOverride: AssignerFunctionLocation.PrimaryPageAuxiliaryPfk);
            focusFaderfocusFaderLabelAdaptorFunctionGroup.AddFunction(tileType + "Tile.FocusFaderFP.FPAdaptor.Encoder.Touch", locationOverride: AssignerFunctionLocation.PrimaryPageAuxiliaryPfk);
            focusFaderfocusFaderLabelAdaptorFunctionGroup.AddFunction(tileType + "Tile.FocusFaderFP.FPAdaptor.FaderBackstop", locationOverride: AssignerFunctionLocation.PrimaryPageAuxiliaryPfk);
            //Pfl Switch
            focusFaderfocusFaderLabelAdaptorFunctionGroup.AddFunction("MasterTile.Focus.Disableable.Pfl.Switch.DisableableSwitchFunction", locationOverride: AssignerFunctionLocation.PrimaryPageAuxiliaryPfk);

            // The disable control goes in the continuous option location, while the switch it acts
            // on is on the PFK.
            focusFaderfocusFaderLabelAdaptorFunctionGroup.AddFunction("DisableTilePflSwitch", AssignerRegularity.Tempest, 0, 0, AssignerFunctionLocation.PrimaryPageContinuousOption);

            // Create the tile-specific user key soft key function group
            var hardKeyFunctionGroup = new SoftKeyFunctionGroup(functionGroupSpecifier.ToFunctionGroupId(tileType + ".UserCKeyFunctions"));
            // Two leading empty entries come before the per-key pairs.
            hardKeyFunctionGroup.AddFunction(NoFunctionId);
            hardKeyFunctionGroup.AddFunction(NoFunctionId);
            // Keys run from 1 to the count inclusive. Each adds a label and a placeholder, so N
            // keys give 2 + 2N entries.
            for (int key = 1; key <= SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserCGroupId); key++)
            {
                hardKeyFunctionGroup.AddSoftKeyLabelFunction(key);
                hardKeyFunctionGroup.AddPlaceholderFunction(key);
            }
            // Every tile type registers under the same TSPrimaryFP1PagesUKey soft key group id.
            SoftKeyFunctionGroupManager.TheInstance.AddSoftKeyFunctionGroups(SoftKeyGroupId.Ts300UserCGroupId, hardKeyFunctionGroup);

            // Only BroadcastMasterTile and ChanTile are accepted. Any other type throws, but only after its
            // groups have already been built and registered.
            switch (tileType)
            {
                case TileType.BroadcastMasterTile:
                    break;
                case TileType.ChanTile:
                    // Only ChanTile tiles navigate the device after setup.
                    NavigateDevice();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tileType), tileType, null);
            }
        }
    }
}
