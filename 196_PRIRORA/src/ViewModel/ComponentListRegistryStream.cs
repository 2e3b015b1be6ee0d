/*
 * Builds soft-key function menus for audio path types and caches them per event menu type. The
 * static constructor fixes the ordered set of path types from Options. ToggleWindow rebuilds each
 * type's menu through BuildPathMenu and stores it in menusByType. BatchBuildAssistant then gathers
 * the cached menus under a new "Path Functions" root in that fixed order. Each path's node holds
 * function items gated by PathRegularityConfig, plus a "Routing" submenu built by
 * BuildRouteInMenu, and empty nodes are dropped at every level.
 */
using System.Collections.Generic;
using NetworkTypes = PRIRORA.NetworkTypes;
using UIFramework = PRIRORA.UIFramework;
using MenuListNode = PRIRORA.UIFramework.MenuListNode;
using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;
using AssignerRegularityHelper = PRIRORA.NetworkTypes.AssignerRegularityHelper;
using Options = PRIRORA.Options.Options;
using PathLabelsMonitor = PRIRORA.DisplayUtils.PathLabelsMonitor;
using PathNumMapViewer = PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer;
using System.Linq;
using MenuListExtensions = PRIRORA.ViewModel.MenuLists.MenuListExtensions;
using Globalization = System.Globalization;
using EventMenuType = PRIRORA.ViewModel.MenuLists.MenuListsManager.EventMenuType;
using PathRegularityConfig = PRIRORA.UIConfig.PathRegularityConfig;

namespace ViewModel
{
    internal sealed class ComponentListRegistryStream : DriveLayoutRegistryStream
    {
        /// <summary>
        /// Passed as the third argument to every FragmentNodeItems call here, so changing it
        /// affects both the per-type path menus and the route-in menus.
        /// </summary>
        public const int versionSet = 12;
        /// <summary>
        /// Its order sets the order of categories in BatchBuildAssistant, and BuildPathMenu accepts
        /// only the types it contains.
        /// </summary>
        private static readonly AssignerRegularity[] pathRegularities;

        /// <summary>
        /// Runs once per process, so the set reflects Options as they stand at first use of the
        /// class; later option changes do not alter it.
        /// </summary>
        static ComponentListRegistryStream()
        {
            var builder1 = new List<AssignerRegularity>();
            // Without dry paths there are four base types. With dry paths each base type is
            // followed by its dry counterpart, giving eight in the order Channel, DryChannel,
            // Stem, DryStem, Aux, DryAux, Master, DryMaster.
            if (!Options.HasDryPaths)
            {
                builder1.Add(AssignerRegularity.Channel);
                builder1.Add(AssignerRegularity.Stem);
                builder1.Add(AssignerRegularity.Aux);
                builder1.Add(AssignerRegularity.Master);
            }
            else
            {
                builder1.Add(AssignerRegularity.Channel);
                builder1.Add(AssignerRegularity.DryChannel);
                builder1.Add(AssignerRegularity.Stem);
                builder1.Add(AssignerRegularity.DryStem);
                builder1.Add(AssignerRegularity.Aux);
                builder1.Add(AssignerRegularity.DryAux);
                builder1.Add(AssignerRegularity.Master);
                builder1.Add(AssignerRegularity.DryMaster);
            }
            var builder = builder1;
            // Optional types are appended after the base types in this fixed order, each only when
            // its option is set.
            if (Options.HasMatrices)
                builder.Add(AssignerRegularity.Matrix);
            if (Options.HasTalkbackPaths)
                builder.Add(AssignerRegularity.OutputToTb);
            if (Options.HasSoloBussesAndChans)
                builder.Add(AssignerRegularity.Solo);
            if (Options.HasTrackBusPaths)
                builder.Add(AssignerRegularity.TrackBus);
            if (Options.HasMixMinusPaths)
                builder.Add(AssignerRegularity.MixMinus);
            // Added whatever the options, so it is always the last entry.
            builder.Add(AssignerRegularity.VictorAux);
            pathRegularities = builder.ToArray();
        }

        /// <summary>
        /// Outer key is the event menu type, inner key the path type, and the value is the
        /// fragmented menu from the last BuildPathMenu call. An inner entry exists only if that
        /// build produced at least one path node.
        /// </summary>
        private readonly Dictionary<EventMenuType, Dictionary<AssignerRegularity, MenuListNode>> menusByType =
            new Dictionary<EventMenuType, Dictionary<AssignerRegularity, MenuListNode>>();

