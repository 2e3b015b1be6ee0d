/*
 * Carries one routable and the routes that concern it as event data; assertions reject a null
 * routable, a null array or any null route.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public sealed class RoutesEventArgs<TRoutable> : EventArgs
        where TRoutable : class, IRoutable
    {
        private readonly TRoutable routable;

        private readonly Route[] routes;

        public RoutesEventArgs(TRoutable routable,
            Route[] routes)
        {
            PriroraAssert.Assert(routable != null,
                             "routable != null");
            PriroraAssert.Assert(routes != null &&
                             PriroraAssert.ForAll(routes,
                                              route => route != null),
                             "routes != null && PriroraAssert.ForAll(routes, route => route != null)");

            this.routable = routable;
            // The array is kept as passed, not copied, so later changes to it are visible to
            // handlers.
            this.routes = routes;
        }

        public TRoutable Routable => routable;

        public Route[] Routes => routes;
    }
}
