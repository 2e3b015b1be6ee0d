using System;
using System.Collections.Generic;
using PRIRORA.Routing.Remote;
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

        // The router's own session on the manual routing service (the event modules of 196 route
        // through it).
        private readonly ManualRoutingServiceClient serviceClient = new ManualRoutingServiceClient();
        private const int SessionId = 1;
        private int lastOperationId;

        /// <summary>
        /// Starts (or restarts) the router's session on the manual routing service for the
        /// subjects; the routes made later are made for them.
        /// </summary>
        public void SetSubjects(SubjectCollection subjects)
        {
            PriroraAssert.Assert(subjects != null, "subjects is null");
            serviceClient.EnsureConnected(contextProvider.GetServiceClientContext(nameof(ManualRoutingViewModel)));
            serviceClient.AccessService(service => service.StartSession(subjects, SessionId));
        }

        /// <summary>
        /// Routes the subjects to the addresses they were last routed to. Nothing is sent before
        /// the subjects are set.
        /// </summary>
        public void MakeRoutesToMostRecentAddresses()
        {
            var operationId = System.Threading.Interlocked.Increment(ref lastOperationId);
            serviceClient.AccessService(service => service.MakeRoutesToMostRecentAddresses(operationId, SessionId));
        }
    }
}
