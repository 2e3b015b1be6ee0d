/*
 * Carries the route passed to AddedRoute and RemovedRoute listeners, and each read of Route
 * returns DeepClone of the stored route.
 */
using System;

namespace PRIRORA.RoutingEngine
{
    public class RouteEventArgs : EventArgs
    {
        private readonly Route route;

        public RouteEventArgs(Route theRoute)
        {
            route = theRoute;
        }

        public Route Route => (Route) route.DeepClone();
    }
}
