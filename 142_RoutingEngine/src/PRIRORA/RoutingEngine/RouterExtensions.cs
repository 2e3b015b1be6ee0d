/*
 * Extension methods on Router that move a route through its lifecycle: making, refinding, remaking
 * and unmaking it. The internal methods chain private helpers. FindRoute initialises a route
 * through TryInitialise and applies a FailurePolicy, two helpers add routes to or remove them from
 * the RouteDatabase singleton, and NotifyClientRegistry hands the route to a RoutingClientRegistry
 * handler. Steps run in order, and the first non-Ok result is returned at once, so the later
 * steps, client notification included, are skipped. A handler returning the default Result marks
 * the route Orphaned.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RoutingEngine
{
    public static class RouterExtensions
    {
        ///////////////////////////////////////////////////////////////////////////
        // deleting route
        ///////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// deactivate and remove from database
        /// notify client
        /// </summary>
        internal static Result UnmakeRoute(this Router router, Route route, String reason)
        {
            PriroraAssert.Assert(route != null);
            // Routes whose ClientID matches the local network id are logged as unmade; routes of
            // any other client are logged as shadow routes.
            String message = route.ClientID == NetManager.Instance.LocalId ? "Unmaking route {0}" : "Unregistering shadow route {0}";
            message += " due to " + reason;
            router.Trace.TraceEvent(TraceEventType.Information, 0, message, route.ToDecoratedString());
            // The same message is traced a second time, at Critical level in development mode and
            // at Error level otherwise.
            router.Trace.TraceEvent(ProcessUtil.IsInDevelopmentMode ? TraceEventType.Critical : TraceEventType.Error, 0, message, route.ToDecoratedString());
            // If deactivation or removal fails, the client registry is never told that the route
            // was unmade.
            Result result = router.DeactivateRouteAndRemoveFromDatabase(route);
            if (result != Result.Ok)
            {
                return result;
            }
            return router.NotifyClientRegistry(route, RoutingClientRegistry.HandleRouteUnmade);
        }
        ///////////////////////////////////////////////////////////////////////////
        // remaking route
        ///////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// rebuild route
        /// deactivate and remove original from database
        /// find and add rebuilt route
        /// </summary>
        internal static Result RemakeRoute(this Router router, Route route)
        {
            PriroraAssert.Assert(route != null);
            // The rebuilt route is created from the original's client, endpoint addresses, signal
            // and layer, so any difference comes from how Route.Create resolves them against the
            // router now.
            Route rebuilt = Route.Create(route.ClientID, route.Source.Address, route.Destination.Address, route.RoutedSignal, route.Layer, router);
            // When both endpoints match, the original stays stored and active, and nothing is
            // removed, added or notified.
            if (rebuilt.Source.Equals(route.Source) && rebuilt.Destination.Equals(route.Destination))
            {
                router.Trace.TraceEvent(TraceEventType.Verbose, 0, "RemakeRoute {0}: rebuilt route is identical to original", route.ToDecoratedString());
                return Result.Ok;
            }
            {
                // The original is removed before the rebuilt route is initialised. If a later step
                // fails, the original stays removed and the rebuilt route is not stored.
                Result result = router.DeactivateRouteAndRemoveFromDatabase(route);
                if (result != Result.Ok)
                {
                    return result;
                }
            }
            // find source and/or destination
            {
                Result result;
                // Abort is used, so a failed initialisation ends the remake with TryInitialise's
                // result and nothing is added.
                if (!router.FindRoute(rebuilt, FailurePolicy.Abort, out result))
                {
                    return result;
                }
            }
            {
                Result result = router.AddRouteToDatabase(rebuilt);
                if (result != Result.Ok)
                {
                    return result;
                }
            }
            // The rebuilt route, now the stored one, is passed, so an orphaned ownership mark
            // lands on it.
            return router.NotifyClientRegistry(rebuilt, RoutingClientRegistry.HandleRouteAdjusted);
        }
        ///////////////////////////////////////////////////////////////////////////
        // receiving to new client
        ///////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Refindroute from dest
        /// add to database
        /// </summary>
        internal static Result MakeRoute(this Router router, Route route, FailurePolicy failurePolicy)
        {
            PriroraAssert.Assert(route != null);
            Result result;
            // Under PersistData a failed initialisation still returns true, so the route is stored
            // uninitialised and the failing result is dropped.
            if (!router.FindRoute(route, failurePolicy, out result))
            {
                return result;
            }
            {
                Result addResult = router.AddRouteToDatabase(route);
                if (addResult != Result.Ok)
                {
                    return addResult;
                }
            }
            // Only the first notification's result is returned. The initialised notification below runs
            // only for routes that are not Inactive, and its result is discarded.
            Result notifyResult = router.NotifyClientRegistry(route, RoutingClientRegistry.HandleRouteMade);
            // A route that was persisted after a failed initialisation and is still Uninitialised
            // gets only the made notification.
            if (route.ActivityStatus != Route.Activity.Uninitialised)
            {
                router.NotifyClientRegistry(route, RoutingClientRegistry.HandleRouteInitialised);
            }
            return notifyResult;
        }

        /// <summary>
        /// Refindroute from dest
        /// </summary>
        internal static Result RefindRoute(this Router router, Route route)
        {
            PriroraAssert.Assert(route != null);
            // Unlike MakeRoute, the database is not touched: the route is only initialised again,
            // and the registry is told only on success.
            Result result = route.TryInitialise(router);
            if (result != Result.Ok)
            {
                return result;
            }
            return router.NotifyClientRegistry(route, RoutingClientRegistry.HandleRouteInitialised);
        }

        /// <summary>
        /// Refindroute from dest
        /// </summary>
        private static bool FindRoute(this Router router, Route route, FailurePolicy failurePolicy, out Result result)
        {
            result = route.TryInitialise(router);
            if (result == Result.Ok)
            {
                return true;
            }
            // The policy matters only when initialisation fails. Abort stops the caller,
            // PersistData lets it go on storing the route, and any other value throws.
            switch (failurePolicy)
            {
                case FailurePolicy.Abort:
                    router.Trace.TraceEvent(TraceEventType.Warning, 0, "Aborting route.");
                    return false;
                case FailurePolicy.PersistData:
                    router.Trace.TraceEvent(TraceEventType.Information, 0, "Persisting uninitialised route.");
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("failurePolicy");
            }
        }

        private static Result AddRouteToDatabase(this Router router, Route route)
        {
            // On failure the error is traced, the registry's failure handler is called, and the
            // result is passed back so that the caller stops before notifying.
            Result result = RouteDatabase.Instance.Add(route, NetManager.Instance);
            if (result != Result.Ok)
            {
                router.Trace.TraceEvent(TraceEventType.Error, 0, "AddRouteToDatabase {0}: failed to add to database: {1}", route.ToDecoratedString(), result.ToDescription());
                RoutingClientRegistry.HandleMakeRouteFailed(route, result);
            }
            return result;
        }

        private static Result DeactivateRouteAndRemoveFromDatabase(this Router router, Route route)
        {
            // The deactivation result is ignored, so removal from the database goes ahead even if
            // deactivation did not succeed.
            route.TryDeactivate(router);
            Result result = RouteDatabase.Instance.Remove(route, NetManager.Instance);
            if (result != Result.Ok)
            {
                router.Trace.TraceEvent(TraceEventType.Error, 0, "DeactivateRouteAndRemoveFromDatabase {0}: failed to remove from database: {1}", route.ToDecoratedString(), result.ToDescription());
                return result;
            }
            return Result.Ok;
        }

        /// <summary>
        /// Passes the route in its current state to the client registry
        /// </summary>
        private static Result NotifyClientRegistry(this Router router, Route route, Func<Route, Result> notify)
        {
            Result result = notify(route);
            // The handler's default Result is taken to mean that the route's client is unknown to
            // the registry; the route is marked Orphaned, and that default value is still returned
            // to the caller.
            if (result == default(Result))
            {
                Route.Ownership ownership = Route.Ownership.Orphaned;
                router.Trace.TraceEvent(TraceEventType.Verbose, 0, "Route belongs to an unknown client; changing route ownership status to " + ownership + ".");
                route.OwnershipStatus = ownership;
            }
            return result;
        }
    }
}
