/*
 * Builds one path-assignment submenu for each regularity given to the constructor and keeps it
 * current as path labels and path number maps change. The constructor subscribes two batchers.
 * Label changes are gathered and passed to ChangeDomain, which rewrites the text of items already
 * built. Map changes are gathered and passed to DisablePath, which rebuilds the affected submenus
 * from the viewer's display-to-regular map. Both batched handlers raise rootWindow afterwards.
 * ClearStream registers the regularities with the label monitor and builds every submenu, and
 * FindCommand collects the non-empty submenus under a fresh "Path Select" root.
 */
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
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.ViewModel.PathAssignmentMenu;

namespace ViewModel
{
    /// <summary>
    /// Builds the path assignment menu
    /// </summary>
    internal class MenuConverterRegistryStream : DriveLayoutRegistryStream
    {
        #region Private Fields

        /// <summary>
        /// Latest submenu per regularity. RemoveFile replaces entries, DisconnectTemplate edits
        /// them in place and FindCommand reads them; it stays empty until RemoveFile first runs.
        /// </summary>
        private readonly Dictionary<AssignerRegularity, MenuListNode> _pathMenuPerRegularity =
            new Dictionary<AssignerRegularity, MenuListNode>();

        private readonly AssignerRegularity[] _regularities;

        private static readonly SeverityTraceSource _log = new SeverityTraceSource("PathAssignmentMenuBuilder");
        #endregion Private Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuConverterRegistryStream"/> class.
        /// </summary>
        public MenuConverterRegistryStream(AssignerRegularity[] valuesDisposed)
        {
            // Kept so that RemoveFile can ignore regularities outside this set and so that builds
            // and FindCommand follow this order.
            _regularities = valuesDisposed;

            // Both subscriptions are made here, so changes that arrive before ClearStream are
            // already queued.
            EditXmlFile();
            RemoveVector();
        }

        #region MenuNodeNameDisplayLimit
        public const int versionSet = 12;

        public static readonly MenuListNode valuesDisposed =
            new PathAssignmentMenuListNode(
                new PathAssignmentMenuItem("None", default(AssignerRegularity), 0, 0, ""));
        /// <summary>
        /// Both batchers get the same delay, so label changes and map changes are gathered over the
        /// same interval.
        /// </summary>
        private const int BatchDelay = 500;
        #endregion

        public void ClearStream()
        {
            PathLabelsMonitor.MonitorRegularities(_regularities);
            // This path does not raise rootWindow; the caller reads the result through
            // FindCommand.
            ToggleWindow();
        }

        public void ToggleWindow()
        {
            foreach (AssignerRegularity regularity in _regularities)
            {
                RemoveFile(regularity);
            }
        }

        #region Private Methods

        /// <summary>
        /// Callback for a batch of map changes. A batch of [A, B, A] logs 3 changes, rebuilds A and
        /// B once each, and raises rootWindow once.
        /// </summary>
        private void DisablePath(AssignerRegularity[] valuesDisposed)
        {
            //de-dup the batch of regularities that have changed
            AssignerRegularity[] distinctRegularities = valuesDisposed.Distinct().ToArray();
            // Checking the switch first avoids building the AsString text when Information tracing
            // is off.
            if (_log.Switch.ShouldTrace(TraceEventType.Information))
            {
                _log.TraceEvent(TraceEventType.Information, 0, "Handling {0} batched path number map changes across regularities: {1}.",
                    valuesDisposed.Length,
                    distinctRegularities.AsString(false, true));
            }

            foreach (var regularity in distinctRegularities)
            {
                RemoveFile(regularity);
            }

            // Notify subscribers of the new path menu
            BuildGroup();
        }


        private void RemoveVector()
        {
            var batchDescription = GetType().Name + ".PathNumberMapChange";
            var batcher = new Batcher<AssignerRegularity>(batchDescription, _log,
                    DisablePath, BatchDelay);
            // Each event only queues its regularity; the rebuild happens later in DisablePath for
            // the whole batch.
            PathNumMapViewModel.Instance.MapChanged += (sender, eventArgs) => batcher.AddData(eventArgs.Regularity);
        }

