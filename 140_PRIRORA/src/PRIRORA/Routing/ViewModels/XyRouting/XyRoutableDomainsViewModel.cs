using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    /// <summary>
    /// A routable domain of the XY routing grid, made from a routing query result: a branch
    /// holding the domains nested in it, or a leaf.
    /// </summary>
    public abstract class XyRoutableDomainsViewModel
    {
        /// <param name="routingQueryResult">The result this domain is made from.</param>
        /// <param name="fullRoutingQueryResult">The result holding all domains (branches make
        /// their nested domains from it).</param>
        protected XyRoutableDomainsViewModel(RoutingQueryResult routingQueryResult, RoutingQueryResult fullRoutingQueryResult)
        {
            RoutingQueryResult = routingQueryResult;
            Address = routingQueryResult.Address;
            DisplayName = routingQueryResult.DisplayName;
            ExtendedDisplayName = DisplayName;
        }

        public RoutingQueryResult RoutingQueryResult { get; protected set; }

        public Address Address { get; protected set; }

        public string DisplayName { get; protected set; }

        /// <summary>
        /// The name shown outside the domain's branch.
        /// </summary>
        public string ExtendedDisplayName { get; set; }

        public XyRoutableDomainsViewModel[] Nested { get; protected set; }

        public abstract XyRoutableDomainsViewModel DeepClone();
    }
}
