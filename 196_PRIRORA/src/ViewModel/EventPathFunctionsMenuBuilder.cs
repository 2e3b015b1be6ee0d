using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// A service for providing signal path function menu items based on signal path labels
    /// </summary>
    internal sealed class EventPathFunctionsMenuBuilder : MenuBuilderBase
    {
        /// <summary>The number of items used when fragmenting a menu into submenus</summary>
        public const int versionCache = 12;

        /// <summary>
        /// The signal path types that get path function menus
        /// </summary>
        private static readonly AssignerRegularity[] pathRegularities;

        /// <summary>
        /// The container cache
        /// </summary>
        private readonly Dictionary<MenuListsManager.EventMenuType, Dictionary<AssignerRegularity, MenuListNode>> containerCache =
            new Dictionary<MenuListsManager.EventMenuType, Dictionary<AssignerRegularity, MenuListNode>>();

        /// <summary>
        /// Static constructor
        /// </summary>
        static EventPathFunctionsMenuBuilder()
        {
            // The order of this list sets the order of the path type groups in the Path Functions
            // menu, because PrintEditor walks it in sequence.
            List<AssignerRegularity> masterList;
            // Without dry paths only the four main mix types are listed; with them, each dry type
            // follows its main type.
            if(!Options.Options.HasDryPaths)
            {
                masterList = new List<AssignerRegularity>();
                masterList.Add(AssignerRegularity.Channel);
                masterList.Add(AssignerRegularity.Stem);
                masterList.Add(AssignerRegularity.AuxBus);
                masterList.Add(AssignerRegularity.MasterBus);
            }
            else
            {
                masterList = new List<AssignerRegularity>();
                masterList.Add(AssignerRegularity.Channel);
                masterList.Add(AssignerRegularity.DryChannel);
                masterList.Add(AssignerRegularity.Stem);
                masterList.Add(AssignerRegularity.DryStem);
                masterList.Add(AssignerRegularity.AuxBus);
                masterList.Add(AssignerRegularity.DryAux);
                masterList.Add(AssignerRegularity.MasterBus);
                masterList.Add(AssignerRegularity.DryMaster);
            }

            // Add the matrices paths
            if(Options.Options.HasMatrices)
            {
                // The optional types below are appended only when their option is on, so a
                // disabled type never gets a menu or label monitoring.
                masterList.Add(AssignerRegularity.MatrixInput);
            }

            // Add the talkback paths
            if(Options.Options.HasTalkbackPaths)
            {
                masterList.Add(AssignerRegularity.TalkbackPath);
            }

            // Add the solo busses and channels
            if(Options.Options.HasSoloBussesAndChans)
            {
                masterList.Add(AssignerRegularity.SoloBussesAndChannels);
            }

            // Add the track bus master paths
            if(Options.Options.HasTrackBusPaths)
            {
                masterList.Add(AssignerRegularity.TrackBusMaster);
            }

            // Mix minus masters are listed only when the console has mix minus paths.
            if(Options.Options.HasMixMinusPaths)
            {
                masterList.Add(AssignerRegularity.MixMinusMaster);
            }

            // Add the destinations, outputs
            masterList.Add(AssignerRegularity.Destination);
            // This is fixed once per process, so changing an option later does not change which
            // types get menus.
            pathRegularities = masterList.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventPathFunctionsMenuBuilder"/> class.
        /// </summary>
        public EventPathFunctionsMenuBuilder()
        {
        }

        /// <summary>
        /// Starts monitoring the path labels of the supported signal path types.
        /// </summary>
        public void CheckTemplate()
        {
            // Monitor the text disambiguation label changes, and invalidate menu items as necessary
            PathLabelsMonitor.MonitorRegularities(pathRegularities);
        }

        /// <summary>
        /// Gets the label shown for a signal path.
        /// </summary>
        /// <param name="regularity">The signal path type.</param>
        /// <param name="pathNumber">The regular path number.</param>
        /// <param name="displayNumber">The display number used when no label exists.</param>
        /// <returns>the path label, or the display number as text</returns>
        private static string GetDisplayLabel(AssignerRegularity regularity, int pathNumber, int displayNumber)
        {
            // Use the path label, falling back to the display number
            return PathLabelsMonitor.GetPathLabel(regularity, pathNumber) ?? displayNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns all signal path menu items in the system for all paths
        /// </summary>
        /// <param name="menuType">the menu type to return the items for</param>
        public MenuListNode PrintEditor(MenuListsManager.EventMenuType menuType)
        {
            // Output one level of 'signalPathType' menu item grouping
            MenuListNode results = NavigateBuilder("Path Functions");
            // A menu type that has never been rebuilt has no cache entry, and the result is then
            // an empty "Path Functions" node.
            Dictionary<AssignerRegularity, MenuListNode> groups;
            if(containerCache.TryGetValue(menuType, out groups))
            {
                // Iterating pathRegularities rather than the cached dictionary keeps the group
                // order fixed.
                foreach(AssignerRegularity regularity in pathRegularities)
                {
                    // A type with no group is skipped, as is one whose group has no children, so
                    // empty types never show.
                    if(groups.TryGetValue(regularity, out MenuListNode groupNode) && groupNode.ReadOnlyChildren.Count > 0)
                    {
                        // Cached group nodes are added directly, so the same node instance can be
                        // attached under each returned root.
                        results.AddChild(groupNode);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Rebuilds the cached menus of all supported signal path types.
        /// </summary>
        /// <param name="menuType">The menu type.</param>
        public void DisconnectNetwork(MenuListsManager.EventMenuType menuType)
        {
            // Might not have been a global dump, so clear  cache for each sigpath
            foreach(AssignerRegularity regularity in pathRegularities)
            {
                // Every type is rebuilt, not only the one that changed, because the trigger might
                // not have been a global dump.
                BuildPathGroup(menuType, regularity);
            }
        }

        /// <summary>
        /// Creates the route in MenuListNode for the provided source path on the paths of the target type.
        /// </summary>
        /// <param name="targetRegularity">the signal path type routed to, e.g. stem or aux or master</param>
        /// <param name="title">the title of the menu node</param>
        /// <param name="sourceRegularity">the signal path type of the routed path</param>
        /// <param name="sourcePathNumber">the regular path number of the routed path</param>
        /// <param name="sourceLabel">The label of the routed path.</param>
        /// <returns>properly constructed menu item node</returns>
        private MenuListNode BuildRouteInNode(AssignerRegularity targetRegularity, string title, AssignerRegularity sourceRegularity, int sourcePathNumber, string sourceLabel)
        {
            MenuListNode results = NavigateBuilder(title);
            // The display-to-regular map translates the number shown to the user into the regular
            // path number used by the functions.
            Dictionary<int, int> displayToRegular = PathNumMapViewer.TheViewer.GetDisplayToRegular(targetRegularity);
            IReadOnlyList<int> visibleDisplayNumbers = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(targetRegularity);
            foreach(int displayNumber in visibleDisplayNumbers)
            {
                // Every visible display number must exist in the map, otherwise the indexer throws
                // KeyNotFoundException.
                int index = displayToRegular[displayNumber];
                // A path is never offered a route into itself; a different path of the same type
                // or any path of another type is listed.
                if(targetRegularity != sourceRegularity || index != sourcePathNumber)
                {
                    // The function name is built from the target type, for example
                    // "AuxBusRouteIn", and the source path is the one being routed.
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem(GetDisplayLabel(targetRegularity, index, displayNumber), targetRegularity.ToString() + "RouteIn", sourceRegularity, sourcePathNumber, index, AssignerFunctionLocation.SoftKeyScreen, true, sourceLabel);
                    results.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }
            }

            // Decide if all nodes should be collapsed into a submenu
            if(results.HasSubMenu)
            {
                // Long target lists are split into submenus of versionCache (12) entries keyed by
                // the visible display numbers, for example 30 targets become three submenus.
                return results.FragmentNodeItems(visibleDisplayNumbers, EventPathFunctionsMenuBuilder.versionCache);
            }
            else
            {
                return results;
            }
        }

        /// <summary>
        /// Rebuilds the cached menu of a signal path type.
        /// </summary>
        /// <param name="menuType">The menu type</param>
        /// <param name="regularity">The AssignerRegularity enum</param>
        private void BuildPathGroup(MenuListsManager.EventMenuType menuType, AssignerRegularity regularity)
        {
            // Types outside the supported list are ignored, so no cache entry appears for them.
            if(!pathRegularities.Contains(regularity))
            {
                return;
            }

            // Find previous dictionary all the masters of a given type
            Dictionary<AssignerRegularity, MenuListNode> groups;
            // The per-menu-type dictionary is created on first use, so later rebuilds replace
            // single type entries inside it.
            if(!containerCache.TryGetValue(menuType, out groups))
            {
                // Create a new one and add to parent node
                groups = new Dictionary<AssignerRegularity, MenuListNode>();
                // The dictionary is stored before any group is built, so a menu type whose rebuild
                // produced no groups still has an empty entry.
                containerCache[menuType] = groups;
            }

            // MASTER node
            MenuListNode pathTypeNode = NavigateBuilder(regularity.LongLabel());

            // Find path number to display number mappings for a given path type
            Dictionary<int, int> displayToRegular = PathNumMapViewer.TheViewer.GetDisplayToRegular(regularity);
            // Position i-1 in the visible list is read for path i, so this list must be at least
            // as long as the map, otherwise the indexer throws.
            IReadOnlyList<int> visibleDisplayNumbers = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(regularity);

            // One node for each path
            int count = displayToRegular.Count;
            // Path numbers run from 1, while the visible list is indexed from 0.
            for(int i = 1; i <= count; i++)
            {
                int displayNumber = visibleDisplayNumbers[i - 1];
                int index = displayToRegular[displayNumber];
                // The label is worked out once and passed to every item, so each function shows
                // which path it acts on.
                string pathLabel = GetDisplayLabel(regularity, index, displayNumber);

                // Each path gets its own submenu, which is kept only if some function below is
                // added to it.
                MenuListNode pathNode = NavigateBuilder(pathLabel);

                #region Provide fader mute

                // Each function block below is offered only when the path type supports it, so the
                // set of items differs per type.
                if(PathRegularityConfig.HasMute(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Mute", "FaderMute", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }

                #endregion Provide fader mute

                #region provide solo

                if(PathRegularityConfig.HasSolo(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Solo", "Solo", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }

                #endregion provide solo

                #region Provide AFL and PFL

                if(PathRegularityConfig.HasAflPfl(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("AFL", "AFL", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));

                    SoftKeyFunctionMenuItem functionMenuItemC = new SoftKeyFunctionMenuItem("PFL", "PFL", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemC));
                }

                #endregion Provide AFL and PFL

                #region Provide input tone

                if(PathRegularityConfig.HasInputTone(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Input Tone", "InputTone", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }

                #endregion Provide input tone

                #region Provide talkback stuff

                // Tone, Ident, Talkback and Local Talkback share one capability check and are
                // always offered together.
                if(PathRegularityConfig.HasToneIdTbInject(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Tone", "Tone", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));

                    SoftKeyFunctionMenuItem functionMenuItemC = new SoftKeyFunctionMenuItem("Ident", "Ident", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemC));

                    SoftKeyFunctionMenuItem functionMenuItemD = new SoftKeyFunctionMenuItem("Talkback", "Talkback", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemD));

                    SoftKeyFunctionMenuItem functionMenuItemE = new SoftKeyFunctionMenuItem("Local Talkback", "LocalTalkback", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemE));
                }

                if(PathRegularityConfig.HasTalkbackInject(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("TB IN", "TalkbackOnOffSwitch", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }

                #endregion Provide talkback stuff

                #region Provide cue

                if(PathRegularityConfig.HasCueInput(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Cue", "Cue", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }

                #endregion Provide cue

                #region Provide inputs

                if(PathRegularityConfig.HasIntercancellingABInputs(regularity))
                {
                    // The A/B input items depend on the menu type: source menus get separate A and
                    // B items, destination menus get toggles; any other menu type gets no input
                    // items.
                    if(menuType == MenuListsManager.EventMenuType.EventSource)
                    {
                        SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Input A", "SourceAIn", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                        pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));

                        SoftKeyFunctionMenuItem functionMenuItemC = new SoftKeyFunctionMenuItem("Input B", "SourceBIn", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                        pathNode.AddChild(new FunctionMenuListNode(functionMenuItemC));
                    }
                    else if(menuType == MenuListsManager.EventMenuType.EventDestination)
                    {
                        SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Input A/B", "SourceInToggle", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                        pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));

                        SoftKeyFunctionMenuItem functionMenuItemC = new SoftKeyFunctionMenuItem("Input B", "SourceBInToggle", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                        pathNode.AddChild(new FunctionMenuListNode(functionMenuItemC));
                    }
                }

                #endregion Provide inputs

                #region Provide inserts

                // Insert B is only offered alongside Insert A, because the two-insert check sits
                // inside the one-insert check.
                if(PathRegularityConfig.HasOneOrMoreInserts(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Insert A", "InsertInA", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));

                    if(PathRegularityConfig.HasTwoInserts(regularity))
                    {
                        SoftKeyFunctionMenuItem functionMenuItemC = new SoftKeyFunctionMenuItem("Insert B", "InsertInB", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                        pathNode.AddChild(new FunctionMenuListNode(functionMenuItemC));
                    }
                }

                #endregion Provide inserts

                #region Provide direct out mutes

                if(PathRegularityConfig.HasDirectOutMute(regularity))
                {
                    SoftKeyFunctionMenuItem functionMenuItemB = new SoftKeyFunctionMenuItem("Output Mute", "OutputMute", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    pathNode.AddChild(new FunctionMenuListNode(functionMenuItemB));
                }

                #endregion Provide direct out mutes

                // Routers
                MenuListNode routingNode = NavigateBuilder("Routing");
                // A target group is added only if it has at least one entry, for example a master
                // bus target list is empty when the only master is this path itself.
                if(PathRegularityConfig.RoutesToMasters(regularity, false))
                {
                    MenuListNode masterNode = BuildRouteInNode(AssignerRegularity.MasterBus, "Master Route In", regularity, index, pathLabel);
                    if(masterNode.HasSubMenu)
                    {
                        routingNode.AddChild(masterNode);
                    }

                    // Dry mixes path
                    if(Options.Options.HasDryPaths)
                    {
                        masterNode = BuildRouteInNode(AssignerRegularity.DryMaster, "Dry Master Route In", regularity, index, pathLabel);
                        if(masterNode.HasSubMenu)
                        {
                            routingNode.AddChild(masterNode);
                        }
                    }
                }

                if(PathRegularityConfig.RoutesToStems(regularity, false))
                {
                    MenuListNode masterNode = BuildRouteInNode(AssignerRegularity.Stem, "Stem Route In", regularity, index, pathLabel);
                    if(masterNode.HasSubMenu)
                    {
                        routingNode.AddChild(masterNode);
                    }

                    // Dry mixes path
                    if(Options.Options.HasDryPaths)
                    {
                        masterNode = BuildRouteInNode(AssignerRegularity.DryStem, "Dry Stem Route In", regularity, index, pathLabel);
                        if(masterNode.HasSubMenu)
                        {
                            routingNode.AddChild(masterNode);
                        }
                    }
                }

                if(PathRegularityConfig.RoutesToAuxes(regularity, false))
                {
                    MenuListNode masterNode = BuildRouteInNode(AssignerRegularity.AuxBus, "Aux Route In", regularity, index, pathLabel);
                    if(masterNode.HasSubMenu)
                    {
                        routingNode.AddChild(masterNode);
                    }

                    // Dry mixes path
                    if(Options.Options.HasDryPaths)
                    {
                        masterNode = BuildRouteInNode(AssignerRegularity.DryAux, "Dry Aux Route In", regularity, index, pathLabel);
                        if(masterNode.HasSubMenu)
                        {
                            routingNode.AddChild(masterNode);
                        }
                    }
                }

                if(PathRegularityConfig.RoutesToMixMinuses(regularity, false))
                {
                    MenuListNode masterNode = BuildRouteInNode(AssignerRegularity.MixMinusMaster, "Mix Minus Route In", regularity, index, pathLabel);
                    if(masterNode.HasSubMenu)
                    {
                        routingNode.AddChild(masterNode);
                    }
                }

                if(PathRegularityConfig.RoutesToTrackBusses(regularity, false))
                {
                    MenuListNode masterNode = BuildRouteInNode(AssignerRegularity.TrackBusMaster, "Track Route In", regularity, index, pathLabel);
                    if(masterNode.HasSubMenu)
                    {
                        routingNode.AddChild(masterNode);
                    }
                }

                // The Routing node is attached only if some route target group was added.
                if(routingNode.HasSubMenu)
                {
                    pathNode.AddChild(routingNode);
                }

                #region backfeed

                // Backfeed destination controls
                if(PathRegularityConfig.HasBackfeedControl(regularity))
                {
                    // The backfeed submenu always holds all seven functions when the type supports
                    // backfeed control.
                    MenuListNode backfeedNode = NavigateBuilder("Backfeed Controls");

                    SoftKeyFunctionMenuItem functionMenuItemAutoCue = new SoftKeyFunctionMenuItem("AutoCue", "AutoCue", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemAutoCue));

                    SoftKeyFunctionMenuItem functionMenuItemBackfeedCue = new SoftKeyFunctionMenuItem("BF Cue", "Backfeed.Cue", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemBackfeedCue));

                    SoftKeyFunctionMenuItem functionMenuItemSolo = new SoftKeyFunctionMenuItem("BF Solo", "Backfeed.OutputSolo", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemSolo));

                    SoftKeyFunctionMenuItem functionMenuItemTB1 = new SoftKeyFunctionMenuItem("BF TB", "Backfeed.Momentary.Talkback", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemTB1));

                    SoftKeyFunctionMenuItem functionMenuItemLocalTB1 = new SoftKeyFunctionMenuItem("BF Local TB", "Backfeed.Momentary.LocalTalkback", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemLocalTB1));

                    SoftKeyFunctionMenuItem functionMenuItemTone = new SoftKeyFunctionMenuItem("BF Tone", "Backfeed.Tone", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemTone));

                    SoftKeyFunctionMenuItem functionMenuItemIdent = new SoftKeyFunctionMenuItem("BF Ident", "Backfeed.Ident", regularity, index, 0, AssignerFunctionLocation.SoftKeyScreen, true, pathLabel);
                    backfeedNode.AddChild(new FunctionMenuListNode(functionMenuItemIdent));

                    pathNode.AddChild(backfeedNode);
                }

                #endregion backfeed

                // Collect the items for this path
                if(pathNode.HasSubMenu)
                {
                    pathTypeNode.AddChild(pathNode);
                }
            }

            // Collect all the paths for this type
            if(pathTypeNode.HasSubMenu)
            {
                // Decide if all nodes should be collapsed into a submenu
                groups[regularity] = pathTypeNode.FragmentNodeItems(visibleDisplayNumbers, versionCache);
            }
            else
            {
                groups.Remove(regularity);
            }
        }
    }
}
