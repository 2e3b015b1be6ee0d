/*
 * Builds the soft-key assignment menu of per-path functions: a root "Path Functions" node with one
 * submenu per path kind, each listing numbered paths and the functions each path offers. The
 * static constructor fixes the set and order of path kinds once, from the Options flags.
 * SelectBookmark picks one of two builder delegates by IsLiveFamily and hands it to AddPathNodes,
 * which calls BuildPathNode for each kind. Each builder runs in two modes: with a null parent it
 * only reports whether a kind has any function, and with a parent it creates the path's node and
 * attaches it.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ViewModel
{
    internal sealed class ConditionTypeRegistryStream : DriveLayoutRegistryStream
    {
        /// <summary>
        /// Passed unchanged as the second argument of FragmentNodeItems each time BuildPathNode
        /// finishes a path-kind node.
        /// </summary>
        public const int versionSet = 12;
        /// <summary>
        /// Ordered path kinds shared by all instances. This order becomes the order of submenus
        /// under the root, and ClearStream hands the same array to PathLabelsMonitor.
        /// </summary>
        private static readonly AssignerRegularity[] pathRegularities;

        /// <summary>
        /// Guards menu building per instance. BuildPathNode takes this lock again while
        /// SelectBookmark already holds it; a C# lock is re-entrant for the same thread, so the
        /// nesting does not block.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Contract for the two menu builders. When parentNode is null the call is a probe: it
        /// returns whether the kind has any function and creates nothing, and callers pass 0 and
        /// null for the rest. Otherwise it builds a node for one path, adds it to parentNode only
        /// if that path has functions, and returns the same flag.
        /// </summary>
        private delegate bool PathFunctionBuilder(MenuListNode parentNode,
            AssignerRegularity regularity, int regular, string pathLabel);

        /// <summary>
        /// Runs once per type, so the Options flags are read a single time. Example: with
        /// HasDryPaths set and every other flag clear, the four groups give 2+2+2+2 entries plus
        /// Labels, 9 in all. With HasDryPaths clear and every other flag set, 4 single entries, 5
        /// optional ones and Labels make 10.
        /// </summary>
        static ConditionTypeRegistryStream()
        {
            List<AssignerRegularity> inputs = Options.Options.HasDryPaths
                ? new List<AssignerRegularity>
                {
                    AssignerRegularity.HADRiMs,
                    AssignerRegularity.HADRiMs8
                }
                : new List<AssignerRegularity>
                {
                    AssignerRegularity.HADRiMs
                };
            List<AssignerRegularity> digitalInputs = Options.Options.HasDryPaths
                ? new List<AssignerRegularity>
                {
                    AssignerRegularity.DigitalIs,
                    AssignerRegularity.DigitalGs
                }
                : new List<AssignerRegularity>
                {
                    AssignerRegularity.DigitalIs
                };
            List<AssignerRegularity> phonesOutputs = Options.Options.HasDryPaths
                ? new List<AssignerRegularity>
                {
                    AssignerRegularity.OutputAnalogPhones,
                    AssignerRegularity.OutputAnalogPhonesGs
                }
                : new List<AssignerRegularity>
                {
                    AssignerRegularity.OutputAnalogPhones
                };
            List<AssignerRegularity> analogOutputs = Options.Options.HasDryPaths
                ? new List<AssignerRegularity>
                {
                    AssignerRegularity.OutputAnalog1,
                    AssignerRegularity.OutputDry1
                }
                : new List<AssignerRegularity>
                {
                    AssignerRegularity.OutputAnalog1
                };
            // ToList copies inputs, so AddRange grows a separate list. The order is inputs,
            // digital inputs, phones outputs, analog outputs, then the optional kinds.
            List<AssignerRegularity> all = inputs.ToList();
            all.AddRange(digitalInputs);
            all.AddRange(phonesOutputs);
            all.AddRange(analogOutputs);
            if (Options.Options.HasMatrices)
                all.Add(AssignerRegularity.MatrixIOut);

            if (Options.Options.HasTalkbackPaths)
                all.Add(AssignerRegularity.TBPathIn);

            if (Options.Options.HasSoloBussesAndChans)
                all.Add(AssignerRegularity.InputMonoOut);

            if (Options.Options.HasTrackBusPaths)
                all.Add(AssignerRegularity.RecordReturnOut);

            if (Options.Options.HasMixMinusPaths)
                all.Add(AssignerRegularity.MixMinusIn);

            // Labels is appended unconditionally and always comes last.
            all.Add(AssignerRegularity.Labels);
            pathRegularities = all.ToArray();
        }

        public ConditionTypeRegistryStream()
        {
        }

        /// <summary>
        /// Hands the static path-kind list, the same one the menus iterate, to PathLabelsMonitor.
        /// </summary>
        public void ClearStream() => PathLabelsMonitor.MonitorRegularities(pathRegularities);

        /// <summary>
        /// Prefers the label PathLabelsMonitor reports for the internal number. When that label is
        /// null, the display number is used as invariant-culture text: a path with no label at
        /// display number 7 becomes "7".
        /// </summary>
        private string GetPathLabel(AssignerRegularity regularity, int regular, int displayNumber) =>
            PathLabelsMonitor.GetPathLabel(regularity, regular) ?? displayNumber.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// The root is created before the lock and filled inside it. The builder chosen here is
        /// used for every path kind, so one menu never mixes the standard and live layouts.
        /// </summary>
        public MenuListNode SelectBookmark()
        {
            MenuListNode root = HideVector("Path Functions");
            lock (syncRoot)
            {
                if (Options.Options.IsLiveFamily)
                {
                    AddPathNodes(root, pathRegularities, BuildLivePathFunctions);
                }
                else
                {
                    AddPathNodes(root, pathRegularities, BuildStandardPathFunctions);
                }

                return root;
            }
        }

        /// <summary>
        /// Adds a kind's submenu only when BuildPathNode returns a node with at least one child. A
        /// null result (the probe found no functions) or an empty node is dropped.
        /// </summary>
        private void AddPathNodes(MenuListNode parentNode, AssignerRegularity[] regularities, PathFunctionBuilder builder)
        {
            bool added = false;
            foreach (AssignerRegularity regularity in regularities)
            {
                MenuListNode node = BuildPathNode(regularity, builder);
                if (node != null && node.ReadOnlyChildren.Count > 0)
                {
                    parentNode.AddChild(node);
                    added = true;
                }
            }

            // In the live family the "Selected Path" submenu goes first, at index 0, but only if
            // at least one kind was added.
            if (Options.Options.IsLiveFamily && added)
            {
                MenuListNode selectedPathNode = CreateSelectedPathNode();
                parentNode.InsertChild(0, selectedPathNode);
            }
        }

        private MenuListNode BuildPathNode(AssignerRegularity regularity, PathFunctionBuilder builder)
        {
            lock (syncRoot)
            {
                // Probe call: if the kind offers no function at all, no node is built and null is
                // returned, which AddPathNodes skips.
                if (!builder(null, regularity, 0, null))
                    return null;
                MenuListNode node = HideVector(regularity.LongLabel());
                Dictionary<int, int> displayToRegular = PathNumMapViewer.TheViewer.GetDisplayToRegular(regularity);
                IReadOnlyList<int> displayNumbers = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(regularity);
                // The loop length comes from the map, while display numbers are read from the
                // visible list by position. So the visible list needs at least that many entries,
                // and each one must be a key in the map. Example: visible [3, 1, 2] with map
                // {1:10, 2:11, 3:12} builds internal paths 12, 10, 11 in that order.
                int count = displayToRegular.Count;
                for (int index = 1; index <= count; index++)
                {
                    int displayNumber = displayNumbers[index - 1];
                    int regular = displayToRegular[displayNumber];
                    string label = GetPathLabel(regularity, regular, displayNumber);
                    // The return value is not needed here, because the builder attaches the path
                    // itself only when it has functions.
                    builder(node, regularity, regular, label);
                }

                // The node from FragmentNodeItems is returned instead of node itself, and
                // AddPathNodes checks that result for children.
                return node.FragmentNodeItems(displayNumbers, versionSet);
            }
        }

        /// <summary>
        /// Standard-layout builder. Each capability check sets hasFunctions whether or not a node
        /// exists, which lets a probe answer without building anything; items are created only when
        /// pathNode is non-null.
        /// </summary>
        private bool BuildStandardPathFunctions(MenuListNode parentNode, AssignerRegularity regularity, int regular, string pathLabel)
        {
            bool hasFunctions = false;
            MenuListNode pathNode = null;
            if (parentNode != null)
                pathNode = HideVector(pathLabel);

            if (PathRegularityConfig.HasMute(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem muteItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Mute",
                        "FaderMute", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(muteItem));
                }
            }

            if (PathRegularityConfig.HasToneIdTbInject(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem talkbackItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Talkback",
                        "Momentary.Talkback", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(talkbackItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem localTalkbackItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Local Talkback",
                        "Momentary.LocalTalkback", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(localTalkbackItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem identItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Ident",
                        "Ident", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(identItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem toneItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Tone", "Tone",
                        regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(toneItem));
                }
            }

            if (PathRegularityConfig.HasInputTone(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem inputToneItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Input Tone",
                        "InputTone", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(inputToneItem));
                }
            }

            if (PathRegularityConfig.HasOneOrMoreInserts(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem insertAItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Insert",
                        "InsertInA", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(insertAItem));
                    // The second insert item is added only for kinds with two inserts; in this
                    // layout the first one keeps the label "Insert" either way.
                    if (PathRegularityConfig.HasTwoInserts(regularity))
                    {
                        MiscAssignerArgs.SoftKeyFunctionMenuItem insertBItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("InsertB",
                            "InsertInB", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                        pathNode.AddChild(new FunctionMenuListNode(insertBItem));
                    }
                }
            }

            if (PathRegularityConfig.HasCueInput(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem cueItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Cue",
                        "Cue", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(cueItem));
                }
            }

            // pathNode is null during a probe, so the backfeed builder only probes too. Its result
            // is OR-ed in, so a kind with backfeed control alone still counts as having functions.
            hasFunctions |= BuildBackfeedFunctions(pathNode, regularity, regular, pathLabel);
            // A path with no function is discarded, leaving it out of the kind's submenu.
            if (parentNode != null && hasFunctions)
            {
                parentNode.AddChild(pathNode);
            }

            return hasFunctions;
        }

        /// <summary>
        /// Here parentNode is the path node, which is null during a probe. The "Backfeed Controls"
        /// submenu of seven items is attached only when the kind has backfeed control.
        /// </summary>
        private bool BuildBackfeedFunctions(MenuListNode parentNode, AssignerRegularity regularity, int regular, string pathLabel)
        {
            bool hasFunctions = false;
            MenuListNode backfeedNode = null;
            if (parentNode != null)
                backfeedNode = HideVector("Backfeed Controls");
            if (PathRegularityConfig.HasBackfeedControl(regularity))
            {
                hasFunctions = true;
                if (backfeedNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem autoCueItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("AutoCue",
                        "AutoCue", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(autoCueItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem cueItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Cue",
                        "Backfeed.Cue", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(cueItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem soloItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Solo",
                        "Backfeed.OutputSolo", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(soloItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem talkbackItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("BF TB",
                        "Backfeed.Momentary.Talkback", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(talkbackItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem localTalkbackItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Local TB",
                        "Backfeed.Momentary.LocalTalkback", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(localTalkbackItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem toneItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Tone",
                        "Backfeed.Tone", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(toneItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem identItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("BF Ident",
                        "Backfeed.Ident", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    backfeedNode.AddChild(new FunctionMenuListNode(identItem));
                }
            }

            if (parentNode != null && hasFunctions)
            {
                parentNode.AddChild(backfeedNode);
            }

            return hasFunctions;
        }

        /// <summary>
        /// These items carry Reference regularity, internal number 0, Object location and no path
        /// label, so neither is tied to a numbered path.
        /// </summary>
        private MenuListNode CreateSelectedPathNode()
        {
            MenuListNode node = HideVector("Selected Path");
            MiscAssignerArgs.SoftKeyFunctionMenuItem toggleItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Input B Toggle", 
                "SelectedPathSourceBInToggle",
                AssignerRegularity.Reference, 0, 0, AssignerFunctionLocation.Object, true, null, null, null);
            node.AddChild(new FunctionMenuListNode(toggleItem));
            MiscAssignerArgs.SoftKeyFunctionMenuItem recallSafeItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Path Global Recall Safe",
                "SelectedPathSnapshotProtect",
                AssignerRegularity.Reference, 0, 0, AssignerFunctionLocation.Object, true, null, null, null);
            node.AddChild(new FunctionMenuListNode(recallSafeItem));
            return node;
        }

        /// <summary>
        /// Unlike the other builders, this one creates its "Input Select" node only when a parent
        /// exists and attaches it at once. It has no items outside that node.
        /// </summary>
        private bool BuildInputSelectFunctions(MenuListNode parentNode, AssignerRegularity regularity, int regular, string pathLabel)
        {
            bool hasFunctions = false;
            if (PathRegularityConfig.HasIntercancellingABInputs(regularity))
            {
                hasFunctions = true;
                if (parentNode != null)
                {
                    MenuListNode inputSelectNode = HideVector("Input Select");
                    MiscAssignerArgs.SoftKeyFunctionMenuItem inputAItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Input A",
                        "PressHold.SourceAIn", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    inputSelectNode.AddChild(new FunctionMenuListNode(inputAItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem inputBItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Input B",
                        "PressHold.SourceBIn", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    inputSelectNode.AddChild(new FunctionMenuListNode(inputBItem));
                    MiscAssignerArgs.SoftKeyFunctionMenuItem toggleItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Input B Toggle",
                        "PressHold.SourceBInToggle", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    inputSelectNode.AddChild(new FunctionMenuListNode(toggleItem));
                    parentNode.AddChild(inputSelectNode);
                }
            }

            return hasFunctions;
        }

        /// <summary>
        /// Live-family builder using the same probe contract. It offers path select, input select,
        /// mute, inserts and talkback inject, but no cue, tone or backfeed items.
        /// </summary>
        private bool BuildLivePathFunctions(MenuListNode parentNode, AssignerRegularity regularity, int regular, string pathLabel)
        {
            MenuListNode pathNode = null;
            if (parentNode != null)
                pathNode = HideVector(pathLabel);

            bool hasFunctions = false;
            if (PathRegularityConfig.IsLayerablePath(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    // Select Path uses Object location and passes "Select" as its last argument,
                    // unlike the momentary items.
                    MiscAssignerArgs.SoftKeyFunctionMenuItem selectItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Select Path",
                        "Follow.IsMasterSelectedPath",
                        regularity, regular, 0, AssignerFunctionLocation.Object, true, pathLabel, null, "Select");
                    pathNode.AddChild(new FunctionMenuListNode(selectItem));
                }
            }

            // Passing pathNode, which is null during a probe, keeps the input-select helper in
            // probe mode too.
            hasFunctions |= BuildInputSelectFunctions(pathNode, regularity, regular, pathLabel);
            if (PathRegularityConfig.HasMute(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem muteItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Mute", 
                        "FaderMute", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(muteItem));
                }
            }

            if (PathRegularityConfig.HasOneOrMoreInserts(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    // With two inserts, the first is labelled "Insert A" to pair with "Insert B";
                    // with one insert it is just "Insert".
                    MiscAssignerArgs.SoftKeyFunctionMenuItem insertAItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        PathRegularityConfig.HasTwoInserts(regularity) ? "Insert A" : "Insert", "InsertInA", regularity, regular, 0,
                        AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(insertAItem));
                    if (PathRegularityConfig.HasTwoInserts(regularity))
                    {
                        MiscAssignerArgs.SoftKeyFunctionMenuItem insertBItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("Insert B",
                            "InsertInB", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                        pathNode.AddChild(new FunctionMenuListNode(insertBItem));
                    }
                }
            }

            if (PathRegularityConfig.HasTalkbackInject(regularity))
            {
                hasFunctions = true;
                if (pathNode != null)
                {
                    MiscAssignerArgs.SoftKeyFunctionMenuItem talkbackItem = new MiscAssignerArgs.SoftKeyFunctionMenuItem("TB IN",
                        "MomentaryTalkbackSwitch", regularity, regular, 0, AssignerFunctionLocation.Momentary, true, pathLabel, null, null);
                    pathNode.AddChild(new FunctionMenuListNode(talkbackItem));
                }
            }

            if (parentNode != null && hasFunctions)
            {
                parentNode.AddChild(pathNode);
            }

            return hasFunctions;
        }
    }
}
