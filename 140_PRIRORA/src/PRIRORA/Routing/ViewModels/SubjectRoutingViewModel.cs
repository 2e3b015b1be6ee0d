using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// Routing of a subject (or several): the query of the domains the subjects can be routed to,
    /// its results as the menu shows them, and the router that routes the selected ones.
    /// </summary>
    public abstract class SubjectRoutingViewModel : ViewModel
    {
        private static readonly RoutingQueryResultViewModel[] NoResults = new RoutingQueryResultViewModel[0];
        private GroupingMode domainGroupingMode;
        private bool isSessionBusy;

        protected SubjectRoutingViewModel(QueryResultsViewModel queryResults, IServiceClientContextProvider contextProvider)
        {
            PriroraAssert.Assert(queryResults != null, "queryResults is null");
            PriroraAssert.Assert(contextProvider != null, "contextProvider is null");
            QueryResults = queryResults;
            AddChildren(queryResults);
        }

        /// <summary>
        /// The results as the menu shows them.
        /// </summary>
        public QueryResultsViewModel QueryResults { get; }

        /// <summary>
        /// The query of the domains the subjects can be routed to.
        /// </summary>
        public RoutableDomainsQueryViewModelBase RoutableDomainsQuery { get; protected set; }

        /// <summary>
        /// Routes the results selected.
        /// </summary>
        public ManualRoutingViewModel Router { get; protected set; }

        /// <summary>
        /// How the subjects are grouped in the queries.
        /// </summary>
        public GroupingMode DomainGroupingMode
        {
            get { return domainGroupingMode; }
            set
            {
                if (domainGroupingMode == value)
                {
                    return;
                }
                domainGroupingMode = value;
                OnPropertyChanged(nameof(DomainGroupingMode));
            }
        }

        /// <summary>
        /// Whether the service is still working out the routable domains.
        /// </summary>
        public bool IsSessionBusy
        {
            get { return isSessionBusy; }
            private set
            {
                if (isSessionBusy == value)
                {
                    return;
                }
                isSessionBusy = value;
                OnPropertyChanged(nameof(IsSessionBusy));
            }
        }

        /// <summary>
        /// The results selected for routing; none before the query has results.
        /// </summary>
        public IEnumerable<RoutingQueryResultViewModel> SelectedResults
        {
            get { return RoutableDomainsQuery?.SelectedResults ?? NoResults; }
        }

        /// <summary>
        /// The subjects to query for.
        /// </summary>
        protected abstract SubjectCollection GetSubjects();

        /// <summary>
        /// Runs the query again, for the subjects as they are now.
        /// </summary>
        public void ReRunQueries()
        {
            RoutableDomainsQuery.Run(GetSubjects());
        }

        protected void RoutableDomainsQuery_RefreshedIsSessionBusy(object sender, BoolValueEventArgs e)
        {
            IsSessionBusy = e.BoolValue;
        }
    }
}
