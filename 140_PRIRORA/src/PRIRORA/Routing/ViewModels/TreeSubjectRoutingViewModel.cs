using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels.ResultPicking;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// Routing of subjects whose routable domains are shown as a tree (196's routing view models):
    /// the query, the router, and the results the router routes, which the subclass's picker picks.
    /// </summary>
    public abstract class TreeSubjectRoutingViewModel : SubjectRoutingViewModel, ManualRoutingViewModel.IProvidesQueryResults
    {
        private readonly TreeRoutableDomainsQueryViewModel treeQuery;

        protected TreeSubjectRoutingViewModel(
            QueryResultsViewModel queryResults,
            IServiceClientContextProvider contextProvider,
            GroupingMode subjectsGroupingMode)
            : base(queryResults, contextProvider)
        {
            DomainGroupingMode = subjectsGroupingMode;
            AddChildren(RoutableDomainsQuery = treeQuery = new TreeRoutableDomainsQueryViewModel(queryResults),
                        Router = new ManualRoutingViewModel(this, contextProvider));
            RoutableDomainsQuery.RefreshedIsSessionBusy += RoutableDomainsQuery_RefreshedIsSessionBusy;
        }

        /// <summary>The subjects as they are now.</summary>
        public IEnumerable<Subject> Subjects => GetSubjects();

        /// <summary>Whether the view model can route: it has a subject.</summary>
        public virtual bool Enabled => Subjects.Any();

        /// <summary>Picks, from the results, the ones to route.</summary>
        public abstract IPicksQueryResults GetQueryResultsPicker();

        public event EventHandler FinishedRefreshingResults
        {
            add { treeQuery.FinishedRefreshingResults += value; }
            remove { treeQuery.FinishedRefreshingResults -= value; }
        }

        public IEnumerable<RoutingQueryResultViewModel> AllQueryResults => treeQuery.AllResults;

        public IEnumerable<RoutingQueryResultViewModel> SelectedQueryResults => SelectedResults;

        public IEnumerable<RoutingQueryResultViewModel> SelectedQueryResultsRange => SelectedResults;

        public IEnumerable<RoutingQueryResult> GetQueryResultsForRouting(bool exhaustive)
        {
            using (var picker = GetQueryResultsPicker())
            {
                return picker.PickResults(new PickResultsOptions { Exhaustive = exhaustive, Routable = true, SingleRouteOnly = false }).ToList();
            }
        }
    }
}
