using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;


namespace PRIRORA.Routing.ViewModels.XyRouting
{
    /// <summary>A ViewModel based on query results for Xy routable domains.
    /// For a list of objects to expose.</summary>
    public class XyRoutableDomainsQueryViewModel : QueryViewModel<IRoutingQueryService>
    {
        private readonly List<RoutingQueryResult> _allQueryResults = new List<RoutingQueryResult>();

        /// <summary>Called when results are refreshed.</summary>
        public event EventHandler BuiltResults;

        /// <summary>Called when results are changed (not by refresh).</summary>
        public event EventHandler AdjustedResults;

        private static readonly SeverityTraceSource Logger = new SeverityTraceSource($"{nameof(XyRoutableDomainsQueryViewModel)}");
        private readonly object _lockCounts = new object();

        /// <summary>A copy of all query results collected so far.</summary>
        public IEnumerable<RoutingQueryResult> AllQueryResults
        {
            get
            {
                lock (_lockCounts)
                {
                    return new List<RoutingQueryResult>(_allQueryResults);
                }
            }
        }

        /// <summary>.ctor. Expects a query service.</summary>
        public XyRoutableDomainsQueryViewModel()
            : base(QueryServiceClientProvider.Instance.RoutableServiceClient)
        {
        }

        private void AddToAllQueryResults(RoutingQueryResultViewModel queryResult)
        {
            lock (_lockCounts)
            {
                if (!_allQueryResults.Contains(queryResult.LeastNestedWrappedQueryResult))
                {
                    _allQueryResults.Add(queryResult.LeastNestedWrappedQueryResult);
                }
            }
        }

        /// <summary>Builds results from the first element of the array.
        /// Builds the results synchronously and then asynchronously invokes the
        /// <see cref="BuiltResults"/> event on the UI thread.</summary>
        public override void BuildResults(SubjectCollection subjects,
            SubjectAndQueryResults[] subjectAndQueryResults)
        {
            PriroraAssert.Assert(subjectAndQueryResults.Length != 0, "subjectAndQueryResults has no items");
            lock (_lockCounts)
            {
                Clear();
                foreach (RoutingQueryResultViewModel viewModel in subjectAndQueryResults[0].QueryResults.BuildViewModels())
                {
                    AddToAllQueryResults(viewModel);
                }
            }

            UpdateUI(OnBuiltResults, true);
        }

        /// <summary>Refresh query results except where the user would be impacted,
        /// e.g., due to loss of CurrentItem value. Typically this is left empty for
        /// view models whose results can't be refreshed in the background.</summary>
        /// <param name="queryResultsToRefresh">Query results to refresh from multiple subjects.</param>
        public override void RefreshInResults(SubjectAndQueryResults[] queryResultsToRefresh)
        {
            PriroraAssert.Assert(queryResultsToRefresh.Length != 0, "queryResultsToRefresh has no items");
            lock (_lockCounts)
            {
                foreach (RoutingQueryResult queryResult in queryResultsToRefresh[0].QueryResults)
                {
                    if (!_allQueryResults.Contains(queryResult))
                    {
                        _allQueryResults.Add(queryResult);
                    }
                }
            }

            OnAdjustedResults();
        }

        /// <summary>Remove query results from ViewModel in the background.
        /// NOTE: Typically this is left empty for view models whose results
        /// can't be removed easily in the background.</summary>
        /// <param name="removedResults">Query results to remove from multiple subjects.</param>
        public override void RemoveFromResults(SubjectAndQueryResults[] removedResults)
        {
            PriroraAssert.Assert(removedResults.Length != 0, "removedResults has no items");
            lock (_lockCounts)
            {
                foreach (RoutingQueryResult queryResult in removedResults[0].QueryResults)
                {
                    _allQueryResults.Remove(queryResult);
                }
            }
        }

        /// <summary>Call only on UI.</summary>
        protected void OnBuiltResults()
        {
            var handler = BuiltResults;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Call only on UI.</summary>
        protected void OnAdjustedResults()
        {
            var handler = AdjustedResults;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Refresh subjects except where the user would be impacted,
        /// e.g., due to loss of CurrentItem value.</summary>
        public override void RefreshSubjects(SubjectCollection subjects)
        {
        }

        /// <summary>This view model does not use session info in results.</summary>
        public override void RefreshIsSessionBusy(bool isSessionBusy)
        {
        }

        // Clears all results and stops querying.
        public void Clear()
        {
            lock (_lockCounts)
            {
                _allQueryResults.Clear();
            }

            Stop();
        }
    }
}
