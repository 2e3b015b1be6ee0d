/*
 * Keeps the results of a routed-domains query for each subject and hands them to bindings as
 * copied observable collections. The base query class delivers results through BuildResults,
 * RefreshInResults and RemoveFromResults. Each of these updates, under one lock, a map from
 * subject to result view models, the tree read by bindings, and a map from subject to display
 * names, which TraverseTree fetches for a domain's leaf addresses. Reads take the same lock and
 * return fresh copies, so callers never hold the live collections. After each change,
 * NotifyResultsChanged raises the property notices and ResultsStringsChanged once the lock is
 * released, the event through UpdateUI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using GroupingMode = PRIRORA.Routing.Remote.Querying.GroupingMode;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.Routing.ViewModels
{
    public class RoutedDomainsQueryViewModel : QueryViewModel<IRoutesQueryService>
    {
        /// <summary>
        /// One static trace source serves every instance and is exposed through Trace.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("RoutedDomainsQueryViewModel");

        private readonly DomainDisplayStringQueryViewModel displayStringQueryViewModel;

        /// <summary>
        /// Guards resultsTree, subjectToQueryResults and subjectToDisplayStrings; every read and
        /// write of them takes this lock, so the three are replaced together.
        /// </summary>
        private readonly object syncRoot = new object();
        private EventHandler resultsStringsChanged;

        /// <summary>
        /// Used as the tree after clearing; its Count is 0, so ResultsTreeFirst then yields an
        /// empty sequence.
        /// </summary>
        private static readonly ReadOnlyObservableCollection<ObservableCollection<RoutingQueryResultViewModel>>
            s_emptyDomainsCollection = Enumerable.Empty<ObservableCollection<RoutingQueryResultViewModel>>()
                .BuildReadOnlyObservableCollection();

        private ReadOnlyObservableCollection<ObservableCollection<RoutingQueryResultViewModel>>
            resultsTree = s_emptyDomainsCollection;

        /// <summary>
        /// Like s_emptyStringsCollection, this empty map still holds a Subject.None entry with an
        /// empty collection, so after ClearResults ResultsStrings returns one empty inner
        /// collection rather than none.
        /// </summary>
        private static readonly Dictionary<Subject, ObservableCollection<RoutingQueryResultViewModel>>
            s_emptySubjectToQueryResultCollectionMap =
                new Dictionary<Subject, ObservableCollection<RoutingQueryResultViewModel>>
                {
                    {Subject.None, new ObservableCollection<RoutingQueryResultViewModel>()}
                };

        /// <summary>
        /// Reset to the shared static map by ClearResults, replaced by a new dictionary in
        /// ReplaceResults, and edited in place by RefreshInResults and RemoveFromResults.
        /// </summary>
        private Dictionary<Subject, ObservableCollection<RoutingQueryResultViewModel>>
            subjectToQueryResults = s_emptySubjectToQueryResultCollectionMap;

        private static readonly Dictionary<Subject, ObservableCollection<string>> s_emptyStringsCollection =
            new Dictionary<Subject, ObservableCollection<string>>
            {
                {Subject.None, new ObservableCollection<string>()}
            };

        private Dictionary<Subject, ObservableCollection<string>>
            subjectToDisplayStrings = s_emptyStringsCollection;

        public RoutedDomainsQueryViewModel(IServiceClientContextProvider contextProvider)
            : base((QueryServiceClientProvider.Instance).RoutedServiceClient)
        {
            this.displayStringQueryViewModel = new DomainDisplayStringQueryViewModel(contextProvider);
        }

        protected TraceSource Trace
        {
            get { return s_trace; }
        }

        public event EventHandler ResultsStringsChanged
        {
            // Lock-free subscribe: it reads the current delegate, combines it with the new one,
            // and swaps only if the field still holds what was read; otherwise it retries with the
            // newer value, so concurrent subscribers don't overwrite each other.
            add
            {
                EventHandler expected;
                var current = resultsStringsChanged;
                do
                {
                    expected = current;
                    var combined = (EventHandler) Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref resultsStringsChanged, combined, expected);
                } while (current != expected);
            }
            remove
            {
                // Same compare-and-swap loop with Delegate.Remove; removing a handler that isn't
                // subscribed leaves the list as it was.
                EventHandler expected;
                var current = resultsStringsChanged;
                do
                {
                    expected = current;
                    var remaining = (EventHandler) Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref resultsStringsChanged, remaining, expected);
                } while (current != expected);
            }
        }

        public ReadOnlyObservableCollection<ObservableCollection<RoutingQueryResultViewModel>>
            ResultsTree
        {
            get
            {
                // Returns a new tree of copied inner collections, so later edits by
                // RefreshInResults or RemoveFromResults never show up in what a caller already
                // holds.
                lock (syncRoot)
                {
                    return resultsTree.Select(results =>
                            new ObservableCollection<RoutingQueryResultViewModel>(results))
                        .BuildReadOnlyObservableCollection();
                }
            }
            private set
            {
                // The lock is reentrant: ReplaceResults and ClearResults call this setter while
                // already holding syncRoot.
                lock (syncRoot)
                {
                    resultsTree = value;
                }
                OnPropertyChanged(nameof(ResultsTreeFirst));
            }
        }

        public IEnumerable<RoutingQueryResultViewModel> ResultsTreeFirst
        {
            get
            {
                lock (syncRoot)
                {
                    // ResultsTree already builds a full copy; the collection at index 0 is copied
                    // again, and an empty tree gives an empty sequence.
                    return ResultsTree.Count > 0
                        ? new ObservableCollection<RoutingQueryResultViewModel>(
                            ResultsTree[0])
                        : Enumerable.Empty<RoutingQueryResultViewModel>();
                }
            }
        }

        public ObservableCollection<ObservableCollection<string>> ResultsStrings
        {
            get
            {
                lock (syncRoot)
                {
                    return new ObservableCollection<ObservableCollection<string>>(
                        subjectToDisplayStrings.Values.Select(strings =>
                            new ObservableCollection<string>(strings))
                    );
                }
            }
        }

        public ObservableCollection<ObservableCollection<string>> ShortenedResultsStrings
        {
            get
            {
                lock (syncRoot)
                {
                    // Same shape as ResultsStrings, except each name is passed through
                    // ShortenDisplayString with a limit of 30.
                    return new ObservableCollection<ObservableCollection<string>>(
                        subjectToDisplayStrings.Values.Select(strings =>
                            new ObservableCollection<string>(
                                strings.Select(displayString =>
                                    RoutingHelpers.ShortenDisplayString(displayString, 30)))));
                }
            }
        }

        internal override void ResolveProcessAndDeleteImage()
        {
            // Switches the base class's result grouping to linear.
            SetResultsGroupingMode(GroupingMode.Linear);
        }

        public void Run(RoutingQueryResultViewModel queryArgument, IoStyle subjectIoStyle)
        {
            // Clearing first means a null argument, or one without a most-nested result, leaves
            // empty results rather than stale ones.
            ClearResults();

            var queryResult = queryArgument?.MostNestedWrappedQueryResult;
            if (queryResult == null)
            {
                return;
            }

            var subject =
                new AddressedSubject(queryResult.Address) as Subject;
            // Queries the single address of the most-nested result with explicit grouping, using
            // the caller's IO style for that subject.
            Run(new SubjectCollection(subject, subjectIoStyle, 0, GroupingMode.Explicit));
        }

        private void ReplaceResults(SubjectAndQueryResults[] subjectAndQueryResults)
        {
            // Clearing first means a null array ends in the empty state and still raises the
            // change notices below.
            ClearResults();

            if (subjectAndQueryResults != null)
            {
                lock (syncRoot)
                {
                    // ToDictionary throws if two entries share a Subject; each subject's query
                    // results are turned into view models.
                    subjectToQueryResults =
                        subjectAndQueryResults.ToDictionary(item => item.Subject,
                            item => new ObservableCollection<RoutingQueryResultViewModel>(
                                item.QueryResults.BuildViewModels()));
                    ResultsTree = subjectToQueryResults.Values.BuildReadOnlyObservableCollection();
                    // Each subject's names are the leaf names of all its results, collected
                    // through BuildDisplayStrings.
                    subjectToDisplayStrings =
                        subjectAndQueryResults.ToDictionary(item => item.Subject,
                            item => BuildDisplayStrings(item));
                }
            }
            NotifyResultsChanged();
        }

        public override void BuildResults(SubjectCollection subjects, SubjectAndQueryResults[] subjectAndQueryResults)
        {
            ReplaceResults(subjectAndQueryResults);
        }

        public override void RefreshInResults(SubjectAndQueryResults[] refreshedResults)
        {
            lock (syncRoot)
            {
                // Only subjects already present in both maps are updated; refreshed results for an
                // unknown subject are dropped, not added.
                foreach (var bucket in refreshedResults)
                {
                    Subject subject = bucket.Subject;
                    RoutingQueryResult[] refreshedList = bucket.QueryResults;

                    if (!subjectToQueryResults.ContainsKey(subject) ||
                        !subjectToDisplayStrings.ContainsKey(subject))
                    {
                        continue;
                    }

                    foreach (var domain in
                        refreshedList)
                    {
                        RoutingQueryResult mostNested = domain.GetMostNestedFromLinearTree();
                        // A domain with no most-nested result, or one for which RefreshOrAddDomain
                        // returns null, is skipped and adds no name.
                        if (mostNested == null ||
                            subjectToQueryResults[subject].RefreshOrAddDomain(domain, mostNested) == null)
                        {
                            continue;
                        }

                        // Only the first name TraverseTree yields is appended, even when the
                        // domain has several leaves.
                        string displayStringToShorten = TraverseTree(domain)
                            .FirstOrDefault();
                        if (displayStringToShorten != null)
                        {
                            subjectToDisplayStrings[
                                subject].Add(displayStringToShorten);
                        }
                    }
                }
                // Both maps must keep the same number of subjects after the edits.
                PriroraAssert.Assert(subjectToQueryResults.Count == subjectToDisplayStrings.Count);
            }
            NotifyResultsChanged();
        }

        public override void RemoveFromResults(SubjectAndQueryResults[] removedResults)
        {
            lock (syncRoot)
            {
                foreach (var domain in removedResults)
                {
                    Subject subject = domain.Subject;
                    RoutingQueryResult[] removedList = domain.QueryResults;

                    var removed = new List<RoutingQueryResult>();
                    // For a known subject every listed domain is removed, and those same domains
                    // are then used to find the names to delete.
                    if (subjectToQueryResults.ContainsKey(subject))
                    {
                        subjectToQueryResults[subject].RemoveDomains(removedList);
                        removed.AddRange(removedList);
                    }

                    // A subject without a names entry keeps its result removals but skips name
                    // removal.
                    if (!subjectToDisplayStrings.ContainsKey(subject))
                    {
                        continue;
                    }

                    foreach (var result in removed)
                    {
                        // The removal takes every name of the domain's leaves, and Remove
                        // deletes only the first equal string, so duplicate names stay until each
                        // is removed in turn.
                        foreach (var match in TraverseTree(result).ToList())
                        {
                            if (match != null)
                            {
                                subjectToDisplayStrings[subject].Remove(
                                    match);
                            }
                        }
                    }
                }
                PriroraAssert.Assert(subjectToQueryResults.Count == subjectToDisplayStrings.Count);
            }
            NotifyResultsChanged();
        }

        /// <summary>
        /// Subject changes don't alter the stored results here.
        /// </summary>
        public override void RefreshSubjects(SubjectCollection subjects)
        {
        }


        /// <summary>
        /// The busy state doesn't affect this view model.
        /// </summary>
        public override void RefreshIsSessionBusy(bool isSessionBusy)
        {
        }


        public void Clear()
        {
            // Besides emptying the results, Stop on the base class ends the running query.
            ClearResults();
            Stop();
        }

        public void ClearResults()
        {
            // Swaps in the shared empty instances; apart from the ResultsTreeFirst notice from the
            // setter, no change notices are raised here.
            lock (syncRoot)
            {
                ResultsTree = s_emptyDomainsCollection;
                subjectToDisplayStrings = s_emptyStringsCollection;
                subjectToQueryResults = s_emptySubjectToQueryResultCollectionMap;
            }
        }

        private IEnumerable<string> GetDisplayNames(IEnumerable<Address> addresses)
        {
            return displayStringQueryViewModel.GetDisplayNames(addresses);
        }

        public IEnumerable<string> TraverseTree(RoutingQueryResult root)
        {
            // With nested results, the addresses of the most-nested children reached through
            // Nested are turned into names by the display-string view model.
            if (root.HasAnyNested)
            {
                var nameSet = root.Nested.GetMostNestedChildren(result => result.Nested)
                    .Select(result => result.Address);
                var names = GetDisplayNames(nameSet);
                if (names != null)
                {
                    return names;
                }
            }
            // No nested results, or a null answer from GetDisplayNames, gives an empty array
            // rather than null, so callers can enumerate safely.
            return new string[0];
        }

        private void NotifyResultsChanged()
        {
            // ResultsTree itself isn't announced; bindings are told about the derived first tree
            // and both string views, then the event follows.
            OnPropertyChanged(nameof(ResultsTreeFirst));
            OnPropertyChanged(nameof(ResultsStrings));
            OnPropertyChanged(nameof(ShortenedResultsStrings));
            RaiseResultsStringsChangedOnUI();
        }

        private void RaiseResultsStringsChangedOnUI()
        {
            // The event is raised through the base class's UpdateUI instead of directly on the
            // calling thread.
            UpdateUI(RaiseResultsStringsChanged, false);
        }

        private ObservableCollection<string> BuildDisplayStrings(
            SubjectAndQueryResults subjectAndQueryResults)
        {
            // Flattens the leaf names of all of one subject's results into a single collection, in
            // result order.
            return
                new ObservableCollection<string>(
                    subjectAndQueryResults.QueryResults.SelectMany(item => TraverseTree(item)));
        }

        private void RaiseResultsStringsChanged()
        {
            // The null-conditional operator reads the field once, so a handler removed
            // concurrently can't turn the call into a null invocation.
            resultsStringsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
