/*
 * Builds the tile's assigner functions in three groups. The first is a radio group that picks one
 * of four studio selection groups. The second is a set of DAW query switches, built only when DAW
 * control is enabled. The third is the focus and master fader path functions with a
 * screen-follow-select switch. Every object is created with new and not stored, so this code keeps
 * no reference to any of them. The methods share no state, apart from reading Options and the
 * controlEndings and functionEndings members.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AssignerGroups.GenericFunction;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;

using static PRIRORA.AssignerGroups.GroupBuilder;
using PRIRORA.AssignerLib;
using static PRIRORA.FrontPanel.Shared.DawQueryGroupSwapper;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PRIRORA.DisplayUtils;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class TileGroups : GroupBuilder
    {
        void OpenDockingPane()
        {
            // Creates a radio group of four entries at Tiny, 0, 0. All four entries use the same
            // swap group name and set no LED colour. Each entry's specifier index is one more than
            // the suffix in its name. For example, "Ts300StudioSelectionStudio0" is labelled
            // "Studio 1" and points at StudioSelectionStudioSelection index 1. Entry "...Studio3"
            // points at index 4. Adding a studio means adding an entry with the next name suffix,
            // label and index together.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Tiny,
                0,
                0,
                "Ts300MasterWithTiny.Functions.Studio",
                "Ts300StudioSelectionSwapPoint",
                new[] { new FunctionGroupSpecifier(AssignerRegularity.Tiny, 0, 0), },
                new[]
            {
                new RadioGroupSelectionFunctions.FunctionDetails("Ts300StudioSelectionStudio0",
                    new[] { "Studio 1" },
                    "Ts300MasterTile.SharedFunctions.Studio.SwapGroup",
                    new FunctionGroupSpecifier(AssignerRegularity.StudioSelectionStudioSelection, 1, 0),
                    on: LedColourType.None),
                new RadioGroupSelectionFunctions.FunctionDetails("Ts300StudioSelectionStudio1",
                    new[] { "Studio 2" },
                    "Ts300MasterTile.SharedFunctions.Studio.SwapGroup",
                    new FunctionGroupSpecifier(AssignerRegularity.StudioSelectionStudioSelection, 2, 0),
                    on: LedColourType.None),
                new RadioGroupSelectionFunctions.FunctionDetails("Ts300StudioSelectionStudio2",
                    new[] { "Studio 3" },
                    "Ts300MasterTile.SharedFunctions.Studio.SwapGroup",
                    new FunctionGroupSpecifier(AssignerRegularity.StudioSelectionStudioSelection, 3, 0),
                    on: LedColourType.None),
                new RadioGroupSelectionFunctions.FunctionDetails("Ts300StudioSelectionStudio3",
                    new[] { "Studio 4" },
                    "Ts300MasterTile.SharedFunctions.Studio.SwapGroup",
                    new FunctionGroupSpecifier(AssignerRegularity.StudioSelectionStudioSelection, 4, 0),
                    on: LedColourType.None),

            }, LedColourType.None);
        }

        enum FunctionPanelControlGroupType
        {
            Switches,
            Encoder,
            Fader,
            PathLabel
        }

        void CloseSelection()
        {
            // With HasDawControl false, this method creates no swapper and no switches.
            if (Options.Options.HasDawControl)
            {
                // The swapper's first argument, "DawQueryAction", is the same string passed as the
                // first argument to every EnumToSwitch below.
                new DawQueryGroupSwapper(
                    "DawQueryAction",
                    "Chan/MasterTile.QueryFunctions.DAW",
                    "DawQuerySwitch",
                    "Chan/MasterTile.QueryFunctions.DAW.Sel",
                    "Chan/MasterTile.QueryFunctions.DAW.Rec",
                    "Chan/MasterTile.QueryFunctions.DAW.Auto");

                // Builds one Rec switch and one Auto switch for each value that AllRegulars
                // returns for FrontPanelModuleTypes. Each value is passed as that pair's regular
                // index, with 0 as the following argument. If AllRegulars returns no values, only
                // the swapper is created.
                foreach (var studioNumber in AssignerRegularityHelper.AllRegulars(AssignerRegularity.FrontPanelModuleTypes))
                {
                
                    // The Rec switch takes its values from the list Rec and None and uses
                    // controlEndings. Its LED map has an entry only for Rec, which shows On in
                    // Red, so None has no entry in the map.
                    new EnumToSwitch<DawQueryGroupSwapper.DawQueryAction>(
                        "DawQueryAction",
                        AssignerRegularity.FrontPanelModuleTypes,
                        studioNumber,
                        0,
                        "DawQueryAction.Rec",
                        controlEndings,
                        new List<DawQueryAction>
                        {
                            DawQueryAction.Rec, DawQueryAction.None
                        },
                        new Dictionary<DawQueryAction, LedValueEventArgs>
                        {
                            { DawQueryAction.Rec, LedValueEventArgs.On },
                        },
                        AssignerFunctionLocation.LeftSwitchBoard,
                        LedColourType.Red);

                    // The Auto switch mirrors the Rec switch but uses functionEndings. Only Auto
                    // has a map entry, shown On in LightGreen.
                    new EnumToSwitch<DawQueryGroupSwapper.DawQueryAction>(
                        "DawQueryAction",
                        AssignerRegularity.FrontPanelModuleTypes,
                        studioNumber,
                        0,
                        "DawQueryAction.Auto",
                        functionEndings,
                        new List<DawQueryAction>
                        {
                            DawQueryAction.Auto, DawQueryAction.None
                        },
                        new Dictionary<DawQueryAction, LedValueEventArgs>
                        {
                            { DawQueryAction.Auto, LedValueEventArgs.On },
                        },
                        AssignerFunctionLocation.LeftSwitchBoard,
                        LedColourType.LightGreen);
                }
            }
        }

        void DeployBookmark()
        {

            // The two path ids have the same regularity, indices and location, MasterFunctions,
            // and differ only by name. Each is passed to the functions below that work on that
            // path.
            var focusFaderPath = new NetworkFunctionId("FocusFaderPath", AssignerRegularity.Tiny, 0, 0,
                AssignerFunctionLocation.MasterFunctions);

            var masterFaderPath = new NetworkFunctionId("MasterFaderPath", AssignerRegularity.Tiny, 0, 0,
                    AssignerFunctionLocation.MasterFunctions);

            // The lock-state function watches the focus fader path and is given the QueryManager
            // singleton instance.
            new FocusFaderLockStateFunction("FocusFaderLockState", AssignerRegularity.Tiny, 0, 0, focusFaderPath, Singleton<QueryManager>.Instance);

            // Creates one call-path function per fader path, named FocusFaderCallPath and
            // MasterFaderCallPath.
            new FaderPathCallAssignerFunction("FocusFaderCallPath", AssignerRegularity.Tiny, 0, 0, focusFaderPath);
            new FaderPathCallAssignerFunction("MasterFaderCallPath", AssignerRegularity.Tiny, 0, 0, masterFaderPath);

            // Both entries report LedStatus.LedOn and differ only in primary colour. The LedOn
            // state shows LightGreen and the LedOff state shows None.
            var AssignerStateMap = new Dictionary<LedStatus, LedValueEventArgs>
            {
                { LedStatus.LedOn, LedValueEventArgs.Create(LedStatus.LedOn, LedColourType.LightGreen, LedColourType.None) },
                { LedStatus.LedOff, LedValueEventArgs.Create(LedStatus.LedOn, LedColourType.None, LedColourType.None) },
            };

            // The switch is placed on the left switch board using the map above, with null passed
            // as the argument after the map.
            new MappedLedValueSwitch(
                "ScreenFollowSelectMode",
                AssignerRegularity.Tiny, 0, 0,
                "Mapped.ScreenFollowSelectMode",
                AssignerStateMap,
                null,
                AssignerFunctionLocation.LeftSwitchBoard);

            }
        }
    }
