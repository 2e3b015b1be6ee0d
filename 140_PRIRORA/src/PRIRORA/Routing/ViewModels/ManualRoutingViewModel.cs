using System;
using System.Collections.Generic;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// Routes, by hand, the query results that its owner provides.
    /// </summary>
    public class ManualRoutingViewModel : ViewModel
    {
        /// <summary>
        /// What a routing view model offers the router: the results, those selected, and the ones
        /// to route.
        /// </summary>
        public interface IProvidesQueryResults
        {
            event EventHandler FinishedRefreshingResults;

            IEnumerable<RoutingQueryResultViewModel> AllQueryResults { get; }

            IEnumerable<RoutingQueryResultViewModel> SelectedQueryResults { get; }

            IEnumerable<RoutingQueryResultViewModel> SelectedQueryResultsRange { get; }

            IEnumerable<RoutingQueryResult> GetQueryResultsForRouting(bool exhaustive);
        }

        private readonly IProvidesQueryResults queryResultsProvider;
        private readonly IServiceClientContextProvider contextProvider;

        public ManualRoutingViewModel(IProvidesQueryResults queryResultsProvider, IServiceClientContextProvider contextProvider)
        {
            PriroraAssert.Assert(queryResultsProvider != null, "queryResultsProvider is null");
            PriroraAssert.Assert(contextProvider != null, "contextProvider is null");
            this.queryResultsProvider = queryResultsProvider;
            this.contextProvider = contextProvider;
        }
    }
}
