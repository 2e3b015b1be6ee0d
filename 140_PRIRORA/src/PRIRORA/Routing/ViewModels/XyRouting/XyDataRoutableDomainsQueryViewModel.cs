using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    /// <summary>
    /// Xy-routing implementation for resource domains query view models.
    /// This class handles a per resource query.
    /// </summary>
    /// <seealso cref="PRIRORA.Routing.ViewModels.RoutableDomainsQueryViewModelBase" />
    public class XyDataRoutableDomainsQueryViewModel : RoutableDomainsQueryViewModelBase
    {
        private const int InitialCapacity = 64;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("XyDataRoutableDomainsQueryViewModel", SourceLevels.Information);
        private readonly QueryResultsXyRoutingViewModel m_arrRefParentQueriesViewModel; // Reference to the parent query list of his parent destination
        private readonly object m_lockObject = new object();
        private readonly ConcurrentDictionary<AddressedSubject, List<XyRoutingDestination>>
            m_subjectToDestinationDictionary =
                new ConcurrentDictionary<AddressedSubject, List<XyRoutingDestination>>(4, InitialCapacity);

        public XyDataRoutableDomainsQueryViewModel(QueryResultsXyRoutingViewModel queryResultsViewModel)
        {
            m_arrRefParentQueriesViewModel = queryResultsViewModel;
        }

        /// <summary>
        /// Gets the selected results to route to
        /// </summary>
        /// <value>
        /// The selected results. 
        /// </value>
        public override RoutingQueryResultViewModel[] SelectedResults
        {
            get
            {
                lock (m_lockObject)
                {
                    if (SubjectCollection == null)
                    {
                        return null;
                    }
                    var selectedResultsViewModels =
                        new List<RoutingQueryResultViewModel>(m_subjectToDestinationDictionary.Count);
                    foreach (var subject in SubjectCollection)
                    {
                        foreach (var destination in m_subjectToDestinationDictionary[(AddressedSubject)subject])
                        {
                            if (destination.RoutingQueryResult.IsSelected)
                            {
                                selectedResultsViewModels.Add(destination.RoutingQueryResult);
                            }
                        }
                    }
                    return selectedResultsViewModels.ToArray();
                }
            }
        }

        /// <summary>
        /// This class' implementation of <see cref="M:PRIRORA.Routing.ViewModels.RoutableDomainsQueryViewModelBase.BuildResults(PRIRORA.Routing.Remote.SubjectCollection,PRIRORA.Routing.Remote.Querying.SubjectAndQueryResults[])" />.
        /// Build xy-routing destinations for the collection of
        /// subject and query results obtained from the server.
        /// </summary>
        /// <param name="subjects">The subjects.</param>
        /// <param name="subjectAndQueryResults">The subject and query results.</param>
        public override void BuildResults(SubjectCollection subjects, SubjectAndQueryResults[] subjectAndQueryResults)
        {
            if (subjects.Count == 0)
            {
                ClearResults();
                return;
            }

            TraceSource.TraceEvent(TraceEventType.Start, 0, "BuildResults");

            try
            {
                lock (m_lockObject)
                {
                    ClearResults();
                    SubjectCollection = subjects;
                    var subjectIndex = new Dictionary<Subject, int>(subjects.Count);

                    var index = 0;
                    foreach (var subject in SubjectCollection)
                    {
                        subjectIndex[subject] = index++;
                    }

                    Parallel.ForEach(subjectAndQueryResults, subjectAndQueryResult =>
                    {
                        try
                        {
                            var subject = (AddressedSubject)subjectAndQueryResult.Subject;
                            if (subject == null)
                            {
                                TraceSource.TraceEvent(TraceEventType.Error, 0, "subject is null.");
                                return;
                            }

                            var destinationIndex = 0;
                            var subjectXyIndex = subjectIndex[subject];
                            var queryResults = subjectAndQueryResult.QueryResults;
                            var destinations = new List<XyRoutingDestination>(queryResults.Length);
                            // ReSharper disable once PossibleNullReferenceException
                            foreach (var queryResult in queryResults)
                            {
                                if (queryResult == null || queryResult.IsHidden)
                                {
                                    continue;
                                }
                                var routingQueryResultViewModel = new RoutingQueryResultViewModel(queryResult);
                                var destination = new XyRoutingDestination(
                                    routingQueryResultViewModel, subjectXyIndex, destinationIndex++);
                                destination.IsSelectedChanged +=
                                    m_arrRefParentQueriesViewModel.ListRegistryAndDeleteImage;
                                destination.ToggleRequested +=
                                    m_arrRefParentQueriesViewModel.SortCommandAndDeleteImage;
                                destinations.Add(destination);
                            }

                            // even if list has 0 or 1 items, keep in memory, this also removes previous results.
                            m_subjectToDestinationDictionary[subject] = destinations;
                        }
                        catch (Exception ex)
                        {
                            TraceSource.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                            throw;
                        }
                    });
                }
                base.UpdateUI(UpdateUi, true);
            }
            finally
            {
                TraceSource.TraceEvent(TraceEventType.Stop, 0, "BuildResults");
            }
        }

        /// <summary>
        /// Event raised whenever the queries finished updating its results.
        /// </summary>
        public event EventHandler FinishedRefreshingResults;

        /// <summary>
        /// Refreshes the labels.
        /// </summary>
        /// <param name="queryResultsToRefresh">The query results to refresh.</param>
        public override void RefreshInResults(SubjectAndQueryResults[] queryResultsToRefresh)
        {
            try
            {
                lock (m_lockObject)
                {
                    Parallel.ForEach(queryResultsToRefresh, UpdateResults);
                }
            }
            finally
            {
                TraceSource.TraceEvent(TraceEventType.Stop, 0, "RefreshInResults(" + queryResultsToRefresh.AsString() + ")");
                FinishedRefreshingResults?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes results from list.
        /// </summary>
        /// <param name="queryResultsToRemove">The query results to remove.</param>
        public override void RemoveFromResults(SubjectAndQueryResults[] queryResultsToRemove)
        {
            try
            {
                for (var index = 0;
                    index < queryResultsToRemove.Length;
                    index++)
                {
                    var queryResults = queryResultsToRemove[index].QueryResults;

                    TraceSource.TraceEvent(
                        TraceEventType.Start, 0, "RemoveFromResults(" +
                        queryResultsToRemove.AsString() + ")");

                    var removed = 0u;
                    lock (m_lockObject)
                    {
                        foreach (var kvp in m_subjectToDestinationDictionary)
                        {
                            foreach (var destination in kvp.Value.ToArray())
                            {
                                foreach (var queryResult in queryResults)
                                {
                                    if (!destination.RoutingQueryResult.LeastNestedWrappedQueryResult.Equals(queryResult))
                                    {
                                        continue;
                                    }
                                    kvp.Value.Remove(destination);
                                    removed++;
                                }
                            }
                        }
                    }
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                        "RemoveFromResults: removed " + removed + " records in total.");
                    if (removed == 0)
                    {
                        return;
                    }
                }
            }
            finally
            {
                TraceSource.TraceEvent(TraceEventType.Stop, 0, "RemoveFromResults(" + queryResultsToRemove.AsString() + ")");
            }
        }

        /// <summary>
        /// Clears the queries.
        /// </summary>
        public override void Clear()
        {
            ClearResults();
            Stop();
        }

        private void ClearResults()
        {
            lock (m_lockObject)
            {
                m_subjectToDestinationDictionary.Clear();
            }
        }

        private void UpdateUi()
        {
            List<List<XyRoutingDestination>> results;
            lock (m_lockObject)
            {
                results = new List<List<XyRoutingDestination>>(m_subjectToDestinationDictionary.Count);
                // Using a copy of the subject queries is thread safe.
                foreach (var subject in SubjectCollection)
                {
                    results.Add(new List<XyRoutingDestination>(m_subjectToDestinationDictionary[(AddressedSubject)subject]));
                }
            }
            m_arrRefParentQueriesViewModel.ReduceTemplateAndDeleteImage(results);
        }
        public override void RefreshSubjects(SubjectCollection subjects)
        {
        }

        /// <summary>
        ///     Called when the IsBusy property is updated by the server, thus reflecting
        ///     whether the session of servers is busy loading the list.
        /// </summary>
        /// <param name="isSessionBusy">True if the session is loading new queries now.</param>
        public override void RefreshIsSessionBusy(bool isSessionBusy)
        {
            RefreshedIsSessionBusy?.Invoke(this, new BoolValueEventArgs(isSessionBusy));
        }

        /// <summary>
        ///     Occurs when is busy value was received from the server.
        /// </summary>
        public override event EventHandler<BoolValueEventArgs> RefreshedIsSessionBusy;

        private void UpdateResults(SubjectAndQueryResults subjectAndQueryResults)
        {
            if (subjectAndQueryResults.QueryResults == null)
            {
                return;
            }

            TraceSource.TraceEvent(
                TraceEventType.Start, 0, "RefreshInResults({0})", subjectAndQueryResults.QueryResults.AsString());

            if (subjectAndQueryResults.QueryResults.Length < 1)
            {
                return;
            }

            foreach (var result in subjectAndQueryResults.QueryResults)
            {
                foreach (var destination in m_subjectToDestinationDictionary[(AddressedSubject)subjectAndQueryResults.Subject]
                    .Where(destination =>
                        destination.RoutingQueryResult.LeastNestedWrappedQueryResult.Address.EqualsOrNests(
                            result.Address)))
                {
                    destination.RoutingQueryResult.UpdateWrappedQueryResult(result, true);
                }
            }
        }
    }
}
