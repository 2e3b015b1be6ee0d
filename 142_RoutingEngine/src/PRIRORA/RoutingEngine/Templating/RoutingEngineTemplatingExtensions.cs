/*
 * Turns the routes inside one domain into route specifiers rebased onto another domain, one
 * specifier per layer. Routes come from the route database and can be narrowed to one client, then
 * each layer's group goes through a Templater whose parallel source and destination lists become
 * the specifier's addresses.
 */
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RoutingEngine.Templating
{
    public static class RoutingEngineTemplatingExtensions
    {
        public static AddressedRoutesSpecifier[] SpecifyTemplatedRoutes(this Router router, HostID routingClientId, Address originalDomain, Address targetDomain, RoutingBehaviour routingBehaviour = null, HostID? clientFilter = null) {
            Route[] routes = RouteDatabase.Instance.GetRoutesWithinDomain(originalDomain, default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle));
            if (clientFilter.HasValue) {
                routes = routes.OfClient(clientFilter.Value);
            }

            // An empty route set yields an empty array, while a layer whose routes all fail
            // templating still yields a specifier, with empty address arrays.
            return routes
                .GroupBy(route => route.Layer)
                .Select(group => {
                    using (var templater = new Templater(router, originalDomain, targetDomain, group)) {
                        return new AddressedRoutesSpecifier(templater.Sources, templater.Dests) {
                            ClientId = routingClientId,
                            Layer = group.Key,
                            Behaviour = routingBehaviour ?? RoutingBehaviour.DefaultBehaviour
                        };
                    }
                })
                .ToArray();
        }
    }
}
