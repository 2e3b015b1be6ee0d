/*
 * Keeps one DomainRoutesMonitor per registered destination (input side) and per registered source
 * (output side), creating and dropping them as the two registries raise registration events. When
 * the router reports that a route was made or unmade, the route's destination and source addresses
 * are resolved back to registered routables, and each matching monitor is told to broadcast its
 * routes. Both monitor tables share one non-recursive reader-writer lock. Subclasses react through
 * virtual hooks that run while that lock is held for writing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public class SignalRouteMonitor<TSource, TDest>
        where TSource : class,
        IRoutable
        where TDest : class,
        IRoutable
    {
        private readonly SeverityTraceSource trace;
        private readonly RoutableIORegistry<TSource, TDest> registries;

        private readonly Dictionary<TDest, DomainRoutesMonitor<TDest>> inputMonitors =
            new Dictionary<TDest, DomainRoutesMonitor<TDest>>();

        private readonly Dictionary<TSource, DomainRoutesMonitor<TSource>> outputMonitors =
            new Dictionary<TSource, DomainRoutesMonitor<TSource>>();

        /// <summary>
        /// NoRecursion means a thread that already holds this lock and tries to take it again gets
        /// a LockRecursionException; this matters for the virtual hooks.
        /// </summary>
        private readonly ReaderWriterLockSlim monitorsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

        public SignalRouteMonitor(RoutableIORegistry<TSource, TDest> registries,
            SeverityTraceSource trace)
        {
            this.registries = registries;
            this.trace = trace;

            // Only routables registered after these subscriptions get monitors; any already in the
            // registries when this object is built have none.
            Registries.Sources.ItemsRegistered += OnSourcesRegistered;
            Registries.Sources.ItemDeregistered += OnSourceDeregistered;
            Registries.Dests.ItemsRegistered += OnDestsRegistered;
            Registries.Dests.ItemDeregistered += OnDestDeregistered;

            Router.Instance.RoutingServer.RouteMade += OnRouteMade;
            Router.Instance.RoutingServer.RouteUnmade += OnRouteUnmade;
        }

        protected SeverityTraceSource Trace => trace;

        public RoutableIORegistry<TSource, TDest> Registries => registries;

        protected ReaderWriterLockSlim Lock => monitorsLock;

        /// <summary>
        /// Logs a warning and returns null when the destination has no monitor, for example when it
        /// was registered before this object subscribed or has since been deregistered.
        /// </summary>
        public DomainRoutesMonitor<TDest> GetInputRouteMonitor(TDest dest)
        {
            PriroraAssert.Assert(dest != null,
                             "dest is null");

            using (Lock.Read())
            {
                DomainRoutesMonitor<TDest> monitor;
                if (!inputMonitors.TryGetValue(dest,
                    out monitor))
                {
                    ((TraceSource) Trace).TraceEvent(TraceEventType.Warning,
                                     0,
                                     "Failed to find monitoring object for routes into {0}.",
                                     dest);
                }

                return monitor;
            }
        }

        /// <summary>
        /// The same lookup for the source side, returning null with a warning when the source has
        /// no monitor.
        /// </summary>
        public DomainRoutesMonitor<TSource> GetOutputRouteMonitor(TSource source)
        {
            PriroraAssert.Assert(source != null,
                             "source is null");

            using (Lock.Read())
            {
                DomainRoutesMonitor<TSource> monitor;
                if (!outputMonitors.TryGetValue(source,
                    out monitor))
                {
                    ((TraceSource) Trace).TraceEvent(TraceEventType.Warning,
                                     0,
                                     "Failed to find monitoring object for routes from {0}.",
                                     source);
                }

                return monitor;
            }
        }

        #region Methods

        /// <summary>
        /// All four hooks run with the write lock held, so an override must not call
        /// GetInputRouteMonitor, GetOutputRouteMonitor or take Lock again.
        /// </summary>
        protected virtual void HandleSourceRegistered(TSource source) { }

        protected virtual void HandleSourceDeregistered(TSource source) { }

        protected virtual void HandleDestRegistered(TDest dest) { }

        protected virtual void HandleDestDeregistered(TDest dest) { }

        /// <summary>
        /// Because of the lookup's parent fallback, a route on a component address reaches the
        /// monitor of the routable at the parent address. Each monitor lookup takes and releases
        /// the read lock before BroadcastRoutes runs, so broadcasting happens outside the lock.
        /// </summary>
        private void BroadcastRoutesFor(Route route)
        {
            TDest dest;
            TSource source;

            int legNumber;

            dest =
                Registries.Dests.GetByAddress(route.Destination.Address,
                    out legNumber);
            if (dest != null)
            {
                GetInputRouteMonitor(dest)?.BroadcastRoutes();
            }

            source =
                Registries.Sources.GetByAddress(route.Source.Address,
                    out legNumber);
            if (source != null)
            {
                GetOutputRouteMonitor(source)?.BroadcastRoutes();
            }
        }

        private void OnSourcesRegistered(Object sender,
            RegistrationEventArgs<AddressedRoutables<TSource>> e)
        {
            foreach (AddressedRoutable<TSource> addressed in e.Item.All)
            {
                TSource source = addressed.Routable;

                // The lock is taken once per item, so readers can interleave within a batch; the
                // indexer replaces any existing monitor for the same source instead of throwing.
                using (Lock.Write())
                {
                    outputMonitors[source] = new DomainRoutesMonitor<TSource>(addressed);

                    HandleSourceRegistered(source);
                }
            }
        }

        private void OnSourceDeregistered(Object sender,
            RegistrationEventArgs<AddressedRoutable<TSource>> e)
        {
            TSource source = e.Item.Routable;

            using (Lock.Write())
            {
                // Remove on an absent key just returns false, so the hook still runs for a source
                // that had no monitor.
                outputMonitors.Remove(source);

                HandleSourceDeregistered(source);
            }
        }

        private void OnDestsRegistered(Object sender,
            RegistrationEventArgs<AddressedRoutables<TDest>> e)
        {
            foreach (AddressedRoutable<TDest> addressed in e.Item.All)
            {
                TDest dest = addressed.Routable;

                using (Lock.Write())
                {
                    // Uses the same per-item locking, and the same replacement of an existing
                    // monitor, as the source side.
                    inputMonitors[dest] = new DomainRoutesMonitor<TDest>(addressed);

                    HandleDestRegistered(dest);
                }
            }
        }

        private void OnDestDeregistered(Object sender,
            RegistrationEventArgs<AddressedRoutable<TDest>> e)
        {
            TDest dest = e.Item.Routable;

            using (Lock.Write())
            {
                inputMonitors.Remove(dest);

                HandleDestDeregistered(dest);
            }
        }

        /// <summary>
        /// Made and unmade routes take the same path: both endpoints re-broadcast their current
        /// routes.
        /// </summary>
        private void HandleRouteMade(Route route) { BroadcastRoutesFor(route); }

        private void HandleRouteUnmade(Route route) { BroadcastRoutesFor(route); }

        private void OnRouteMade(Object sender,
            RouteEventArgs e)
        {
            HandleRouteMade(e.Route);
        }

        private void OnRouteUnmade(Object sender,
            RouteEventArgs e)
        {
            HandleRouteUnmade(e.Route);
        }

        #endregion
    }
}
