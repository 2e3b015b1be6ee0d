/*
 * Coordinates making, remaking and unmaking routes, holding a single lock for each batch and
 * raising RouteMade and RouteUnmade with deep-cloned routes. MakeRoutes and MakeEquivalentRoutes
 * both end in CommonMakeRoutes. That method brackets the batch with the imported routing
 * inhibitors' prepare and cleanup hooks, sorts the candidates produced by BuildRouteCtx, and sends
 * each accepted route through TransferRoute, where an inhibitor can veto it before the router
 * makes it. Every unmake and drop entry point passes a route-selecting callback to
 * CommonUnmakeRoutes, which runs it inside the lock. The Router property must be assigned before
 * these methods run, because they use the router directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using RoutingEngine;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.Templating;
using PRIRORA.UtilsLib;


namespace PRIRORA.RoutingEngine
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public sealed partial class RoutingServer
    {
        /// <summary>
        /// Subscriptions use a lock-free retry loop. The loop builds a new invocation list from a
        /// snapshot and installs it only if the field still holds that snapshot, so concurrent add
        /// or remove calls cannot lose a handler.
        /// </summary>
        public event EventHandler<RouteEventArgs> RouteMade
        {
            add
            {
                var oldValue = _routeMade;
                EventHandler<RouteEventArgs> newValue, currentValue;
                do
                {
                    currentValue = oldValue;
                    newValue = (EventHandler<RouteEventArgs>)Delegate.Combine(currentValue, value);
                    // CompareExchange returns the field's value before the swap. If that differs
                    // from currentValue, another thread changed the list first, and the loop
                    // retries with that newer value as its base.
                    oldValue = Interlocked.CompareExchange(ref _routeMade, newValue, currentValue);
                } while (!ReferenceEquals(oldValue, currentValue));
            }
            remove
            {
                var oldValue = _routeMade;
                EventHandler<RouteEventArgs> newValue, currentValue;
                do
                {
                    currentValue = oldValue;
                    newValue = (EventHandler<RouteEventArgs>)Delegate.Remove(currentValue, value);
                    oldValue = Interlocked.CompareExchange(ref _routeMade, newValue, currentValue);
                } while (!ReferenceEquals(oldValue, currentValue));
            }
        }
        /// <summary>
        /// The null-conditional reads the field once, so raising the event with no subscribers does
        /// nothing, and an unsubscribe racing with the call cannot cause a null dereference.
        /// </summary>
        private void OnRouteMade(RouteEventArgs e) =>
            _routeMade?.Invoke(this, e);

        /// <summary>
        /// Uses the same compare-exchange subscription loop as RouteMade, applied to the unmake
        /// notifications.
        /// </summary>
        public event EventHandler<RouteEventArgs> RouteUnmade
        {
            add
            {
                var oldValue = _routeUnmade;
                EventHandler<RouteEventArgs> newValue, currentValue;
                do
                {
                    currentValue = oldValue;
                    newValue = (EventHandler<RouteEventArgs>)Delegate.Combine(currentValue, value);
                    oldValue = Interlocked.CompareExchange(ref _routeUnmade, newValue, currentValue);
                } while (!ReferenceEquals(oldValue, currentValue));
            }
            remove
            {
                var oldValue = _routeUnmade;
                EventHandler<RouteEventArgs> newValue, currentValue;
                do
                {
                    currentValue = oldValue;
                    newValue = (EventHandler<RouteEventArgs>)Delegate.Remove(currentValue, value);
                    oldValue = Interlocked.CompareExchange(ref _routeUnmade, newValue, currentValue);
                } while (!ReferenceEquals(oldValue, currentValue));
            }
        }
        private void OnRouteUnmade(RouteEventArgs e) =>
            _routeUnmade?.Invoke(this, e);

        /// <summary>
        /// Serialises route making, shadow recording, remaking, reapplying and unmaking. Monitor
        /// locks are re-entrant, so a nested call on the same thread (such as DropRoutes from
        /// RecordShadowRoute) does not block.
        /// </summary>
        private readonly object _routesLock = new object();
        /// <summary>
        /// Holds the managed thread ids of threads inside CommonMakeRoutes' locked section. It is
        /// changed only while _routesLock is held.
        /// </summary>
        private readonly List<int> _threadsMakingRoutes = new List<int>();

        private EventHandler<RouteEventArgs> _routeMade;
        private EventHandler<RouteEventArgs> _routeUnmade;
        /// <summary>
        /// Routing inhibitors receive HandlePrepare and HandleCleanup around each make batch, and
        /// each one can veto an individual route in TransferRoute.
        /// </summary>
        private readonly IInhibitsRouting[] _routegenerators;
        /// <summary>
        /// Unrouting inhibitors are consulted only when CommonUnmakeRoutes is asked to unmake;
        /// drops skip them.
        /// </summary>
        private readonly IInhibitsUnrouting[] _unroutegenerators;

        /// <summary>
        /// The constructor does not set this field; it is assigned through the Router property.
        /// </summary>
        private Router _router;
        private NetManager Network => NetManager.Instance;

        /// <summary>
        /// Shared creation policy means the composition container builds one instance and injects
        /// every exported inhibitor. ToArray fixes the set and order of inhibitors that later loops
        /// walk through.
        /// </summary>
        [ImportingConstructor]
        private RoutingServer([ImportMany] IEnumerable<IInhibitsRouting> routegenerators,
                              [ImportMany] IEnumerable<IInhibitsUnrouting> unroutegenerators)
        {
            _routegenerators = routegenerators.ToArray();
            _unroutegenerators = unroutegenerators.ToArray();
        }
        
        internal Router Router
        {
            get => _router;
            set => _router = value;
        }

        /// <summary>
        /// True only while the calling thread is between registration and the finally block in
        /// CommonMakeRoutes, for example in code reached from BuildRouteCtx or MakeRoute on that
        /// thread.
        /// </summary>
        public bool IsOnRouteMakingThread =>
            _threadsMakingRoutes.Contains(Thread.CurrentThread.ManagedThreadId);
        
        /// <summary>
        /// A validation failure returns a one-element array holding that result and makes no
        /// routes. Otherwise the array holds one entry per rejected candidate and one per attempted
        /// transfer.
        /// </summary>
        public Result[] MakeRoutes(AddressedRoutesSpecifier routesSpecifier)
        {
            PriroraAssert.Assert(routesSpecifier != null);

            var globValidity = routesSpecifier.ValidateInContext();
            if (globValidity != Result.Ok)
                return new[] { globValidity };

            return CommonMakeRoutes(routesSpecifier);
        }

        public Result[] MakeEquivalentRoutes(Address originalDomain, Address targetDomain,
                                             HostID clientId = default(HostID))
        {
            // Both domains must be addressable, not fully masked, and the check below requires
            // them to be qualified to the same level.
            PriroraAssert.Assert(!originalDomain.IsFullyMasked);
            PriroraAssert.Assert(!targetDomain.IsFullyMasked);
            
            if (originalDomain.QualifiedTo != targetDomain.QualifiedTo)
                throw new ArgumentException("Original and target domain addresses are incompatible");

            HostID whomToMakeRoutesFor;
            // Given a client id, routes are made for that client only if it has a registered
            // domain. Without one, the local host is the client.
            if (clientId.IsSet)
            {
                if (Network.Domains.GetDomain(new Address(clientId)) is null)
                    return new Result[1]; // Evaluates to Result.UnknownClient

                whomToMakeRoutesFor = clientId;
            }
            else
            {
                whomToMakeRoutesFor = Network.LocalId;
            }

            // Each templated specifier goes through CommonMakeRoutes separately, so the prepare
            // and cleanup hooks and the lock run once per specifier. Results are concatenated in
            // specifier order.
            IEnumerable<AddressedRoutesSpecifier> newRouteRequests =
                Router.SpecifyTemplatedRoutes(whomToMakeRoutesFor, originalDomain, targetDomain);
            return newRouteRequests.SelectMany(CommonMakeRoutes).ToArray();
        }

        /// <summary>
        /// Only the first source and first destination of the specifier are used. If the
        /// destination is over capacity, one existing route there is dropped to make room. The new
        /// route is then stored and RouteMade is raised. replacedRoute is set only when that drop
        /// returned Ok or UnknownClient.
        /// </summary>
        public Result RecordShadowRoute(AddressedRoutesSpecifier routesSpecifier, Signals signalType,
                                        out Route replacedRoute)
        {
            replacedRoute = null;
            var retVal = Result.InvalidRoute;

            Route shadowRoute;
            var source = routesSpecifier.Sources[0];
            var destination = routesSpecifier.Destinations[0];

            var destinationDomain = Network.Domains.GetDomain(destination);
            var domainAddress = new Address(destination.HostID);
            var clientAddress = new Address(routesSpecifier.ClientId);
            // Uses the first permission of this client that covers the destination's host. If none
            // exists, it falls back to a DomainOwner permission at normal priority and default
            // control.
            var thePermission = Network.Permissions.Permissions
                .ApplyingTo(clientAddress).TargetingDomainsWithin(domainAddress).FirstOrDefault()
                ?? new Permission(clientAddress, domainAddress, OwnerLevel.DomainOwner,
                                  Priority.Normal, ControlLevel.Default);

            lock (_routesLock)
            {
                // Capacity is checked against the number of routes the database currently holds at
                // the destination.
                var destPermissionResult = Router.CheckSummingCapacity(destinationDomain,
                    thePermission, RouteDatabase.Instance.GetNumRoutes(destination));
                switch (destPermissionResult)
                {
                    // If there were too many routes, drop the existing route within this domain, then continue.
                    case Result.InsufficientDestinationPermission:
                    case Result.ReplacesExistingRoute:
                        var routeToDrop = RouteDatabase.Instance.GetRoutesWithinDomain(destination).FirstOrDefault();
                        // This is a drop, not an unmake, so unrouting inhibitors are not
                        // consulted. DropRoutes raises RouteUnmade for the dropped route when its
                        // unmake succeeds.
                        var disseloResult = DropRoutes(new[] { routeToDrop }).Values.First();
                        if (disseloResult == Result.UnknownClient || disseloResult == Result.Ok)
                        {
                            replacedRoute = routeToDrop;
                        }
                        else
                        {
                            var domainName = PRIRORA.IONet.NetManager.Instance.Domains.Lookup(destination);
                            _router.Trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(RecordShadowRoute)}: failed unmaking routes within domain {domainName}: {destPermissionResult}.");
                        }
                        break;

                    case Result.Ok: break;
                }

                // Route.Create may return null. In that case nothing is added, retVal keeps
                // InvalidRoute, and no event is raised.
                shadowRoute = Route.Create(routesSpecifier.ClientId, source, destination, signalType, routesSpecifier.Layer, _router);
                if (shadowRoute != null)
                {
                    var fullname = shadowRoute.ToDecoratedString(DecoratedStringFlags.NetAddresses);
#pragma warning disable 162
                    // Shadow-route registration logs at Verbose in development mode and at
                    // Information otherwise.
                    _router.Trace.TraceEvent(ProcessUtil.IsInDevelopmentMode ? TraceEventType.Verbose : TraceEventType.Information, 0, "Registering shadow route: " + fullname);
#pragma warning restore 162

                    // The database's result becomes the method's return value, so a failed Add
                    // still raises RouteMade below.
                    retVal = RouteDatabase.Instance.Add(shadowRoute, NetManager.Instance);
                }
            }
            if (shadowRoute == null)
                return Result.InvalidRoute;

            // The event is raised after the lock is released. Handlers receive a deep copy rather
            // than the instance registered in the database.
            OnRouteMade(new RouteEventArgs((Route)shadowRoute.DeepClone()));

            return retVal;
        }

        /// <summary>
        /// Despite its name, the failures list also collects the result of every transfer,
        /// including Ok, so callers get one entry per candidate that was rejected or transferred.
        /// </summary>
        private Result[] CommonMakeRoutes(AddressedRoutesSpecifier routesSpecifier)
        {
            var failures = new List<Result>();
            // A specifier with no behaviour uses the default, whose FailurePolicy decides how
            // unclassified errors are handled below.
            var behaviour = routesSpecifier.Behaviour ?? RoutingBehaviour.DefaultBehaviour;

            // Let route generators set up anything that is needed before routing occurs (e.g. generating dynamic inputs)
            _routegenerators.ForEach(rm => rm.HandlePrepare());

            lock (_routesLock)
            {
                int threadId = Thread.CurrentThread.ManagedThreadId;
                try
                {
                    // The id is added only once, so a thread that re-enters does not appear twice.
                    if (!_threadsMakingRoutes.Contains(threadId))
                        _threadsMakingRoutes.Add(threadId);

                    // The build context is disposed only after all transfers below have finished,
                    // because they run inside this using block.
                    using (var routesMaker = new BuildRouteCtx(_router, routesSpecifier))
                    {
                        var routesToMake = new List<Route>();
                        foreach ((var operationResult, var thisRoute) in routesMaker.Results)
                        {
                            // Being told to replace an existing route: unmake the existing route quietly before continuing.
                            if (operationResult == Result.ReplacesExistingRoute)
                            {
                                // This unmake goes through CommonUnmakeRoutes with inhibitors
                                // enabled, so an inhibitor can block the replacement. An empty
                                // result gives the default Result, which the comment in
                                // MakeEquivalentRoutes equates with UnknownClient, and the
                                // candidate is then kept.
                                var unmakeAllResult = UnmakeAllRoutesWithinDomain(thisRoute.Destination.Address)
                                                      .Values.FirstOrDefault();
                                switch (unmakeAllResult)
                                {
                                    case Result.UnknownClient:
                                    case Result.Ok:
                                        routesToMake.Add(thisRoute);
                                        continue;

                                    default:
                                        failures.Add(Result.ReplacesExistingRoute);
                                        continue;
                                }
                            }
                            else if (operationResult == Result.UnknownSource ||
                                     operationResult == Result.UnknownDestination ||
                                     operationResult == Result.InsufficientSourcePermission ||
                                     operationResult == Result.InsufficientDestinationPermission ||
                                     operationResult == Result.IncompatibleSignals ||
                                     operationResult == Result.InsufficientSourceResources ||
                                     operationResult == Result.InsufficientDestinationResources ||
                                     operationResult == Result.DuplicateRoute ||
                                     operationResult == Result.MismatchedSampleRates)
                            {
                                // These rejection codes are recorded and the candidate is skipped
                                // whatever the failure policy.
                                failures.Add(operationResult);
                                continue;
                            }
                            else if (operationResult == Result.Ok)
                            {
                                PriroraAssert.Assert(thisRoute != null);
                                routesToMake.Add(thisRoute);
                                continue;
                            }

                            // On other errors, either abort or continue regardless, depending on the failure policy.
                            _router.Trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(CommonMakeRoutes)}: encountered error: {operationResult}");
                            // Any other result is logged. Abort records the result and skips the
                            // candidate. PersistData still queues the route. Any other policy
                            // value throws.
                            switch (behaviour.FailurePolicy)
                            {
                                case FailurePolicy.Abort:
                                    failures.Add(operationResult);
                                    continue;
                                case FailurePolicy.PersistData:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            routesToMake.Add(thisRoute);
                        }

                        // Transfers start only after every candidate is classified, so routes
                        // being replaced have already been unmade by then.
                        foreach (var route in routesToMake)
                        {
                            failures.Add(TransferRoute(route, behaviour.FailurePolicy));
                        }
                    }
                }
                finally
                {
                    // Runs even if building or transferring throws, so the thread is not left
                    // reported as making routes.
                    _threadsMakingRoutes.Remove(threadId);
                }
            }
            
            // Let route generators remove state that was set up with HandlePrepare() above
            _routegenerators.ForEach(rm => rm.HandleCleanup());

            return failures.ToArray();
        }

        /// <summary>
        /// The first inhibitor that flags the route handles it, and Inhibited is returned without
        /// asking later inhibitors or calling MakeRoute. The trace label names CommonMakeRoutes,
        /// the method that calls this one.
        /// </summary>
        private Result TransferRoute(Route route, FailurePolicy failurePolicy)
        {
            foreach (var rm in _routegenerators)
            {
                if (!rm.IsRouteInhibited(route))
                    continue;

                _router.Trace.TraceEvent(TraceEventType.Warning, 0,
                    $"{nameof(CommonMakeRoutes)}: route {route} inhibited by {rm}");
                rm.HandleInhibitedRoute(route);
                return Result.Inhibited;
            }

            var result = _router.MakeRoute(route, failurePolicy);
            NotifyIfRouteMade(route, result);

            return result;
        }

        /// <summary>
        /// Remakes each route under the lock with the Abort policy, returning results in input
        /// order. It bypasses routing inhibitors, the prepare and cleanup hooks and thread
        /// registration.
        /// </summary>
        internal Result[] RemakeRoutes(List<Route> routes)
        {
            PriroraAssert.Assert(routes != null);

            var result = new List<Result>();
            lock (_routesLock)
            {
                foreach (var route in routes)
                {
                    var currentTransfer = _router.MakeRoute(route, FailurePolicy.Abort);
                    NotifyIfRouteMade(route, currentTransfer);

                    result.Add(currentTransfer);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// RouteMade is raised for these five results, which include NoPath and the replacement
        /// codes. Any other result raises nothing.
        /// </summary>
        private void NotifyIfRouteMade(Route route, Result result)
        {
            switch (result)
            {
                case Result.UnknownClient:
                case Result.NoPath:
                case Result.Ok:
                case Result.ReplacesExistingRoute:
                case Result.ReplacesExistingOrShadowRoute:
                    OnRouteMade(new RouteEventArgs((Route) route.DeepClone()));
                    break;
            }
        }

        #region Route Unmakers

        /// <summary>
        /// Unmake and drop differ only in the flag passed on. Unmaking lets unrouting inhibitors
        /// veto a route; dropping does not. The captured enumerable is first enumerated inside the
        /// lock.
        /// </summary>
        public Dictionary<Route, Result> UnmakeRoutes(IEnumerable<Route> routes, [CallerMemberName] string caller = null)
        {
            PriroraAssert.Assert(routes != null, "routes is null");
            _router.Trace.TraceEvent(TraceEventType.Verbose, 0, "UnmakeRoutes(" + caller + ")");
            return CommonUnmakeRoutes(() => routes, true, caller);
        }
        public Dictionary<Route, Result> DropRoutes(IEnumerable<Route> routes, [CallerMemberName] string caller = null)
        {
            PriroraAssert.Assert(routes != null, "routes is null");
            _router.Trace.TraceEvent(TraceEventType.Verbose, 0, "DropRoutes(" + caller + ")");
            return CommonUnmakeRoutes(() => routes, false, caller);
        }

        /// <summary>
        /// Both addresses are expanded to their components, and routes are collected for every
        /// source and destination pair. The selection happens inside the lock when
        /// CommonUnmakeRoutes calls the callback. The reason string is passed to the router as the
        /// generator id.
        /// </summary>
        public Result[] UnmakeRoutes(Address source, Address destination, string reason)
        {
            PriroraAssert.Assert(source.IsIO || source.IsComponent);
            PriroraAssert.Assert(destination.IsIO || destination.IsComponent);
            var sourceDomains = Network.GetComponents(source).ToArray();
            var destinationDomains = Network.GetComponents(destination).ToArray();
            return CommonUnmakeRoutes(() =>
                             {
                                 var routes = new List<Route>();
                                 foreach (var sourceAddress in sourceDomains.Select(SD => ((Domain)SD).Address))
                                 {
                                     foreach (var destinationAddress in destinationDomains.Select(destD => ((Domain)destD).Address))
                                     {
                                         routes.AddRange(RouteDatabase.Instance.GetRoutesWithinDomain(sourceAddress, IoStyle.Source)
                                                                      .WithinDomain(destinationAddress, IoStyle.Destination));
                                     }
                                 }
                                 return routes;
                             },
                             true, reason)
                .Values.ToArray();
        }

        public Result[] UnmakeAllRoutesOfClientWithinDomain(HostID clientId, Address scopeAddress, Action<string> reportFailureAction,
            [CallerMemberName] string caller = null)
        {
            // A null filter is passed, while the sibling method below passes a predicate that
            // keeps only initialised routes.
            return UnmakeRoutesOfClientWithinDomain(clientId, scopeAddress, reportFailureAction, null, caller);
        }

        public Result[] UnmakeInitialisedRoutesOfClientWithinDomain(HostID clientId, Address scopeAddress, Action<string> reportFailureAction, [CallerMemberName] string caller = null)
        {
            // A route counts as initialised only when Active or Suspended. Any other route is
            // reported through the callback and left in place.
            bool initialised(Route r)
            {
                if (r.ActivityStatus == Route.Activity.Active || r.ActivityStatus == Route.Activity.Suspended)
                    return true;

                var bundleName = RouteNameGeneratorProvider.RouteNameGenerator.GenerateRouteName(r);
                reportFailureAction($"Not unmaking route: {bundleName} has not been initialised.");
                return false;
            }

            return UnmakeRoutesOfClientWithinDomain(clientId, scopeAddress, reportFailureAction, initialised, caller);
        }

        internal Dictionary<Route, Result> UnmakeAllRoutesOfClient(HostID clientID, [CallerMemberName] string caller = null)
        {
            // The caller appears only in the trace. The router receives this method's own name as
            // the generator id.
            _router.Trace.TraceEvent(TraceEventType.Verbose, 0, $"UnmakeAllRoutesOfClient({clientID}, {caller})");
            return CommonUnmakeRoutes(() => RouteDatabase.Instance.GetRoutesOfClient(clientID), true, nameof(UnmakeAllRoutesOfClient));
        }

        public Dictionary<Route, Result> UnmakeAllRoutesWithinDomain(Address address, [CallerMemberName] string caller = null)
        {
            _router.Trace.TraceEvent(TraceEventType.Verbose, 0, $"UnmakeAllRoutesWithinDomain({address}, {caller})");
            return CommonUnmakeRoutes(() => RouteDatabase.Instance.GetRoutesWithinDomain(address), true, nameof(UnmakeAllRoutesWithinDomain));
        }
        internal Dictionary<Route, Result> DropAllRoutesWithinDomain(Address address, [CallerMemberName] string caller = null)
        {
            _router.Trace.TraceEvent(TraceEventType.Verbose, 0, $"DropAllRoutesWithinDomain({address}, {caller})");
            return CommonUnmakeRoutes(() => RouteDatabase.Instance.GetRoutesWithinDomain(address), false, nameof(DropAllRoutesWithinDomain));
        }

        /// <summary>
        /// Here a shadow route is one whose client is not the local host. clientId appears only in
        /// the trace and does not narrow the selection.
        /// </summary>
        public Dictionary<Route, Result> DropAllShadowRoutesWithinDomain(Address address, HostID clientId, [CallerMemberName] string caller = null)
        {
            _router.Trace.TraceEvent(TraceEventType.Verbose, 0, $"DropAllShadowRoutesWithinDomain({address}, {clientId}, {caller})");
            return CommonUnmakeRoutes(() => from route in RouteDatabase.Instance.GetRoutesWithinDomain(address)
                                               where route.ClientID != Network.LocalId
                                               select route,
                                           false, nameof(DropAllShadowRoutesWithinDomain));
        }

        /// <summary>
        /// Returns one entry per distinct non-null route the callback yields. RouteUnmade is raised
        /// only for routes the router reports as Ok or UnknownClient. Inhibited, UnknownRoute and
        /// other failures are recorded without an event.
        /// </summary>
        private Dictionary<Route, Result> CommonUnmakeRoutes(Func<IEnumerable<Route>> selectConfig, bool unmakeEvenThoughConsumersExist, string generatorID)
        {
            var retVal = new Dictionary<Route, Result>();
            lock (_routesLock)
            {
                foreach (var route in selectConfig())
                {
                    // A null route is logged and gets no entry in the result.
                    if (route == null)
                    {
                        _router.Trace.TraceEvent(TraceEventType.Error, $"Got null route from callback", "getRoutes");
                        continue;
                    }

                    // It is possible that the route has already been unmade before we got around to it.
                    // In that case we don't want to raise RouteUnmade for the second time.
                    if (!RouteDatabase.Instance.HasRoute(route))
                    {
                        retVal[route] = Result.UnknownRoute;
                        continue;
                    }

                    // When the flag is true, the first unrouting inhibitor that refuses stops this
                    // route, and only that inhibitor is notified.
                    if (unmakeEvenThoughConsumersExist)
                    {
                        var unmakerThatRefusesToUnmake = _unroutegenerators.FirstOrDefault(gen => gen.InhibitsUnmakingExistingRoute(route));
                        if (unmakerThatRefusesToUnmake != null)
                        {
                            _router.Trace.TraceEvent(TraceEventType.Warning, 0,
                                $"{nameof(CommonUnmakeRoutes)}: route {route} inhibited by {unmakerThatRefusesToUnmake}");
                            retVal[route] = Result.Inhibited;
                            unmakerThatRefusesToUnmake.HandleInhibitedUnmakingExistingRoute(route);
                            continue;
                        }
                    }

                    // The router's result is recorded whatever its value. Only success or
                    // UnknownClient counts as unmade for the event.
                    var selloResult = _router.UnmakeRoute(route, generatorID);
                    if (selloResult == Result.Ok || selloResult == Result.UnknownClient)
                    {
                        OnRouteUnmade(new RouteEventArgs((Route)route.DeepClone()));
                    }
                    retVal[route] = selloResult;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Re-applies a route only if the database still holds it, and returns UnknownRoute
        /// otherwise. No event is raised either way.
        /// </summary>
        internal Result ReapplyRoute(Route route)
        {
            PriroraAssert.Assert(route != null);

            lock (_routesLock)
            {
                return RouteDatabase.Instance.HasRoute(route) ? _router.RemakeRoute(route) : Result.UnknownRoute;
            }
        }
        #endregion

        /// <summary>
        /// An unassigned router gives just the prefix, because string concatenation treats the null
        /// as empty.
        /// </summary>
        public override string ToString() =>
            "Routing server at " + _router?.ToString();
    }
}
