using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.ViewModel.PathAssignmentMenu;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace ViewModel
{
    /// <summary>
    /// Maintains a set of menu trees with all path labels available for the specified regularities, to allow menu mode control of arbitrary path assignments.
    /// </summary>
    class PathAssignmentMenuBuilder : MenuBuilderBase
    {
        readonly AssignerRegularity[] regularities;
        /// <summary>
        /// Items per fragment passed to FragmentNodeItems when splitting a regularity's path list.
        /// </summary>
        public const int versionCache = 12; // Columns, intended to be extended to give a rectangular grid for anyone allowing more than 12 paths.

        /// <summary>
        /// Number of inputs to search before yiedling to service other threads.
        /// </summary>
        const int YieldToOtherThreadsAfterChecks = 500;

        /// <summary>
        /// Shared placeholder entry labelled None, with undefined regularity and zero path values.
        /// </summary>
        public static readonly MenuListNode captionSet = new PathAssignmentMenuListNode(new PathAssignmentMenuItem("None", AssignerRegularity.Undefined, 0, 0, ""));

        readonly Dictionary<AssignerRegularity, MenuListNode> menuNodes = new Dictionary<AssignerRegularity, MenuListNode>();

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("PathAssignmentMenuBuilder");

        public PathAssignmentMenuBuilder(AssignerRegularity[] regularities) {
            this.regularities = regularities;
            SubscribeToPathLabelChanges();
            SubscribeToPathNumMapChanges();
        }

        public void CheckTemplate() {
            // Starts label monitoring for the regularities before building the trees, so the
            // labels read during the build come from the monitored set.
            PathLabelsMonitor.MonitorRegularities(regularities);
            DisconnectNetwork();
        }

        void SubscribeToPathNumMapChanges() {
            var batched = new RegularityBatchHandler();
            var name = GetType().Name + ".PathNumberMapChange";
            // Map changes are batched, so a burst of events for the same regularity triggers one
            // rebuild. Distinct in CheckTreeNode removes the duplicates.
            batched.batcher = new Batcher<AssignerRegularity>(name, trace, CheckTreeNode, YieldToOtherThreadsAfterChecks);

            // After the initial set, the menus change when the underlying number map changes
            PathNumMapViewModel.Instance.MapChanged += batched.Enqueue;
        }

        void CheckTreeNode(AssignerRegularity[] changedRegularities) {
            // Duplicates are removed before rebuilding, but the trace still reports the raw change
            // count.
            AssignerRegularity[] distinct = changedRegularities.Distinct().ToArray();
            if (trace.Switch.ShouldTrace(TraceEventType.Information))
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "Handling {0} batched path number map changes across regularities: {1}.", changedRegularities.Length,
                    distinct.AsString(false, true));
            }
            foreach (AssignerRegularity regularity in distinct)
            {
                RegenerateNode(regularity);
            }

            // Listeners are notified once per batch, after all affected trees are rebuilt.
            OnMenuTreeChanged();
        }

        /// <summary>
        /// Rebuilds the menu trees for all monitored regularities.
        /// </summary>
        public void DisconnectNetwork() {
            foreach (AssignerRegularity regularity in regularities) {
                RegenerateNode(regularity);
            }
        }

        void SubscribeToPathLabelChanges() {
            var batched = new PathLabelBatchHandler();
            var name = GetType().Name + ".PathLabelChange";
            batched.batcher = new Batcher<PathSpecifierEventArgs>(name, trace, CheckImage, YieldToOtherThreadsAfterChecks);
            PathLabelsMonitor.PathLabelChanged += batched.Enqueue;
        }

        void SetPathSelectDisplay(AssignerRegularity regularity, int regular) {
            string displayName = PathLabelsMonitor.GetPathLabel(regularity, regular);

            MenuListNode regularNode;
            if (menuNodes.TryGetValue(regularity, out regularNode))
            {
                regularNode.UpdatePathSelectContextDisplay(regular, displayName);
            }
        }

        string ClearAssembly(AssignerRegularity regularity, int regular, int displayNumber) {
            // Falls back to the display number, formatted culture-independently, when the path has
            // no label.
            return PathLabelsMonitor.GetPathLabel(regularity, regular) ?? displayNumber.ToString(CultureInfo.InvariantCulture);
        }

        void RegenerateNode(AssignerRegularity regularity) {
            // Map changes for regularities this service was not created with are ignored.
            if (!regularities.Contains(regularity)) {
                return;
            }
            var node = NavigateBuilder(regularity.LongLabel());
            var displayToRegular = PathNumMapViewer.TheViewer.GetDisplayToRegular(regularity);
            var visibleNumbers = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(regularity);
            var count = displayToRegular.Count;

            // Assumes visibleNumbers has at least as many entries as displayToRegular, indexed
            // from 0 while the loop counts from 1.
            for (var index = 1; index <= count; index++) {
                var displayNumber = visibleNumbers[index - 1];
                var regular = displayToRegular[displayNumber];

                var menuItem = new PathAssignmentMenuItem(ClearAssembly(regularity, regular, displayNumber), regularity, regular, 0, "");
                var childNode = new PathAssignmentMenuListNode(menuItem);
                node.AddChild(childNode);
            }

            // The fragmented node replaces any earlier tree for the regularity, so a rebuild
            // discards the old children.
            menuNodes[regularity] = node.FragmentNodeItems(visibleNumbers, versionCache);
        }

        public MenuListNode DisconnectPath() {
            var root = NavigateBuilder("Path Select");
            foreach (var regularity in regularities) {
                MenuListNode regularityNode;
                // Regularities with no tree yet, or with an empty one, are left out of the Path
                // Select root.
                if (menuNodes.TryGetValue(regularity, out regularityNode) && regularityNode.ReadOnlyChildren.Count > 0) {
                    root.AddChild(regularityNode);
                }
            }
            return root;
        }

        void CheckImage(PathSpecifierEventArgs[] changes) {
            trace.TraceEvent(TraceEventType.Information, 0, "Handling {0} batched path label changes.", changes.Length);
            foreach (PathSpecifierEventArgs pathEventArgs in changes) {
                // Label changes update display text in place and do not rebuild the tree, unlike
                // number map changes.
                SetPathSelectDisplay(pathEventArgs.Regularity, pathEventArgs.Regular);
            }

            OnMenuTreeChanged();
        }

        public event EventHandler generatorCollection;

        void OnMenuTreeChanged() {
            EventHandler menuTreeChanged = generatorCollection;
            if (menuTreeChanged != null) {
                menuTreeChanged(this, EventArgs.Empty);
            }
        }

        private sealed class RegularityBatchHandler {
            public Batcher<AssignerRegularity> batcher;

            internal void Enqueue(object sender, AssignerRegularityEventArgs e) {
                batcher.AddData(e.Regularity);
            }
        }

        private sealed class PathLabelBatchHandler {
            public Batcher<PathSpecifierEventArgs> batcher;

            internal void Enqueue(object sender, PathSpecifierEventArgs e) {
                batcher.AddData(e);
            }
        }
    }
}