        public ComponentListRegistryStream()
        {
        }

        /// <summary>
        /// Hands the same ordered path type set to PathLabelsMonitor.
        /// </summary>
        public void ClearStream()
        {
            PathLabelsMonitor.MonitorRegularities(pathRegularities);
        }

        /// <summary>
        /// Uses the monitor's label for the internal path number when it returns one. Otherwise it
        /// falls back to the display number in invariant culture, so display number 7 with no label
        /// gives "7" on every locale.
        /// </summary>
        private static string GetPathLabel(AssignerRegularity regularity, int pathNumber, int displayNumber)
        {
            return PathLabelsMonitor.GetPathLabel(regularity, pathNumber) ??
                   displayNumber.ToString(Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a new root on every call. If ToggleWindow has never run for this menu type, the
        /// root comes back with no children. Iterating pathRegularities rather than the cached
        /// dictionary keeps the category order fixed.
        /// </summary>
        public MenuListNode BatchBuildAssistant(EventMenuType valuesDisposed)
        {
            var resultSet = HideVector("Path Functions");

            Dictionary<AssignerRegularity, MenuListNode> home;
            if (menusByType.TryGetValue(valuesDisposed, out home))
            {
                foreach (var f in pathRegularities)
                {
                    MenuListNode category;
                    // Skips types that have no cached menu and menus with no children.
                    if (!home.TryGetValue(f, out category) || category.ReadOnlyChildren.Count <= 0)
                        continue;
                    resultSet.AddChild(category);
                }
            }

            return resultSet;
        }

        /// <summary>
        /// Rebuilds every path type's menu for this menu type. It must run before
        /// BatchBuildAssistant if that call is to return content.
        /// </summary>
        public void ToggleWindow(EventMenuType valuesDisposed)
        {
            foreach (var currentPath in pathRegularities)
            {
                BuildPathMenu(valuesDisposed, currentPath);
            }
        }

        /// <summary>
        /// Adds one item per visible display number of the target type and maps it to the internal
        /// path number. The source path itself is skipped when the types match, so building "Master
        /// Route In" for Master path 3 omits Master 3. The function name is the target enum name
        /// plus "RouteIn", for example "MasterRouteIn".
        /// </summary>
        private MenuListNode BuildRouteInMenu(AssignerRegularity targetRegularity, string title,
            AssignerRegularity sourceRegularity, int sourcePath, string pathLabel)
        {
            var resultSet = HideVector(title);
            var dictionary = PathNumMapViewer.TheViewer.GetDisplayToRegular(targetRegularity);
            var visibleMatrixOutputs = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(targetRegularity);
            foreach (var displayNumber in visibleMatrixOutputs)
            {
                // Every visible display number must be a key in the display-to-path map, or the
                // indexer throws.
                var currentWindow1 = dictionary[displayNumber];
                if (targetRegularity != sourceRegularity || currentWindow1 != sourcePath)
                {
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        GetPathLabel(targetRegularity, currentWindow1, displayNumber),
                        targetRegularity + "RouteIn", sourceRegularity, sourcePath, currentWindow1,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, pathLabel);
                    resultSet.AddChild(new UIFramework.FunctionMenuListNode(selection));
                }
            }

            // Only a non-empty node is fragmented. An empty node is returned as is, and callers
            // drop it by testing HasSubMenu.
            if (resultSet.HasSubMenu)
            {
                return MenuListExtensions.FragmentNodeItems(resultSet, visibleMatrixOutputs,
                    ComponentListRegistryStream.versionSet);
            }

            return resultSet;
        }

        /// <summary>
        /// Builds one node per visible path of the given type, each holding its function items and
        /// a routing submenu. The fragmented result replaces the cache entry for this type and menu
        /// type.
        /// </summary>
        private void BuildPathMenu(EventMenuType menuType, AssignerRegularity regularity)
        {
            // Types outside the enabled set are ignored, and any cached menu for them is left
            // untouched.
            if (!pathRegularities.Contains(regularity))
                return;
            Dictionary<AssignerRegularity, MenuListNode> dictionary;
            // Creates the inner map on first use for this menu type, so later builds of other path
            // types share it.
            if (!menusByType.TryGetValue(menuType, out dictionary))
            {
                dictionary = new Dictionary<AssignerRegularity, MenuListNode>();
                menusByType[menuType] = dictionary;
            }

            var mixMinusGroup = HideVector(AssignerRegularityHelper.LongLabel(regularity));
            var dictionary1 = PathNumMapViewer.TheViewer.GetDisplayToRegular(regularity);
            var list = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(regularity);
            // The loop counts up to the map's size but reads the visible list, so the list must
            // hold at least that many entries. For example, with four mapped paths it reads
            // list[0] through list[3].
            for (int i1 = dictionary1.Count, i = 1; i <= i1; ++i)
            {
                // delete is the display number and num1 the internal path number it maps to. The
                // label, block, comes from both.
                var delete = list[i - 1];
                var num1 = dictionary1[delete];
                var block = GetPathLabel(regularity, num1, delete);
                var handle = HideVector(block);
                // Every item below passes the path number, 0 as the next number, and the path
                // label as the last argument. Items appear in the order of these checks.
                if (PathRegularityConfig.HasMute(regularity))
                {
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Mute", "FaderMute",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                }

                if (PathRegularityConfig.HasSolo(regularity))
                {
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Solo", "Solo",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                }

                if (PathRegularityConfig.HasAflPfl(regularity))
                {
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("AFL", "AFL",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                    var node = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("PFL", "PFL", regularity,
                        num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(node));
                }

                if (PathRegularityConfig.HasInputTone(regularity))
                {
                    var item = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Input Tone", "InputTone",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(item));
                }

                if (PathRegularityConfig.HasToneIdTbInject(regularity))
                {
                    var node = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Tone", "Tone",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(node));
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Ident", "Ident",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                    var item = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Talkback", "Talkback",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(item));
                    var block1 = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Local Talkback",
                        "LocalTalkback", regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true,
                        block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(block1));
                }

                if (PathRegularityConfig.HasTalkbackInject(regularity))
                {
                    var node = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("TB IN",
                        "TalkbackOnOffSwitch", regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey,
                        true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(node));
                }

                if (PathRegularityConfig.HasCueInput(regularity))
                {
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Cue", "Cue",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                }

                // What is offered depends on the menu type. Event sources get separate "Input A"
                // and "Input B" items, event destinations get the "Input A/B" and "Input B"
                // toggles, and any other menu type gets neither.
                if (PathRegularityConfig.HasIntercancellingABInputs(regularity))
                {
                    if (menuType == EventMenuType.EventSource)
                    {
                        var item = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Input A", "SourceAIn",
                            regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                        handle.AddChild(new UIFramework.FunctionMenuListNode(item));
                        var item1 = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Input B", "SourceBIn",
                            regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                        handle.AddChild(new UIFramework.FunctionMenuListNode(item1));
                    }
                    else if (menuType == EventMenuType.EventDestination)
                    {
                        var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Input A/B",
                            "SourceInToggle", regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true,
                            block);
                        handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                        var node = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Input B",
                            "SourceBInToggle", regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey,
                            true, block);
                        handle.AddChild(new UIFramework.FunctionMenuListNode(node));
                    }
                }

                // "Insert B" is offered only inside the one-or-more-inserts branch, so it never
                // appears without "Insert A".
                if (PathRegularityConfig.HasOneOrMoreInserts(regularity))
                {
                    var node = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Insert A", "InsertInA",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(node));
                    if (PathRegularityConfig.HasTwoInserts(regularity))
                    {
                        var item = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Insert B", "InsertInB",
                            regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                        handle.AddChild(new UIFramework.FunctionMenuListNode(item));
                    }
                }

                if (PathRegularityConfig.HasDirectOutMute(regularity))
                {
                    var selection = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("Output Mute",
                        "OutputMute",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    handle.AddChild(new UIFramework.FunctionMenuListNode(selection));
                }

                // Collects route-in menus for this path. Each is added only if it has items, so a
                // target type whose only visible path is this one adds nothing.
                var fader = HideVector("Routing");
                if (PathRegularityConfig.RoutesToMasters(regularity, false))
                {
                    var singleRoute = BuildRouteInMenu(AssignerRegularity.Master, "Master Route In", regularity,
                        num1, block);
                    if (singleRoute.HasSubMenu)
                        fader.AddChild(singleRoute);
                    // The dry counterpart is built only when dry paths exist, which matches the
                    // types placed in the static set.
                    if (Options.HasDryPaths)
                    {
                        var dryList = BuildRouteInMenu(AssignerRegularity.DryMaster, "Dry Master Route In",
                            regularity, num1, block);
                        if (dryList.HasSubMenu)
                            fader.AddChild(dryList);
                    }
                }

                if (PathRegularityConfig.RoutesToStems(regularity, false))
                {
                    var singleRoute = BuildRouteInMenu(AssignerRegularity.Stem, "Stem Route In", regularity, num1, block);
                    if (singleRoute.HasSubMenu)
                        fader.AddChild(singleRoute);
                    if (Options.HasDryPaths)
                    {
                        var dryList = BuildRouteInMenu(AssignerRegularity.DryStem, "Dry Stem Route In", regularity,
                            num1, block);
                        if (dryList.HasSubMenu)
                            fader.AddChild(dryList);
                    }
                }

                if (PathRegularityConfig.RoutesToAuxes(regularity, false))
                {
                    var singleRoute = BuildRouteInMenu(AssignerRegularity.Aux, "Aux Route In", regularity, num1, block);
                    if (singleRoute.HasSubMenu)
                        fader.AddChild(singleRoute);
                    if (Options.HasDryPaths)
                    {
                        var dryList = BuildRouteInMenu(AssignerRegularity.DryAux, "Dry Aux Route In", regularity,
                            num1, block);
                        if (dryList.HasSubMenu)
                            fader.AddChild(dryList);
                    }
                }

                if (PathRegularityConfig.RoutesToMixMinuses(regularity, false))
                {
                    var mixMinusRoute = BuildRouteInMenu(AssignerRegularity.MixMinus, "Mix Minus Route In", regularity, num1,
                        block);
                    if (mixMinusRoute.HasSubMenu)
                        fader.AddChild(mixMinusRoute);
                }

                if (PathRegularityConfig.RoutesToTrackBusses(regularity, false))
                {
                    var trackRoute = BuildRouteInMenu(AssignerRegularity.TrackBus, "Track Route In", regularity, num1,
                        block);
                    if (trackRoute.HasSubMenu)
                        fader.AddChild(trackRoute);
                }

                // An empty routing node is not attached.
                if (fader.HasSubMenu)
                    handle.AddChild(fader);

                // Groups seven backfeed functions under one submenu for this path.
                if (PathRegularityConfig.HasBackfeedControl(regularity))
                {
                    var focus = HideVector("Backfeed Controls");
                    var firstResult = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("AutoCue",
                        "AutoCue", regularity, num1, 0,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(firstResult));
                    var firstResult1 = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Cue",
                        "Backfeed.Cue", regularity, num1, 0,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(firstResult1));
                    var result = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Solo",
                        "Backfeed.OutputSolo", regularity, num1, 0,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(result));
                    var node = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("BF TB",
                        "Backfeed.Momentary.Talkback", regularity, num1, 0,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(node));
                    var selection1 = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Local TB",
                        "Backfeed.Momentary.LocalTalkback",
                        regularity, num1, 0, NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(selection1));
                    var item1 = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Tone", "Backfeed.Tone",
                        regularity, num1, 0,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(item1));
                    var firstEntry = new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Ident",
                        "Backfeed.Ident", regularity, num1, 0,
                        NetworkTypes.AssignerFunctionLocation.SoftKey, true, block);
                    focus.AddChild(new UIFramework.FunctionMenuListNode(firstEntry));
                    handle.AddChild(focus);
                }

                // A path with no functions and no routing is left out of the type menu.
                if (handle.HasSubMenu)
                    mixMinusGroup.AddChild(handle);
            }

            // Nothing is cached when the type has no items, and any earlier cached menu is removed.
            if (mixMinusGroup.HasSubMenu)
            {
                // Fragments using the visible display numbers, the same list the loop walked.
                dictionary[regularity] = MenuListExtensions.FragmentNodeItems(mixMinusGroup, list,
                    ComponentListRegistryStream.versionSet);
            }
            else
            {
                dictionary.Remove(regularity);
            }
        }
    }
}
