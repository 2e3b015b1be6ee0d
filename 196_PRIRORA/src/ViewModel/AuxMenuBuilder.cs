using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes.TabletBridge;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.TalbeVik;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Auxes;

namespace ViewModel
{
	/// <summary>
	/// Builds up the Auxiliary menu.
	/// </summary>
	internal sealed class AuxMenuBuilder
	{
		/// <summary>
		/// Each "Accept with" submenu holds at most this many entries, so 30 paths give the groups
		/// 1-12, 13-24 and 25-30.
		/// </summary>
		private const int MenuGroupSize = 12;
		/// <summary>
		/// Delay passed to each Batcher, so a burst of label or map changes gives one rebuild
		/// instead of one per change.
		/// </summary>
		private const int BatchDelay = 500;
		/// <summary>
		/// Static, so it is shared by every instance, and each constructor call overwrites it from
		/// the current options.
		/// </summary>
		private static AssignerRegularity[] pathRegularities;
		/// <summary>
		/// This class handles reporting back the recent aux selections.
		/// </summary>
		private readonly RecentAssignedItems recentItems;

		private AuxAuthoriseMenuNode auxBranch;
		private AuxAuthoriseMenuNode recentAuxSelections;

		/// <summary>
		/// Debug trace.
		/// </summary>
		private static readonly SeverityTraceSource Trace = new SeverityTraceSource("AuxMenuBuilder");

		/// <summary>
		/// Construct the menu.
		/// </summary>
		public AuxMenuBuilder()
		{
			recentItems = new RecentAssignedItems();
			MonitorPathLabels();
			MonitorPathNumberMap();
			// Dry paths are listed only when the options report them, and then they get their own
			// submenu after the plain paths.
			pathRegularities = Options.Options.HasDryPaths
				              ? new List<AssignerRegularity>
				              {
					              AssignerRegularity.Path,
					              AssignerRegularity.DryPath
				              }.ToArray()
				              : new List<AssignerRegularity>
				              {
					              AssignerRegularity.Path
				              }.ToArray();

			// Monitor the regularities.
			PathLabelsMonitor.MonitorRegularities(pathRegularities);

			// This runs after the monitors are subscribed, so a change that arrives later still
			// triggers a rebuild.
			BuildMenus();
		}

		/// <summary>
		/// Creates a new menu node with the given caption.
		/// </summary>
		private static AuxAuthoriseMenuNode CreateNode(string caption)
		{
			// Grouping nodes use NonePath and NoConnectionAssignment, so choosing one assigns
			// nothing.
			return new AuxAuthoriseMenuNode(new AuxSelectionMenuItem(caption,
				AssignerRegularity.NonePath, 0, 0,
				TabletConnectionCommand.NoConnectionAssignment));
		}

		/// <summary>
		/// Main entry into the aux menu.
		/// </summary>
		public AuxAuthoriseMenuNode AuxBranch
		{
			get { return auxBranch; }
			private set { auxBranch = value; }
		}

		/// <summary>
		/// List of recently selected aux menu items.
		/// </summary>
		public AuxAuthoriseMenuNode RecentAuxSelections
		{
			get { return recentAuxSelections; }
			private set { recentAuxSelections = value; }
		}

		/// <summary>
		/// Handle display number map changes.
		/// </summary>
		private void MonitorPathNumberMap()
		{
			string name = $"{GetType().Name}.PathNumberMapChange";
			var batcher = new Batcher<AssignerRegularity>(name, Trace, OnPathNumberMapChanged, BatchDelay);
			// Only the regularity is queued; the handler rebuilds every menu whatever regularities
			// arrive.
			PathNumMapViewModel.Instance.MapChanged += (sender, e) => batcher.AddData(e.Regularity);
		}

		/// <summary>
		/// Called when the display number map changes.
		/// </summary>
		private void OnPathNumberMapChanged(AssignerRegularity[] regularities)
		{
			BuildMenus();
			RaiseMenuChanged();
		}

		/// <summary>
		/// Handle path label changes.
		/// </summary>
		private void MonitorPathLabels()
		{
			string name = $"{GetType().Name}.PathLabelChange";
			var batcher = new Batcher<PathSpecifierEventArgs>(name, Trace, OnPathLabelsChanged, BatchDelay);
			PathLabelsMonitor.PathLabelChanged += (sender, e) => batcher.AddData(e);
		}

		/// <summary>
		/// Called when the path labels change.
		/// </summary>
		private void OnPathLabelsChanged(PathSpecifierEventArgs[] changes)
		{
			Trace.TraceEvent(TraceEventType.Information, 0, "Handling {0} batched path label changes.", changes.Length);
			BuildMenus();
			RaiseMenuChanged();
		}

		/// <summary>
		/// Builds the menu caption for the display number.
		/// </summary>
		private static string GetMenuCaption(AssignerRegularity regularity, int regular, int displayNumber)
		{
			// A path label takes priority, and the display number is shown only when the path has
			// no label.
			string log = PathLabelsMonitor.GetPathLabel(regularity, regular);
			if (log != null) return log;
			string numberString = displayNumber.ToString(CultureInfo.InvariantCulture);
			return numberString;
		}

		/// <summary>
		/// Add the specified route to the recent route list.
		/// </summary>
		public void AddRecentSelection(RegularAndRegularity selection)
		{
			// The menus are rebuilt here but MenuChanged is not raised, unlike the batched
			// handlers.
			recentItems.AddNewElement(selection);
			BuildMenus();
		}

