using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// A query, on the routing query service, of the domains the subjects can be routed to; the
    /// user selects among them the results to route.
    /// </summary>
    public abstract class RoutableDomainsQueryViewModelBase : QueryViewModel<IRoutingQueryService>
    {
        protected RoutableDomainsQueryViewModelBase()
            : base(QueryServiceClientProvider.Instance.RoutableServiceClient)
        {
        }

        /// <summary>
        /// The subjects of the results shown.
        /// </summary>
        protected SubjectCollection SubjectCollection { get; set; }

        /// <summary>
        /// The results selected for routing.
        /// </summary>
        public abstract RoutingQueryResultViewModel[] SelectedResults { get; }

        /// <summary>
        /// Clears the results and stops the query.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Raised when the service says whether it is busy on the query.
        /// </summary>
        public abstract event EventHandler<BoolValueEventArgs> RefreshedIsSessionBusy;
    }
}
