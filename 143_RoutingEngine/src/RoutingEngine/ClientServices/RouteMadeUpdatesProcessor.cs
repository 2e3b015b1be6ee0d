/*
 * Gathers the routes from one run of RouteMadeUpdate wrappers and passes them to the handler in
 * one HandleRoutesMade call.
 */
using System;
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using Route = PRIRORA.RoutingEngine.Route;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// An updates processor that handles routes made on the RoutingServer.
    /// </summary>
    internal sealed class RouteMadeUpdatesProcessor : RoutingServerUpdatesProcessor
    {
        public RouteMadeUpdatesProcessor()
        {
        }

        public override bool CanProcess(Type updateType)
        {
            // Exact type check, matching how the maintainer groups runs by runtime type.
            return updateType == typeof (RouteMadeUpdate);
        }

        protected override bool ProcessUpdates(IEnumerable<object> updates,
            IHandlesRoutingServerUpdates updatesHandler)
        {
            List<Route> pathRoutes = new List<Route>();
            foreach (object baseUpdate in updates)
            {
                RouteMadeUpdate routingServerUpdate = baseUpdate as RouteMadeUpdate;
                if (routingServerUpdate != null)
                {
                    pathRoutes.Add(routingServerUpdate.Route);
                }
            }

            updatesHandler.HandleRoutesMade(pathRoutes);
            // Returning false leaves the maintainer's stop flag unchanged. As a routing server
            // processor, it still runs after that flag is set.
            return false;
        }

        /// <summary>
        /// Wrapper that gives route made events their own runtime type in the shared routing server
        /// batch, distinct from RouteUnmadeUpdate, which holds the same kind of Route.
        /// </summary>
        public class RouteMadeUpdate
        {
            public RouteMadeUpdate(Route makeRouteEventArgData)
            {
                this.Route = makeRouteEventArgData;
            }

            public Route Route { get; private set; }
        }
    }
}
