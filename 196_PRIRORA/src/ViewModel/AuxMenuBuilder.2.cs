/*
 * Builds two menu trees for aux selection: a "Recent" list made from recently assigned items, and
 * an "Accept with" tree that lists the paths of each menu regularity in groups of twelve. The
 * constructor subscribes to path label changes and path number map changes through batchers, sets
 * the regularities to show, and builds both menus once. Each batch of changes rebuilds both trees
 * from scratch and then raises MenusChanged. RebuildMenus reads the shared static regularity array
 * and the recent-item store, and assigns each property only once its new tree is complete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Auxes;

namespace ViewModel
{
    internal sealed class AuxMenuBuilder
    {
        /// <summary>
        /// Number of entries per submenu in the Accept with tree; 30 paths give the submenus 1-12,
        /// 13-24 and 25-30.
        /// </summary>
        private const int MenuGroupSize = 12;

        /// <summary>
        /// Interval handed to both batchers that collect change events before a rebuild.
        /// </summary>
        private const int BatchInterval = 500;

        /// <summary>
        /// Static, so each new instance overwrites the regularities used by every instance; it must
        /// be set before RebuildMenus runs, because RebuildMenus calls Distinct on it.
        /// </summary>
        private static AssignerRegularity[] menuRegularities;

        private readonly RecentAssignedItems recentItems;

        public AuxMenuBuilder()
        {
            this.recentItems = new RecentAssignedItems();

            this.SubscribeToPathLabelChanges();

            this.SubscribeToPathNumberMapChanges();

            // With dry paths, the DSP destination channels get their own branch after the plain
            // destination channels; without them, only destination channels are listed.
            menuRegularities = Options.Options.HasDryPaths
                              ? new List<AssignerRegularity> { AssignerRegularity.DestinationChannel, AssignerRegularity.DestinationChannelDsp }.ToArray()
                              : new List<AssignerRegularity> { AssignerRegularity.DestinationChannel, }.ToArray();

            // Registers with the label monitor the same regularities that the menus display.
            PathLabelsMonitor.MonitorRegularities(menuRegularities);

            // This first build raises no MenusChanged event.
            this.RebuildMenus();
        }

        private static readonly SeverityTraceSource
            trace = new SeverityTraceSource(nameof(AuxMenuBuilder));

        /// <summary>
        /// Builds a title-only node with regularity All, zero numbers and the Nop command; it
        /// serves for the Recent, Accept with, regularity and range nodes.
        /// </summary>
        private static AuxAuthoriseMenuNode CreateMenuNode(string title)
        {

            var selectionItem = new MiscAssignerArgs.AuxSelectionMenuItem(title, AssignerRegularity.All, 0, 0, TabletBridge.TabletConnectionCommand.Nop);

            var menuNode = new AuxAuthoriseMenuNode(selectionItem);

            return menuNode;
        }

        public AuxAuthoriseMenuNode AuxBranch
            {
            get;
            private set;
            }
        public AuxAuthoriseMenuNode RecentAuxSelections
            {
            get;
            private set;
            }
        private void SubscribeToPathNumberMapChanges()
        {
            // Map change events are queued by regularity, and the batcher later passes the
            // collected array to OnPathNumberMapChanged.
            var batcher = new Batcher<AssignerRegularity>(this.GetType().Name + ".PathNumberMapChange", trace,
                this.OnPathNumberMapChanged, BatchInterval);

            PathNumMapViewModel.Instance.MapChanged += (_, events) => batcher.AddData(events.Regularity);
        }

        /// <summary>
        /// The changed regularities are not inspected; the whole menu set is rebuilt whichever ones
        /// changed.
        /// </summary>
        private void OnPathNumberMapChanged(AssignerRegularity[] changedRegularities)
        {
            this.RebuildMenus();

            this.RaiseMenusChanged();
        }

        private void SubscribeToPathLabelChanges()
        {
            var batcher
                = new Batcher<PathSpecifierEventArgs>(this.GetType().Name + ".PathLabelChange", trace,
                    this.OnPathLabelsChanged, BatchInterval);

            PathLabelsMonitor.PathLabelChanged += (_, events) => batcher.AddData(events);
        }

        /// <summary>
        /// Logs how many label changes arrived in the batch, then rebuilds both trees the same way
        /// map changes do.
        /// </summary>
        private void OnPathLabelsChanged(PathSpecifierEventArgs[] labelChanges)
        {
            AuxMenuBuilder.trace.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                0,
                "Handling {0} batched path label changes.",
                labelChanges.Length);

            this.RebuildMenus();

            this.RaiseMenusChanged();
        }

        /// <summary>
        /// Falls back to the visible number as invariant-culture text when no label is found; for
        /// example, visible number 7 gives "7".
        /// </summary>
        private static string GetLabel(AssignerRegularity regularity, int pathNumber, int visibleNumber)
        {
            return PathLabelsMonitor.GetPathLabel(regularity, pathNumber) ??
                   visibleNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rebuilds at once so the new item appears in RecentAuxSelections, but unlike the batched
        /// handlers it does not raise MenusChanged.
        /// </summary>
        public void AddRecentItem(RegularAndRegularity item)
        {
            this.recentItems.AddNewElement(item);

            this.RebuildMenus();
        }

        private void RebuildMenus()
        {
            AuxAuthoriseMenuNode recentNode
                = CreateMenuNode("Recent");

            // Each recent item's Regular is a 1-based position in its regularity's list of visible
            // display numbers.
            foreach (var assignerRegularityPair in
                this.recentItems.GetCopyOfRecentItems())
            {
                var regularToDisplayMap
                    = PathNumMapViewer.TheViewer.GetDisplayToRegular(
                        assignerRegularityPair.Regularity);

                var numbers
                    = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(
                        assignerRegularityPair.Regularity);

                // Items whose position no longer fits the current visible list are skipped; with
                // five visible numbers, Regular 3 reads numbers[2] and Regular 6 is dropped.
                if (assignerRegularityPair.Regular - 1 >= 0 &&
                    assignerRegularityPair.Regular - 1 < numbers.Count)
                    {
                    var visibleNumber
                        = numbers[assignerRegularityPair.Regular - 1];

                    // The visible number is mapped to a path number, and the recent item carries
                    // that path number as its value.
                    var pathNumber
                        = regularToDisplayMap[visibleNumber];

                    var selectionItem = new MiscAssignerArgs.AuxSelectionMenuItem(
                        GetLabel(assignerRegularityPair.Regularity,
                            pathNumber, visibleNumber),
                        assignerRegularityPair.Regularity,
                        pathNumber,
                        0,
                        TabletBridge.TabletConnectionCommand.ReassignMovedToTop);

                    var menuNode = new AuxAuthoriseMenuNode(
                        selectionItem);

                    recentNode.AddChild(menuNode);
                    }
            }

            // The Recent tree is published before the Accept with tree is built.
            this.RecentAuxSelections = recentNode;

            AuxAuthoriseMenuNode acceptWithNode
                = CreateMenuNode("Accept with");

            // Distinct keeps a regularity listed twice in the array from getting two branches.
            foreach (var regularity in
                AuxMenuBuilder.menuRegularities.Distinct().ToArray())
            {
                var regularToDisplayMap
                    = PathNumMapViewer.TheViewer.GetDisplayToRegular(
                        regularity);

                var visibleRegularNumbers
                    = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(
                        regularity);

                var regularityMenuNode
                    = CreateMenuNode(AssignerRegularityNamesHelper.FullDisplayName(regularity));

                // The group count follows the number of map entries, while entries are read by
                // position from the visible number list.
                var channelCount
                    = regularToDisplayMap.Count;

                for (var i = 0; i < channelCount; i += MenuGroupSize)
                {
                    var endOfSegment = i + MenuGroupSize;

                    // These are the 1-based first and last positions of the group, with the last
                    // capped at channelCount; for example, i = 24 with 30 channels gives the title
                    // "25-30".
                    var currentValues = i + 1;

                    var currentValueSubgroup
                        = Math.Min(channelCount, endOfSegment);

                    var subgroupNode
                        = CreateMenuNode(
                            currentValues + "-" + currentValueSubgroup);

                    for (var valueIndex = currentValues;
                         valueIndex <= currentValueSubgroup; valueIndex++)
                    {
                        var visibleNumber
                            = visibleRegularNumbers[
                                valueIndex - 1];

                        var pathNumber
                            = regularToDisplayMap[visibleNumber];

                        // Unlike recent items, the value passed here is the 1-based position
                        // valueIndex rather than the path number, though the label still comes
                        // from the path number.
                        var selectionItem
                            = new MiscAssignerArgs.
                                AuxSelectionMenuItem(
                                    GetLabel(
                                        regularity, pathNumber,
                                        visibleNumber),
                                    regularity,
                                    valueIndex,
                                    0,
                                    TabletBridge.
                                    TabletConnectionCommand.
                                    ReassignMovedToTop);

                        var item
                            = new AuxAuthoriseMenuNode(
                                selectionItem);

                        subgroupNode.AddChild(item);
                    }

                    regularityMenuNode.AddChild(subgroupNode);
                }

                acceptWithNode.AddChild(regularityMenuNode);
            }

            // Replaced only after every regularity branch has been added.
            this.AuxBranch = acceptWithNode;
        }
        /// <summary>
        /// Raised only from the batched change handlers, after a rebuild.
        /// </summary>
        public event EventHandler MenusChanged;
        private void RaiseMenusChanged()
        {
            // The null-conditional call lets a rebuild finish when nothing is subscribed.
            this.MenusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
