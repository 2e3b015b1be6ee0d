/*
 * Gathers the routes from one run of RouteUnmadeUpdate wrappers and passes them to the handler in
 * one HandleRoutesUnmade call.
 */
using System;
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using Route = PRIRORA.RoutingEngine.Route;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// An updates processor that handles routes unmade on the RoutingServer.
    /// </summary>
    internal sealed class RouteUnmadeUpdatesProcessor : RoutingServerUpdatesProcessor
    {
        public RouteUnmadeUpdatesProcessor()
        {
        }

        public override bool CanProcess(Type updateType)
        {
            // Exact type check, matching how the maintainer groups runs by runtime type.
            return updateType == typeof (RouteUnmadeUpdate);
        }

        protected override bool ProcessUpdates(IEnumerable<object> updates, IHandlesRoutingServerUpdates updatesHandler)
        {
            List<Route> routes = new List<Route>();
            foreach (object baseUpdate in updates)
            {
                RouteUnmadeUpdate routingServerUpdate = baseUpdate as RouteUnmadeUpdate;
                if (routingServerUpdate != null)
                {
                    routes.Add(routingServerUpdate.Route);
                }
            }

            updatesHandler.HandleRoutesUnmade(routes);
            // Returning false leaves the maintainer's stop flag unchanged. As a routing server
            // processor, it still runs after that flag is set.
            return false;
        }

        /// <summary>
        /// Wrapper that gives route unmade events their own runtime type in the shared routing
        /// server batch, distinct from RouteMadeUpdate, which holds the same kind of Route.
        /// </summary>
        public class RouteUnmadeUpdate
        {
            public RouteUnmadeUpdate(Route routeUnmadeEventArgData)
            {
                this.Route = routeUnmadeEventArgData;
            }

            public Route Route { get; private set; }
        }
    }
}
