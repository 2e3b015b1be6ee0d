using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Routing.ViewModels;
using PRIRORA.DisplayUtils;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
	/// <summary>
	/// Presents routing query results as a tree of up to <see cref="NumLists" /> levels, where each level holds
	/// the children of the result selected in the level above it.
	/// </summary>
	public class QueryResultsTreeViewModel : QueryResultsViewModel, IMultiListSelector
	{
		/// <summary>
		/// The trace source used by this class.
		/// </summary>
		public static readonly SeverityTraceSource Trace = new SeverityTraceSource("Routing.ViewModels.QueryResultsTreeViewModel");

		/// <summary>
		/// Initializes a new <see cref="QueryResultsTreeViewModel" />.
		/// </summary>
		/// <param name="ioStyle">The routing I/O style passed to the base view model.</param>
		public QueryResultsTreeViewModel(RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.None)
			: base(ioStyle)
		{
			// ReSharper disable once InconsistentlySynchronizedField It's okay here.
			lock (_setInstanceLock)
			{
				// Instance ids start at 1 and tag every trace event, so events from several trees
				// can be told apart.
				_instanceId = _instanceCount++;
			}

			// The correlator reads the current level lists through GetResults instead of holding
			// the collections, because SetList replaces them.
			_activeActionCorrelator =
				new ListSelectionCorrelator<RoutingQueryResultViewModel>(4, GetResults);

			ResultsAutoSelectMode = ResultsAutoSelectMode.Routed;
		}

		private static int _instanceCount = 1;

		private static readonly object _setInstanceLock = new object();

		/// <summary>
		/// An empty result set used to reset a level.
		/// </summary>
		private static readonly List<RoutingQueryResultViewModel> NullResults = new List<RoutingQueryResultViewModel>();

		private readonly int _instanceId;

		private readonly ListSelectionCorrelator<RoutingQueryResultViewModel>
			_activeActionCorrelator;

		/// <summary>
		/// The address of the most nested query of the most recently selected <see cref="RoutingQueryResultViewModel" />.
		/// </summary>
		private Address _addressOfLastSelectedResult;

		/// <summary>
		/// Contains search results for route queries.
		/// </summary>
		private readonly ObservableCollection<RoutingQueryResultViewModel>[] _lists =
			Enumerable
				.Range(0, NumLists)
				.Select(_ =>
					new
						ObservableCollection<RoutingQueryResultViewModel>())
				.ToArray();

		/// <summary>
		/// List of <see cref="RoutingQueryResultViewModel" /> marked for automatic selection.
		/// </summary>
		private readonly List<RoutingQueryResultViewModel> _preselected =
			new List<RoutingQueryResultViewModel>();


		/// <summary>
		/// Used to lock the <see cref="_lists" /> and <see cref="_preselected" />.
		/// </summary>
		private readonly object _listsLock = new object();

		/// <summary>
		/// Contains information on whether level x is enabled.
		/// </summary>
		private readonly ObservableCollection<bool> _levelEnabledStates =
			new ObservableCollection<bool>(
				Enumerable
					.Range(1, NumLists)
					.Select(_ => true));

		public ObservableCollection<bool> LevelEnabledStates => _levelEnabledStates;


		public ObservableCollection<RoutingQueryResultViewModel> Level1
		{
			get { return _lists[0]; }
			set { SetList(0, value); }
		}


		public ObservableCollection<RoutingQueryResultViewModel> Level2
		{
			get { return _lists[1]; }
			set { SetList(1, value); }
		}


		public ObservableCollection<RoutingQueryResultViewModel> Level3
		{
			get { return _lists[2]; }
			set { SetList(2, value); }
		}


		public ObservableCollection<RoutingQueryResultViewModel> Level4
		{
			get { return _lists[3]; }
			set { SetList(3, value); }
		}


		public ObservableCollection<RoutingQueryResultViewModel> Level5
		{
			get { return _lists[4]; }
			set { SetList(4, value); }
		}

		/// <summary>
		/// The number of trees to display.
		/// </summary>
		public const int NumLists = 5;

		public const int RootListIndex = 0;

		/// <summary>
		/// The address of the last selected result.
		/// </summary>
		private Address AddressOfLastSelectedResult
		{
			get { return _addressOfLastSelectedResult; }
			set { _addressOfLastSelectedResult = value; }
		}


		/// <summary>
		/// Updates <see cref="_levelEnabledStates" /> so that only the last selected level is enabled while range selection is engaged.
		/// </summary>
		private void UpdateLevelEnabledStates()
		{
			// Without an engaged range, every level is enabled again.
			if (RangeSelector.IsEngaged == false)
			{
				for (var i = 0; i < NumLists; i++)
					_levelEnabledStates[i] = true;
				return;
			}

			PriroraAssert.Assert(LastSelectedList != null);
			int? indexOfLastSelectedList = null;
			for (var i = 0; i < NumLists; i++)
				if (ReferenceEquals(_lists[i], LastSelectedList))
				{
					indexOfLastSelectedList = i;
					break;
				}

			// If the last selected list is no longer one of the levels, for example because it has
			// since been replaced, the enabled states are left unchanged.
			if (indexOfLastSelectedList != null)
				for (var i = 0; i < NumLists; i++) _levelEnabledStates[i] = (i == indexOfLastSelectedList.Value);
		}


		/// <summary>
		/// Clears all selections and notifies listeners.
		/// </summary>
		internal override void ListOptionsAndDeleteImage()
		{
			Trace.TraceEvent(TraceEventType.Start, _instanceId, "ClearSelections()");
			try
			{
				lock (_listsLock)
				{
					// The remembered address is cleared first, so the call below selects nothing
					// again while it rebuilds the levels.
					AddressOfLastSelectedResult = Address.FullyMasked;
					_preselected.Clear();
					ClearAllListSelections();
					ExtractDockingPaneAndDeleteImage(true);
					RangeSelector.Reset(true);
				}

				// Listeners are notified outside the lock.
				OnSelectionsChanged();
			}
			finally
			{
				Trace.TraceEvent(TraceEventType.Stop, _instanceId, "ClearSelections()");
			}
		}


		internal override void ProcessComponentAndDeleteImage()
		{
			Trace.TraceEvent(TraceEventType.Start, _instanceId, "ResetAll()");
			try
			{
				// Lists are reset from the deepest level down to the root, so each child level is
				// emptied before the level that feeds it.
				lock (_listsLock) for (var i = NumLists - 1; i >= 0; i--) ResetListAtIndex(i);
			}
			finally
			{
				Trace.TraceEvent(TraceEventType.Stop, _instanceId, "ResetAll()");
			}
		}

		internal override void ReduceTemplateAndDeleteImage(List<List<RoutingQueryResultViewModel>> results)
		{
			var rootResults = results.FirstOrDefault();
			// Only the first inner list is used, as the root level. Deeper levels are built from
			// selections.
			if (rootResults == null)
			{
				Trace.TraceEvent(TraceEventType.Information, 0, "SetResults was called with an empty List.");
				return;
			}

			SetRootResults(rootResults);
		}

		/// <summary>
		/// Sets the specified results as the root layer's results.
		/// </summary>
		/// <param name="results">The results to display.</param>
		private void SetRootResults(List<RoutingQueryResultViewModel> results)
		{
			Trace.TraceEvent(TraceEventType.Start, _instanceId, "SetRootResults");
			try
			{
				RoutingQueryResultViewModel[] toSelect;
				lock (_listsLock)
				{
					_preselected.Clear();
					RangeSelector.Reset(false);
					SetList(RootListIndex, results);
					// In PreserveLast mode, the lineage of the remembered address is reselected in
					// the new root results. Other modes forget the address so that a stale route
					// cannot be restored.
					if (ResultsAutoSelectMode == ResultsAutoSelectMode.PreserveLast)
						foreach (var showLine in FindLastSelectedLineage().ToArray()) showLine.IsSelected = true;
					else
						AddressOfLastSelectedResult = Address.FullyMasked;
					if (ResultsAutoSelectMode != ResultsAutoSelectMode.None)
						AutoPopulateLists(true);
					// The preselected items are copied inside the lock, but the IsSelected setters
					// run after it is released. Selection-change callbacks may reenter
					// RefreshSelections, which takes the same lock.
					toSelect = _preselected.ToArray();
				}

				if (ResultsAutoSelectMode != ResultsAutoSelectMode.None)
					AutoSelect(toSelect);
			}
			finally
			{
				Trace.TraceEvent(TraceEventType.Stop, _instanceId, "SetRootResults");
			}
		}

		/// <summary>
		/// Selects the given results and remembers the last of them as the <see cref="AddressOfLastSelectedResult">last result</see>.
		/// </summary>
		/// <param name="toSelect">The <see cref="RoutingQueryResultViewModel" />s to automatically select.</param>
		private void AutoSelect(RoutingQueryResultViewModel[] toSelect)
		{
			PriroraAssert.Assert(toSelect != null);

			var count = toSelect.Length;
			if (count == 0)
				return;

			Trace.TraceEvent(
				TraceEventType.Verbose,
				_instanceId,
				"SetRootResults: Auto-selecting \"{0}\".",
				toSelect.AsString());

			foreach (var item in toSelect)
				item.IsSelected = true;

			// This is the most nested item to select.
			var last = toSelect[count - 1];
			AddressOfLastSelectedResult = last.MostNestedWrappedQueryResult.Address;
		}


		private IEnumerable<RoutingQueryResultViewModel> FindLastSelectedLineage()
		{
			var rootResults = _lists[0];
			var previouslySelected = AddressOfLastSelectedResult;
			// A fully masked address means nothing is remembered, so no lineage is returned.
			return (rootResults == null || previouslySelected.IsFullyMasked)
				? Enumerable.Empty<RoutingQueryResultViewModel>()
				: rootResults.FindLineageInResults(previouslySelected);
		}

		private void AutoPopulateLists(bool resultsChanged = false)
		{
			var resultsToAutoPopulate = _lists[0];
			// Each pass turns the list it was given into the newly filled child list, so level i
			// is always built from level i-1. The loop stops at the first level that has no
			// focused result or no visible children.
			for (var i = 1; i < NumLists; i++)
			{
				if (!AutoPopulateList(i, ref resultsToAutoPopulate, resultsChanged))
					break;
				PriroraAssert.Assert(resultsToAutoPopulate != null);
			}
		}

		/// <summary>
		/// Consumes <paramref name="results" /> and populates layer parameter + 1 with the parent layer's selected items' children.
		/// </summary>
		/// <param name="index">The index to populate with results from the preceding index.</param>
		/// <param name="results">The results from list[index -1].</param>
		/// <param name="ignoreIndex">
		/// Whether or not to ignore the index of the parent selection.
		/// This is used when all indexes need to be refreshed as a result of a new route being queried, for example.
		/// </param>
		/// <returns><c>true</c> if another index may succeed, else <c>false</c>.</returns>
		private bool AutoPopulateList(
			int index,
			ref ObservableCollection<RoutingQueryResultViewModel> results,
			bool ignoreIndex = false)
		{
			PriroraAssert.Assert(index >= 0 && index < NumLists);
			PriroraAssert.Assert(results != null);
			var result = results.FindNextFocused(Trace);
			if (result == null)
			{
				// May not have child results above the preceding list with results
				ResetAllListsAboveIndex(index - 1);
				return false;
			}


			// Focused results are marked for auto-select only when the lists are refreshed because
			// the results changed.
			if (ignoreIndex)
			{
				Trace.TraceEvent(TraceEventType.Verbose,
					_instanceId,
					"AutoPopulateList: marking \"{0}\" for auto-select.",
					result);
				if (!_preselected.Contains(result))
					_preselected.Add(result);
			}

			List<RoutingQueryResultViewModel> children;
			// Hidden children are left out. A parent whose children are all hidden counts as a
			// leaf.
			if (result.ChildDomains == null ||
			    (children = new List<RoutingQueryResultViewModel>(result.ChildDomains.Where(qr => !qr.IsHidden))).Count ==
			    0)
			{
				// This leaf has no children - cannot populate any deeper than this
				ResetAllListsAboveIndex(index - 1);
				return false;
			}

			results = SetList(index, children);
			return true;
		}

		internal override void ExtractDockingPaneAndDeleteImage(bool resultsChanged)
		{
			Trace.TraceEvent(TraceEventType.Start, _instanceId, "ValidateSelections");
			try
			{
				lock (_listsLock)
				{
					foreach (var preserved in FindLastSelectedLineage().ToArray())
						preserved.IsSelected = true;
					AutoPopulateLists(resultsChanged);
				}
			}
			finally
			{
				Trace.TraceEvent(TraceEventType.Stop, _instanceId, "ValidateSelections");
			}
		}

		/// <summary>
		/// Populates <paramref name="index" /> with the children of the first selected result in <paramref name="parentResults" />.
		/// </summary>
		/// <param name="index">The index to populate.</param>
		/// <param name="parentResults">The parent list's results.</param>
		private void PopulateListFromSelection(int index, IList<RoutingQueryResultViewModel> parentResults)
		{
			PriroraAssert.Assert(parentResults != null);
			PriroraAssert.Assert(parentResults.All(pr => !ReferenceEquals(pr, null)));

			// Asking to populate past the last level does nothing, so callers do not have to check
			// whether a child level exists.
			if (index >= NumLists) return;

			// If several results are selected, only the first one in list order supplies the
			// children for the next level.
			var firstSelectedResult = parentResults.Where(r => r.IsSelected).ToArray();
			if (firstSelectedResult.Length == 0)
			{
				Trace.TraceEvent(TraceEventType.Verbose,
					_instanceId,
					"PopulateListFromSelection({0}): no children to populate with.", index);
				return;
			}

			var first = firstSelectedResult.First();
			PriroraAssert.Assert(first != null);

			List<RoutingQueryResultViewModel> children;
			if (first.ChildDomains == null ||
			    (children =
				    new List<RoutingQueryResultViewModel>(
					    first.ChildDomains.Where(qr => !qr.IsHidden))).Count == 0)
			{
				Trace.TraceEvent(
					TraceEventType.Verbose,
					_instanceId,
					"PopulateListFromSelection({0}): no children of selected parent \"{1}\".",
					index,
					first.Name);
				return;
			}


			Trace.TraceEvent(
				TraceEventType.Verbose,
				_instanceId,
				"PopulateListFromSelection({0}): populating with children of \"{1}\".",
				index,
				first.Name);

			SetList(index, children);
		}

		/// <summary>
		/// Empties the list at <paramref name="index" /> and clears the selection of the results it held.
		/// </summary>
		/// <param name="index">The index to reset.</param>
		private void ResetListAtIndex(int index)
		{
			PriroraAssert.Assert(index >= 0 && index < NumLists);
			Trace.TraceEvent(TraceEventType.Start, _instanceId, "ResetListAtIndex({0})", index);
			try
			{
				// ReSharper disable once InconsistentlySynchronizedField Expected to be locked before this is called.
				var list = _lists[index];
				PriroraAssert.Assert(list != null, "Lists may be empty but should not be null.");

				// Set results to an empty list.

				SetList(index, NullResults);
				foreach (var result in list)
				{
					Trace.TraceEvent(TraceEventType.Verbose,
						_instanceId,
						"ResetListAtIndex({0}): Clearing selection of \"{1}\"",
						index, result.Name);

					result.IsSelected = false;
					result.RangeRoutingSelection = RangeRoutingSelection.None;
				}
			}
			finally
			{
				Trace.TraceEvent(TraceEventType.Stop, _instanceId, "ResetListAtIndex({0})", index);
			}
		}

		/// <summary>
		/// Resets all lists above <paramref name="fromIndex" />.
		/// </summary>
		/// <param name="fromIndex">The index to reset lists from.</param>
		private void ResetAllListsAboveIndex(int fromIndex)
		{
			PriroraAssert.Assert(fromIndex >= 0 && fromIndex < NumLists);
			Trace.TraceEvent(TraceEventType.Start, _instanceId, "ResetAllListsAboveIndex({0})", fromIndex);
			try
			{
				// The deepest level has nothing below it to reset.
				if (fromIndex == NumLists - 1)
					return;
				for (var i = NumLists - 1; i > fromIndex; i--)
					ResetListAtIndex(i);
			}
			finally
			{
				Trace.TraceEvent(TraceEventType.Stop, _instanceId, "ResetAllListsAboveIndex({0})", fromIndex);
			}
		}

		private void SetList(int index, ObservableCollection<RoutingQueryResultViewModel> results)
		{
			PriroraAssert.Assert(index >= 0 && index < NumLists);
			PriroraAssert.Assert(results != null);
			// This overload stores the given collection itself instead of a copy, so later changes
			// to the caller's collection show up at this level.
			_lists[index] = results;
			// The property name is built from the index, so index 0 raises "Level1" and index 4
			// raises "Level5". It must stay in step with the Level properties.
			OnPropertyChanged("Level" + (index + 1));
		}

		/// <summary>
		/// Sets the results stored in <paramref name="index" /> to <paramref name="results" />.
		/// </summary>
		/// <param name="index">The level the results are for.</param>
		/// <param name="results">The results to store at the level.</param>
		private ObservableCollection<RoutingQueryResultViewModel> SetList(
			int index,
			IEnumerable<RoutingQueryResultViewModel> results)
		{
			PriroraAssert.Assert(index >= 0 && index < NumLists);
			PriroraAssert.Assert(results != null);
			// This overload copies the results into a new collection. The fresh instance is
			// returned so that callers can keep walking down the levels.
			_lists[index] = new ObservableCollection<RoutingQueryResultViewModel>(results);
			OnPropertyChanged("Level" + (index + 1));
			return _lists[index];
		}

		/// <summary>
		/// Clears the range selection of every result in <see cref="_lists" />.
		/// </summary>
		private void ClearRangeSelections()
		{
			_lists.ForEach(list => list.ForEach(result => result.RangeRoutingSelection = RangeRoutingSelection.None));
		}

		/// <summary>
		/// Clears the selection at each index in <see cref="_lists" />.
		/// </summary>
		private void ClearAllListSelections()
		{
			_lists.ForEach(list => list.ForEach(result =>
			{
				result.IsSelected = false;
				result.RangeRoutingSelection = RangeRoutingSelection.None;
			}));
		}


		/// <summary>
		/// Called by controls in order to reflect selection states.
		/// </summary>
		/// <param name="index">The list being modified.</param>
		/// <param name="added">The list being added.</param>
		/// <param name="removed">The list being removed.</param>
		void IMultiListSelector.RefreshSelections(int index, IList added, IList removed)
		{
			using (var correlation = _activeActionCorrelator.ResolveTreeNode(index,
				added.OfType<RoutingQueryResultViewModel>().ToList(),
				removed.OfType<RoutingQueryResultViewModel>().ToList()))
			{
				Trace.TraceEvent(TraceEventType.Start, _instanceId, "RefreshSelections: {0}", correlation);

				// Range marks are refreshed before the no-change check, so the first, middle and
				// last markers stay current even when the correlator reports no change.
				if (RangeSelector.IsEngaged)
					UpdateRangeSelection(correlation);

				if (!correlation.RepresentsAnyChange)
					return;

				lock (_listsLock)
				{
					// A single added item that is still in the preselected set came from
					// auto-selection rather than the user, so it returns early without resetting
					// deeper levels or moving the last selection.
					if (added.Count == 1)
					{
						var selected = (RoutingQueryResultViewModel)added[0];
						ForgetUnrelatedPreselections(selected);
						if (_preselected.Contains(selected))
						{
							Trace.TraceEvent(
								TraceEventType.Verbose,
								_instanceId,
								"RefreshSelections: ignoring {0} (previously auto-selected).",
								correlation);
							return;
						}
					}

					if (!correlation.TargetListIsValid)
					{
						Trace.TraceEvent(
							TraceEventType.Verbose,
							_instanceId,
							"RefreshSelections{0}: target list is invalid.",
							index);
						return;
					}

					// While a range selection is engaged, deeper levels keep their contents so
					// that both ends of the range stay visible.
					if (!RangeSelector.IsEngaged)
					{
						ResetAllListsAboveIndex(index);
						if (correlation.TargetListHasChild)
							PopulateListFromSelection(correlation.IndexOfChildList, correlation.TargetList);
					}

					// A change with no most recent selection, such as a pure deselection, forgets
					// the remembered route and drops any partial range.
					if (correlation.MostRecentSelection != null)
						// This must be updated in the lock block.
						UpdateLastSelection(index, correlation);
					else
					{
						AddressOfLastSelectedResult = Address.FullyMasked;
						RangeSelector.Reset(false);
					}

					// LastSelectedList is set after the range update, so UpdateLevelEnabledStates
					// sees the list where the range was made.
					LastSelectedList = correlation.TargetList;
					LastSelectedListIndex = index;
				}
			}

			OnSelectionsChanged();
		}

		/// <summary>
		/// Removes the preselected results whose least nested query address does not equal or nest that of <paramref name="result" />.
		/// </summary>
		/// <param name="result">The newly selected result.</param>
		private void ForgetUnrelatedPreselections(RoutingQueryResultViewModel result)
		{
			// A selection that is part of a range leaves all preselections in place.
			if (result.RangeRoutingSelection != RangeRoutingSelection.None)
				// Doesn't make sense to retain the preselection of something that is in a range.
				return;
			var forgotten = new List<RoutingQueryResultViewModel>();
			// A preselection is kept only when its least nested address equals or nests the new
			// selection's, meaning it lies on the same route.
			foreach (var preselected in _preselected)
				if (!preselected.LeastNestedWrappedQueryResult.Address.EqualsOrNests(
					result.LeastNestedWrappedQueryResult.Address))
					forgotten.Add(preselected);
			foreach (var removing in forgotten)
				_preselected.Remove(removing);
		}

		/// <summary>
		/// Sets the <see cref="RangeRoutingSelection.IsFirstInRange" />, <see cref="RangeRoutingSelection.IsMiddleInRange" />, and
		/// <see cref="RangeRoutingSelection.IsLastInRange" /> states for the target list of <paramref name="selectionCorrelator" />.
		/// </summary>
		/// <param name="selectionCorrelator">The <see cref="ListSelectionChange{T}" />
		/// to set the states for.</param>
		private static void UpdateRangeSelection(
			ListSelectionChange<RoutingQueryResultViewModel> selectionCorrelator)
		{
			// Range markers apply only when exactly two items in the target list are selected.
			// With one, three or more selected, every item in the list goes back to None.
			var doRange = selectionCorrelator.TargetList.Count(result => result.IsSelected) == 2;
			var foundFirst = false;
			var foundLast = false;
			// Items between the two selected ones, in list order, become middle items. Items
			// before the first or after the last are cleared. For example, with [a, b*, c, d*, e],
			// b is first, c is middle, d is last, and a and e are None.
			foreach (var result in selectionCorrelator.TargetList)
				if (doRange)
				{
					if (result.IsSelected)
					{
						if (!foundFirst)
						{
							result.RangeRoutingSelection = RangeRoutingSelection.IsFirstInRange;
							foundFirst = true;
						}
						else
						{
							result.RangeRoutingSelection = RangeRoutingSelection.IsLastInRange;
							foundLast = true;
						}
					}
					else if (foundFirst && !foundLast)
					{
						result.RangeRoutingSelection = RangeRoutingSelection.IsMiddleInRange;
					}
					else
					{
						result.RangeRoutingSelection = RangeRoutingSelection.None;
					}
				}
				else
				{
					result.RangeRoutingSelection = RangeRoutingSelection.None;
				}
		}

		private void UpdateLastSelection(int viewModelIndex,
			ListSelectionChange<RoutingQueryResultViewModel> responseCorrelator)
		{
			PriroraAssert.Assert(responseCorrelator != null);
			// The range selector gets the previous address before it is overwritten, so it can
			// still compare the new selection with the old one.
			RangeSelector.ToggleStubAndDeleteImage(viewModelIndex, responseCorrelator, AddressOfLastSelectedResult);
			// While a range is engaged, the remembered address stays fixed at the range's starting
			// route.
			if (!RangeSelector.IsEngaged)
				AddressOfLastSelectedResult =
					responseCorrelator.MostRecentSelection.MostNestedWrappedQueryResult.Address;
		}

		/// <summary>
		/// Called when range selection has completed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="BoolValueEventArgs" /> instance containing the event data.</param>
		internal sealed override void ReduceFileAndDeleteImage(object sender, BoolValueEventArgs e)
		{
			// The level enabled states are updated first, while LastSelectedList still identifies
			// the list that held the range.
			UpdateLevelEnabledStates();
			ClearRangeSelections();
		}

		private IList<RoutingQueryResultViewModel> GetResults(int index)
		{
			return _lists[index];
		}
	}
}
