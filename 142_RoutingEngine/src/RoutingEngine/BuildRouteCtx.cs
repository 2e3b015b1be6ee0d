/*
 * Turns one route request into build results. The constructor validates the requested sources and
 * destinations for the client, and Results pairs them by position and builds one outcome per pair.
 * Each outcome is a Result with a route or null, covering invalid pairs, same-client duplicates,
 * signal mismatches, replacement decisions and plain success. The work runs lazily during
 * enumeration, so Results must be consumed before Dispose, which empties Results and clears the
 * router and the validated sets that BuildRoute reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal class BuildRouteCtx : DisposableObject
    {
        private readonly AddressedRoutesSpecifier m_routeInfo;
        private readonly SignalCompatibilityChecker m_linkBuilder;
        private bool m_disposed;
        private Router m_router;
        private ValidatedSources m_validatedSources;
        private ValidatedDestinations m_validatedDestinations;

        public BuildRouteCtx(Router router, AddressedRoutesSpecifier routeInfo)
        {
            PriroraAssert.Assert(router != null);
            PriroraAssert.Assert(routeInfo != null);

            Router = router;
            m_routeInfo = routeInfo;
            m_linkBuilder = new SignalCompatibilityChecker(Router);

            HostID hostId = m_routeInfo.ClientId;
            // Each validator is needed only while its validated set is built, and it is disposed
            // right after.
            using(var sourceInit = new SourceValidator(router, hostId))
                ValidatedSources = new ValidatedSources(sourceInit, routeInfo.Sources);

            using(var destinationInit = new DestinationValidator(router, hostId))
                ValidatedDestinations = new ValidatedDestinations(destinationInit, routeInfo.Destinations);
        }

        public Router Router
        {
            get { return m_router; }
            private set { m_router = value; }
        }

        public ValidatedSources ValidatedSources
        {
            get { return m_validatedSources; }
            private set { m_validatedSources = value; }
        }

        public ValidatedDestinations ValidatedDestinations
        {
            get { return m_validatedDestinations; }
            private set { m_validatedDestinations = value; }
        }

        public IEnumerable<Tuple<Result, Route>> Results
        {
            get
            {
                if(m_disposed)
                    return Enumerable.Empty<Tuple<Result, Route>>();

                // Select is deferred: routes are built, and the database is queried, each time the
                // sequence is enumerated, not when this property is read.
                return ValidatedRoute.PairByPosition(ValidatedSources, ValidatedDestinations).Select(BuildRoute);
            }
        }
        
        private Tuple<Result, Route> BuildRoute([NotNull] ValidatedRoute res)
        {
            PriroraAssert.Assert(res != null);
            // The Start and Stop events bracket every exit, early returns included, through the
            // finally block.
            Router.Trace.TraceEvent(TraceEventType.Start, 0, string.Format("BuildRoute({0})", res));
            try
            {
                // A pair whose ExitXmlFileAndDeleteImage is false yields InvalidRoute with no
                // route.
                if(!res.ExitXmlFileAndDeleteImage)
                    return Tuple.Create(Result.InvalidRoute, default(Route));

                Address source = res.Source.Address;
                Address dest = res.Dest.Address;

                // An existing route between the same addresses stops the build only when it
                // belongs to this client, and then that existing route is returned with
                // DuplicateRoute. A route held by another client lets the build go on.
                Route extRoute = RouteDatabase.Instance.GetRoute(source, dest);
                if(extRoute != null)
                {
                    HostID extClientId = extRoute.ClientID;
                    if(extClientId == m_routeInfo.ClientId)
                    {
                        Router.Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("BuildRoute: route from {0} to {1} (client: {2}) already exists.", source, dest, extClientId));
                        return Tuple.Create(Result.DuplicateRoute, extRoute);
                    }
                }

                Signals linkSignals;
                // Any result other than Ok from the signal check is passed back unchanged, with no
                // route.
                Result linkResult = m_linkBuilder.CheckSignalCompatibility(res, out linkSignals);
                if(linkResult != Result.Ok)
                    return Tuple.Create(linkResult, default(Route));

                // The new route takes the client and layer from the request and the signals found
                // compatible above.
                Route route = Route.Create(m_routeInfo.ClientId,
                                            source,
                                            dest,
                                            linkSignals,
                                            m_routeInfo.Layer,
                                            Router);

                // When this flag is set, the behaviour decides between ReplacesExistingRoute and
                // DstAlreadyTaken; otherwise the result is plain Ok.
                if(res.DestReplacesExistingRoute)
                {
                    // No behaviour given means the default one, as the routing server reads it.
                    Result result = (m_routeInfo.Behaviour ?? RoutingBehaviour.DefaultBehaviour).ShouldReplace(route) ? Result.ReplacesExistingRoute : Result.DstAlreadyTaken;
                    Router.Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("BuildRoute route: {0}, replace: {1}, result: {2}", route, m_routeInfo.Behaviour?.ReplaceMode, result));
                    return Tuple.Create(result, route);
                }

                const Result ret = Result.Ok;
                Router.Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("BuildRoute route: {0}, replace: {1}, result: {2}", route, m_routeInfo.Behaviour?.ReplaceMode, ret));
                return Tuple.Create(ret, route);
            }
            finally
            {
                Router.Trace.TraceEvent(TraceEventType.Stop, 0, string.Format("BuildRoute({0})", res));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Set first, so Results returns an empty sequence from now on even if the cleanup
                // below throws.
                m_disposed = true;

                // Managed members are released only when canDisposeManagedResources is true, and
                // base.Dispose runs in the finally either way.
                if(canDisposeManagedResources)
                {
                    m_linkBuilder.Dispose();

                    Router = null;
                    ValidatedSources = null;
                    ValidatedDestinations = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
