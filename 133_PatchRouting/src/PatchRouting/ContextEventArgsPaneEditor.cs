/*
 * Works out which routes to remove and which to add for a batch of requested source-to-destination
 * routes, then applies them. ConnectDevice compares each request with the first route
 * RouteDatabase already holds for that destination. It queues the existing route for removal when
 * the request clears it or replaces it. When two requests in the batch name the same destination,
 * the later one wins. All removals are sent before the new routes, which go to the routing server
 * in a single call.
 */
namespace PatchRouting
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.IONet;

    using PRIRORA.RoutingEngine;

    using PRIRORA.Severity;

    /// <summary>
    /// Makes and unmakes patch routes.
    /// </summary>
    internal class ContextEventArgsPaneEditor
    {
        /// <summary>
        /// Logging support
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource(
            "PatchRoutingRouter",
            SourceLevels.Warning);

        /// <summary>
        /// Default routing behaviour.
        /// </summary>
        private static readonly RoutingBehaviour DefaultBehaviour = new RoutingBehaviour(
            FailurePolicy.ClientDisabledRoute,
            ReplaceMode.NotReplaceExisting,
            false);

        /// <summary>
        /// Makes routes.
        /// </summary>
        /// <param name="routeSpecifications">
        /// Collection of SourceAddresses and DestinationAddresses.
        /// </param>
        public void ConnectDevice(List<DatabaseAttributePaneEditor> routeSpecifications)
        {
            var routesToUnmake = new List<DatabaseAttributePaneEditor>();
            var routesToMake = new List<DatabaseAttributePaneEditor>();

            foreach (var f in routeSpecifications)
            {
                DestinationFilter filter = new DestinationFilter();
                filter.Route = f;
                // Only the first route found to or from the destination is considered; any further
                // routes there are neither compared nor unmade.
                var builtInRoute = RouteDatabase.Instance.GetRoutesToOrFrom(filter.Route.DestAddress).FirstOrDefault();

                // A fully masked source asks for the destination to be cleared, so with no
                // existing route there is nothing to do.
                if (builtInRoute == null && filter.Route.SourceAddress.IsFullyMasked)
                {
                    continue;
                }

                if (builtInRoute != null)
                {
                    // A clear request queues the existing route for unmaking and adds nothing to
                    // the make list.
                    if (filter.Route.SourceAddress.IsFullyMasked)
                    {
                        routesToUnmake.Add(
                            new DatabaseAttributePaneEditor(
                                builtInRoute.Source.Address,
                                builtInRoute.Destination.Address));
                        continue;
                    }

                    // The existing route already carries the requested source, so the request
                    // leaves both lists unchanged.
                    if (builtInRoute.UsesAddress(filter.Route.SourceAddress))
                    {
                        continue;
                    }

                    // A different source is wanted, so the old route is unmade before the new one
                    // is made.
                    routesToUnmake.Add(
                        new DatabaseAttributePaneEditor(
                            builtInRoute.Source.Address,
                            builtInRoute.Destination.Address));
                }

                // A clash only removes an earlier request in this batch. For example, with A to X
                // then B to X, A to X is dropped with a warning naming A, and B to X is kept.
                var existingClash = routesToMake.FirstOrDefault(filter.HasSameDestination);

                if (existingClash != null)
                {
                    routesToMake.Remove(existingClash);

                    Log.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "Not making route from {0} to {1} because it clashes with another new route.",
                        existingClash.SourceAddress,
                        existingClash.DestAddress);
                }

                routesToMake.Add(filter.Route);
            }

            // Unmaking comes first because DefaultBehaviour is built with
            // ReplaceMode.NotReplaceExisting, so the old routes are cleared rather than left for
            // the make call.
            UnmakeRoutes(routesToUnmake);
            MakeRoutes(routesToMake);
        }

        /// <summary>
        /// Issues one server call per route, using the source and destination of each entry.
        /// </summary>
        private static void UnmakeRoutes(List<DatabaseAttributePaneEditor> routeSpecifications)
        {
            foreach (var f in routeSpecifications)
            {
                Router.Instance.RoutingServer.UnmakeRoutes(
                    f.SourceAddress,
                    f.DestAddress);
            }
        }

        private static void MakeRoutes(List<DatabaseAttributePaneEditor> routeSpecifications)
        {
            // Sources and destinations go in as two sequences in the same list order, so each
            // route is paired by position; the server is called even when the list is empty.
            var makeMessage = new AddressedRoutesSpecifier(
                routeSpecifications.Select(x => x.SourceAddress),
                routeSpecifications.Select(x => x.DestAddress))
                              {
                                  Behaviour = DefaultBehaviour,
                                  ClientId = NetManager.Instance.LocalId
                              };

            Router.Instance.RoutingServer.MakeRoutes(makeMessage);
        }

        /// <summary>
        /// Holds the current request so that HasSameDestination can be passed as a predicate to
        /// FirstOrDefault.
        /// </summary>
        private sealed class DestinationFilter
        {
            public DatabaseAttributePaneEditor Route;
            internal bool HasSameDestination(DatabaseAttributePaneEditor other) => other.DestAddress.Equals(this.Route.DestAddress);
        }
    }
}