		/// <summary>
		/// Builds the aux selection menus.
		/// </summary>
		private void BuildMenus()
		{
			// Build the top level recent aux selections menu item.
			AuxAuthoriseMenuNode etype1RecentMenuItem = CreateNode("Recent");
			// This iterates over a copy, so the recent list can change during the rebuild without
			// breaking the loop.
			foreach (RegularAndRegularity PathNumberMapViewModel in recentItems.GetCopyOfRecentItems()) {
				Dictionary<int, int> DictionaryGetRegularRegular =
					PathNumMapViewer.TheViewer.GetDisplayToRegular(PathNumberMapViewModel.Regularity);
				IReadOnlyList<int> ListGetVisibleDisplayNumbersRegularity =
					PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(PathNumberMapViewModel.Regularity);
				// A recent item whose position is out of range for the current map, such as a path
				// that is no longer visible, is skipped rather than throwing. The stored value is
				// 1-based, so 1 maps to index 0.
				if (PathNumberMapViewModel.Regular - 1 < 0 ||
				    PathNumberMapViewModel.Regular - 1 >= ListGetVisibleDisplayNumbersRegularity.Count) continue;
				int IntGetVisibleDisplayNumbersRegularityRegular = ListGetVisibleDisplayNumbersRegularity[PathNumberMapViewModel.Regular - 1];
				// Throws KeyNotFoundException if the visible display number has no entry in the
				// display-to-regular map.
				int DictionaryGetRegularRegularIntGetVisibleDisplayNumbersRegularityRegular =
					DictionaryGetRegularRegular[IntGetVisibleDisplayNumbersRegularityRegular];
				AuxSelectionMenuItem AuxSelectionMenuItemStringInsertEditorRoutingPointReg = new AuxSelectionMenuItem(GetMenuCaption(PathNumberMapViewModel.Regularity, DictionaryGetRegularRegularIntGetVisibleDisplayNumbersRegularityRegular, IntGetVisibleDisplayNumbersRegularityRegular),
					PathNumberMapViewModel.Regularity, DictionaryGetRegularRegularIntGetVisibleDisplayNumbersRegularityRegular,
					0, TabletConnectionCommand.AssignRoute);
				AuxAuthoriseMenuNode AuxAuthoriseMenuNodeAuxSelectionMenuItemAuxSelectionMenuItemString =
					new AuxAuthoriseMenuNode(AuxSelectionMenuItemStringInsertEditorRoutingPointReg);
				etype1RecentMenuItem.AddChild(AuxAuthoriseMenuNodeAuxSelectionMenuItemAuxSelectionMenuItemString);
			}
			// The property is swapped to the finished tree, so readers never see a half-built
			// menu.
			RecentAuxSelections = etype1RecentMenuItem;

			// Build the "Accept With" menu item.
			AuxAuthoriseMenuNode etype1AcceptWithMenu = CreateNode("Accept with");
			foreach (AssignerRegularity PathNumberMapViewModel in pathRegularities.Distinct().ToArray()) {
				Dictionary<int, int> regularityDictionary = PathNumMapViewer.TheViewer.GetDisplayToRegular(PathNumberMapViewModel);
				IReadOnlyList<int> focusedDisplayNumbers =
					PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(PathNumberMapViewModel);
				AuxAuthoriseMenuNode etype2PathMenu = CreateNode(AssignerRegularityNamesHelper.FullDisplayName(PathNumberMapViewModel));
				// Group bounds come from the dictionary count but entries are indexed into the
				// visible list, which must be at least as long.
				for (int i = regularityDictionary.Count, j = 0; j < i; j += MenuGroupSize) {
					int r1 = j + MenuGroupSize;
					int r2 = j + 1;
					// The last group is cut at the count: with 14 paths it is "13-14".
					int r = Math.Min(i, r1);
					AuxAuthoriseMenuNode etype3PathMenu = CreateNode(r2 + "-" + r);
					for (int x = r2; x <= r; x++) {
						int I = focusedDisplayNumbers[x - 1];
						int PathNumberMapViewModelI = regularityDictionary[I];
						AuxSelectionMenuItem AuxSelectionMenuItemStringInsertEditorPathNumberMapViewModelI =
							new AuxSelectionMenuItem(GetMenuCaption(PathNumberMapViewModel, PathNumberMapViewModelI, I),
								PathNumberMapViewModel, x, 0, TabletConnectionCommand.AssignRoute);
						AuxAuthoriseMenuNode AuxAuthoriseMenuNodeAuxSelectionMenuItemAuxSelectionMenuItemString =
							new AuxAuthoriseMenuNode(AuxSelectionMenuItemStringInsertEditorPathNumberMapViewModelI);
						etype3PathMenu.AddChild(AuxAuthoriseMenuNodeAuxSelectionMenuItemAuxSelectionMenuItemString);
					}
					etype2PathMenu.AddChild(etype3PathMenu);
				}
				etype1AcceptWithMenu.AddChild(etype2PathMenu);
			}
			AuxBranch = etype1AcceptWithMenu;
		}

		public event EventHandler MenuChanged;
		/// <summary>
		/// Raises the <see cref="MenuChanged"/> event, indicating that the menu
		/// tree has been rebuilt and should be refreshed.
		/// </summary>
		private void RaiseMenuChanged()
		{
			// The event is raised only from the batched change handlers, after the rebuild has
			// finished.
			MenuChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
