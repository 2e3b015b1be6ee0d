using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// The query of the domains the subjects can be routed to, for a routing view model that shows
    /// its results as a tree (<see cref="TreeSubjectRoutingViewModel"/>): each subject's results go
    /// to the results view, one list per subject.
    /// </summary>
    public class TreeRoutableDomainsQueryViewModel : RoutableDomainsQueryViewModelBase
    {
        private readonly QueryResultsViewModel queryResults;
        private readonly object syncRoot = new object();
        private Dictionary<Subject, ObservableCollection<RoutingQueryResultViewModel>> subjectToQueryResults =
            new Dictionary<Subject, ObservableCollection<RoutingQueryResultViewModel>>();

        public TreeRoutableDomainsQueryViewModel(QueryResultsViewModel queryResults)
        {
            PriroraAssert.Assert(queryResults != null, "queryResults is null");
            this.queryResults = queryResults;
        }

        public override event EventHandler<BoolValueEventArgs> RefreshedIsSessionBusy;

        /// <summary>Raised once new results are shown.</summary>
        public event EventHandler FinishedRefreshingResults;

        /// <summary>Every result shown, of every subject.</summary>
        public RoutingQueryResultViewModel[] AllResults
        {
            get
            {
                lock (syncRoot)
                {
                    return subjectToQueryResults.Values.SelectMany(results => results).ToArray();
                }
            }
        }

        public override RoutingQueryResultViewModel[] SelectedResults
        {
            get { return AllResults.Where(result => result.IsSelected).ToArray(); }
        }

        public override void BuildResults(SubjectCollection subjects, SubjectAndQueryResults[] subjectAndQueryResults)
        {
            lock (syncRoot)
            {
                SubjectCollection = subjects;
                subjectToQueryResults = (subjectAndQueryResults ?? new SubjectAndQueryResults[0]).ToDictionary(
                    item => item.Subject,
                    item => new ObservableCollection<RoutingQueryResultViewModel>(item.QueryResults.BuildViewModels()));
            }
            ShowResults(true);
        }

        public override void RefreshInResults(SubjectAndQueryResults[] refreshedResults)
        {
            lock (syncRoot)
            {
                // A refresh only changes the subjects already shown; a new subject comes with a rebuild.
                foreach (var bucket in refreshedResults)
                {
                    if (!subjectToQueryResults.TryGetValue(bucket.Subject, out var results))
                        continue;
                    foreach (var domain in bucket.QueryResults)
                    {
                        var mostNested = domain.GetMostNestedFromLinearTree();
                        if (mostNested != null)
                            results.RefreshOrAddDomain(domain, mostNested);
                    }
                }
            }
            ShowResults(false);
        }

        public override void RemoveFromResults(SubjectAndQueryResults[] removedResults)
        {
            lock (syncRoot)
            {
                foreach (var bucket in removedResults)
                {
                    if (subjectToQueryResults.TryGetValue(bucket.Subject, out var results))
                        results.RemoveDomains(bucket.QueryResults);
                }
            }
            ShowResults(false);
        }

        public override void RefreshSubjects(SubjectCollection subjects)
        {
            SubjectCollection = subjects;
        }

        public override void RefreshIsSessionBusy(bool isSessionBusy)
        {
            RefreshedIsSessionBusy?.Invoke(this, new BoolValueEventArgs(isSessionBusy));
        }

        public override void Clear()
        {
            lock (syncRoot)
            {
                subjectToQueryResults = new Dictionary<Subject, ObservableCollection<RoutingQueryResultViewModel>>();
                SubjectCollection = null;
            }
            queryResults.ProcessComponentAndDeleteImage();
            Stop();
        }

        /// <summary>Hands the results, one list per subject, to the results view and selects again what was selected.</summary>
        private void ShowResults(bool resultsChanged)
        {
            List<List<RoutingQueryResultViewModel>> lists;
            lock (syncRoot)
            {
                lists = subjectToQueryResults.Values.Select(results => results.ToList()).ToList();
            }
            if (resultsChanged)
                queryResults.ProcessComponentAndDeleteImage();
            queryResults.ReduceTemplateAndDeleteImage(lists);
            queryResults.ExtractDockingPaneAndDeleteImage(resultsChanged);
            FinishedRefreshingResults?.Invoke(this, EventArgs.Empty);
        }
    }
}