        private void EditXmlFile()
        {
            var batchDescription = GetType().Name + ".PathLabelChange";
            var batcher = new Batcher<PathSpecifierEventArgs>(batchDescription, _log, ChangeDomain, BatchDelay);
            // Each label event is queued whole, because ChangeDomain needs both the regularity and
            // the regular.
            PathLabelsMonitor.PathLabelChanged += (sender, eventArgs) => batcher.AddData(eventArgs);
        }

        /// <summary>
        /// Changes one item's text without rebuilding. If no submenu has been built for the
        /// regularity yet, the change is dropped.
        /// </summary>
        private void DisconnectTemplate(AssignerRegularity regularity, int regular)
        {
            string newLabelText = PathLabelsMonitor.GetPathLabel(regularity, regular);

            if (_pathMenuPerRegularity.TryGetValue(regularity, out var menuNode))
            {
                menuNode.UpdatePathSelectContextDisplay(regular, newLabelText);
            }
        }

        /// <summary>
        /// If there is no label, the display number is used, formatted in the invariant culture.
        /// For example, an unlabelled regular shown as display 3 becomes "3".
        /// </summary>
        private string ProcessSolution(AssignerRegularity regularity, int regular, int currentWindow)
        {
            return PathLabelsMonitor.GetPathLabel(regularity, regular)
                                  ?? currentWindow.ToString(CultureInfo.InvariantCulture);
        }

        private void RemoveFile(AssignerRegularity regularity)
        {
            // Map events for regularities not given to the constructor never create menus.
            if (!_regularities.Contains(regularity))
            {
                return;
            }

            var pathNodeNumbersMenu = DriveLayoutRegistryStream.HideVector(
                regularity.LongLabel());

            var displayToRegularPathsMap = PathNumMapViewer.TheViewer.GetDisplayToRegular(regularity);

            var displayNumbers =
                PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(regularity);

            // The count comes from the map, and the loop reads displayNumbers by position. With
            // displayNumbers [2, 5] and the map {2→10, 5→11}, children for regulars 10 and 11 are
            // added in that order, labelled with their label or with "2" and "5".
            int numChildren = displayToRegularPathsMap.Count;
            for (int childIndex = 1; childIndex <= numChildren; childIndex++)
            {
                // Get the menu item's associated path number
                int number = displayNumbers[childIndex - 1];
                // Get the regular associated with the path number
                int regular = displayToRegularPathsMap[number];
                var assignParameters = new PathAssignmentMenuItem(ProcessSolution(regularity, regular, number),
                    regularity, regular, 0, "");
                pathNodeNumbersMenu.AddChild(new PathAssignmentMenuListNode(assignParameters));
            }

            // Stores what FragmentNodeItems returns rather than pathNodeNumbersMenu itself, and
            // replaces any earlier submenu for this regularity.
            _pathMenuPerRegularity[regularity] = pathNodeNumbersMenu.FragmentNodeItems(displayNumbers, versionSet);
        }
        #endregion Private Methods

        /// <summary>
        /// Provide access to the menu tree root node
        /// </summary>
        public MenuListNode FindCommand()
        {
            // A new root is built on each call. Submenus with no children are left out, and the
            // order follows _regularities.
            MenuListNode root = DriveLayoutRegistryStream.HideVector(
                "Path Select");

            foreach (AssignerRegularity regularity in _regularities)
            {
                if (_pathMenuPerRegularity.TryGetValue(regularity, out MenuListNode path)
                    && path.ReadOnlyChildren.Count > 0)
                {
                    root.AddChild(path);
                }
            }

            return root;
        }

        private void ChangeDomain(PathSpecifierEventArgs[] valuesDisposed)
        {
            // Unlike DisablePath, there is no de-duplication here; repeated entries update the
            // same item again.
            _log.TraceEvent(TraceEventType.Information, 0, "Handling {0} batched path label changes.", valuesDisposed.Length);

            foreach (var pathSpec in valuesDisposed)
            {
                DisconnectTemplate(pathSpec.Regularity, pathSpec.Regular);
            }

            // Notify subscribers of the new path menu
            BuildGroup();
        }

        /// <summary>
        /// Whenever the menu is built, notify subscribers
        /// </summary>
        public event EventHandler rootWindow;
        private void BuildGroup()
        {
            // The handler is copied to a local first, so one removed between the null check and
            // the call cannot cause a null reference.
            var handlers = rootWindow;
            handlers?.Invoke(this, EventArgs.Empty);
        }
    }
}
