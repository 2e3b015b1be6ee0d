/*
 * Records one selection change in a list of the hierarchy, keeping the added and removed items and
 * answering questions about the list and its neighbours, which are fetched through the hierarchy
 * on every read. Extension methods on operations over RoutingQueryResultViewModel items use it to
 * inspect the selected parent entry and to deselect older selections in the target list.
 * SelectedQueryResultsPicker turns a sequence of view models into routing query results, returning
 * none when the last view model wraps no routable result. Dispose drops the lists and hierarchy,
 * so members that read them must not be used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using IODevice = PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Routing.ViewModels.ResultPicking;
using PRIRORA.UtilsLib;

namespace Routing.ViewModels
{
    /// <summary>
    /// The list before the target (index minus one) is treated as its parent and the list after it
    /// (index plus one) as its child.
    /// </summary>
    internal sealed class SelectionsOperation<T> : DisposableObject
    {
        private readonly int indexOfTargetList;
        private SelectionListHierarchy<T> listHierarchy;
        private IList<T> added;
        private IList<T> removed;
        private bool representsAnyChange;
        internal SelectionsOperation(
            int indexOfTargetList,
            IList<T> added,
            IList<T> removed,
            SelectionListHierarchy<T> listHierarchy)
        {
            this.indexOfTargetList = indexOfTargetList;
            this.added = added;
            this.removed = removed;
            this.listHierarchy = listHierarchy;
            // Only removals count as no change, e.g. added {} and removed {A} gives false; added
            // {A, B} and removed {A} reaches the final branch and gives true.
            if (added.Count == 0 && removed.Count > 0)
            {
                RepresentsAnyChange = false;
            }
            else if (added.Count == removed.Count)
            {
                // Equal counts with every added item also removed cancel out: added {A} and
                // removed {A} gives false, added {A} and removed {B} gives true, and two empty
                // lists give false. Contains is used per item, so added {A, A} against removed {A,
                // B} also gives false.
                if (added.Count == 0 || added.All(removed.Contains))
                {
                    RepresentsAnyChange = false;
                }
                else
                {
                    RepresentsAnyChange = true;
                }
            }
            else
            {
                RepresentsAnyChange = true;
            }
        }
        public bool RepresentsAnyChange
        {
            get
            {
                return representsAnyChange;
            }
            private set
            {
                representsAnyChange = value;
            }
        }
        /// <summary>
        /// Takes the last item of the added list, or default(T) (null for reference types) when
        /// nothing was added.
        /// </summary>
        public T MostRecentSelection
        {
            get
            {
                if (added.Count <= 0)
                {
                    return default(T);
                }
                return added[added.Count - 1];
            }
        }
        public int IndexOfTargetList
        {
            get { return indexOfTargetList; }
        }
        public IList<T> TargetList
        {
            // The list is requested again on every read, so it reflects the current contents and
            // may be null.
            get { return listHierarchy.GetListByIndex(indexOfTargetList); }
        }
        public bool TargetListIsValid
        {
            get
            {
                var collection = TargetList;
                return collection != null && collection.Count > 0;
            }
        }
        public bool TargetListHasParent
        {
            get
            {
                // List 0 is the top of the hierarchy and has no parent.
                return indexOfTargetList != 0;
            }
        }
        public int IndexOfParentList
        {
            get
            {
                // This index property throws for the top list, while ParentList returns null in
                // the same case.
                if (!TargetListHasParent)
                {
                    throw new InvalidOperationException();
                }
                return IndexOfTargetList - 1;
            }
        }
        public IList<T> ParentList
        {
            get
            {
                if (!TargetListHasParent)
                {
                    return null;
                }
                return listHierarchy.GetListByIndex(IndexOfParentList);
            }
        }
        public bool TargetListHasChild
        {
            get
            {
                // The list at MaxListIndex is the last one and has no child.
                return indexOfTargetList != listHierarchy.MaxListIndex;
            }
        }
        public int IndexOfChildList
        {
            get
            {
                if (!TargetListHasChild)
                {
                    throw new InvalidOperationException();
                }
                return IndexOfTargetList + 1;
            }
        }
        public IList<T> ChildList
        {
            get
            {
                if (!TargetListHasChild)
                {
                    return null;
                }
                return listHierarchy.GetListByIndex(IndexOfChildList);
            }
        }
        public bool WasAdded(T item)
        {
            return added.Contains(item);
        }
        public bool WasRemoved(T item)
        {
            return removed.Contains(item);
        }
        public override string ToString()
        {
            return string.Format(
                "listIndex={0}, added={1}, removed={2})",
                IndexOfTargetList,
                added.AsString(false, true, " "),
                removed.AsString(false, true, " "));
        }
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // References are cleared only on an explicit dispose; base.Dispose in the finally
                // block runs in every case.
                if (canDisposeManagedResources)
                {
                    added = null;
                    removed = null;
                    listHierarchy = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
    internal static class SelectionsOperationExtensions
    {
        /// <summary>
        /// True only when the target list has a parent, that parent has a selected entry, that
        /// entry's most nested result is arranged as Parent, and its ChildDomains holds more than
        /// one item.
        /// </summary>
        public static bool ParentSelectionHasMultipleChildDomains(
            this SelectionsOperation<RoutingQueryResultViewModel> selectionsOperation)
        {
            PriroraAssert.Assert(selectionsOperation != null, "selectionsOperation != null");
            if (!selectionsOperation.TargetListHasParent) return false;
            // Only the first selected parent entry is examined, even if several are selected.
            var selection = selectionsOperation.ParentList.FirstOrDefault(p => p.IsSelected);
            if (selection == null) return false;
            var adjacentResult = selection.MostNestedWrappedQueryResult;
            if (adjacentResult.ArrangementOfNested != IODevice.Arrangement.Parent) return false;
            var innerResults = selection.ChildDomains;
            return innerResults != null && innerResults.Count > 1;
        }
        public static void LimitSelections(
            this SelectionsOperation<RoutingQueryResultViewModel> selectionsOperation,
            Address address)
        {
            PriroraAssert.Assert(selectionsOperation != null, "selectionsOperation != null");
            // Deselection starts only from three selected items; with two selected, nothing
            // changes.
            int numSelected = selectionsOperation.TargetList.Count(p => p.IsSelected);
            if (numSelected > 2)
            {
                DeselectPreviousSelections(selectionsOperation, address);
            }
        }
        public static void DeselectPreviousSelections(
            this SelectionsOperation<RoutingQueryResultViewModel> selectionsOperation,
            Address address)
        {
            PriroraAssert.Assert(selectionsOperation != null, "selectionsOperation != null");
            // The filter runs lazily during the loop and keeps entries that are selected, were not
            // added by this operation, and whose most nested result has a different address. For
            // example, with A, B and C selected, C just added and A matching the address, only B
            // is deselected.
            var uniqueQueryResults
                = selectionsOperation.TargetList
                .Where(p => p.IsSelected)
                .Where(p => !selectionsOperation.WasAdded(p))
                .Where(p => !p.MostNestedWrappedQueryResult.Address.Equals(address));
            const bool UNSELECTED = false;
            foreach (var queryResult in uniqueQueryResults)
            {
                queryResult.IsSelected = UNSELECTED;
            }
        }
    }
    internal class SelectedQueryResultsPicker : IPicksQueryResults, IDisposable
    {
        private readonly IEnumerable<RoutingQueryResultViewModel> viewModels;
        public SelectedQueryResultsPicker(IEnumerable<RoutingQueryResultViewModel> viewModels)
        {
            this.viewModels = viewModels;
        }
        /// <summary>
        /// The view models are copied to an array once, so the sequence is enumerated a single
        /// time.
        /// </summary>
        public IEnumerable<RoutingQueryResult> PickResults(PickResultsOptions options)
        {
            var queryResultViewModels = viewModels.ToArray();
            int numQueryViewModels = queryResultViewModels.Length;
            if (numQueryViewModels == 0) return Enumerable.Empty<RoutingQueryResult>();
            // Only the last view model is checked for a routable wrapped result; if it has one,
            // the most nested results of all view models are returned, otherwise none.
            var lastMostNestedQueryResults
                = queryResultViewModels[numQueryViewModels - 1].WrappedQueryResults.FirstOrDefault(p => p.SubjectIsRoutable);
            if (lastMostNestedQueryResults == null)
            {
                return Enumerable.Empty<RoutingQueryResult>();
            }
            return queryResultViewModels.MostNestedWrappedQueryResults();
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The base implementation does nothing; derived classes can override it to add cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
