/*
 * Keeps a locked set of routes that are dual-domain for the local host, mirroring the global
 * RouteDatabase. Added and removed route events from the database are filtered with IsDualDomain
 * against the local host ID. They are then applied to the set under its lock, and RoutesChanged
 * follows only when the set actually changed. Readers get copies through Routes and can ask
 * whether a source address already has a route.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting.Reporting
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class AggregatedDualDomainRoutesReporter : IReportsDualDomainRoutes
    {
        private readonly HashSet<Route> routes = new HashSet<Route>();
        private readonly IProvidesLocalHost localHostProvider;

        private AggregatedDualDomainRoutesReporter()
        {
            // The provider is captured once, but HostId rereads the local host's address on every
            // filter call.
            localHostProvider = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider;
            RouteDatabase.Instance.AddedRoute += HandleRouteAdded;
            RouteDatabase.Instance.RemovedRoute += HandleRouteRemoved;
        }

        private HostID HostId
        {
            get
            {
                return localHostProvider.LocalHost.Address.HostID;
            }
        }

        /// <summary>
        /// Returns a snapshot taken under the lock, so callers can enumerate it or hand it on while
        /// database events keep changing the field.
        /// </summary>
        public HashSet<Route> Routes
        {
            get
            {
                lock (routes)
                {
                    return new HashSet<Route>(routes);
                }
            }
        }

        public event EventHandler RoutesChanged;

        private void OnRoutesChanged()
        {
            EventHandler handler = RoutesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool SourceIsAlreadyRouted(Address sourceAddress)
        {
            // Callers must pass a source address; each stored route's source address is matched by
            // equality.
            PriroraAssert.Assert(sourceAddress.IsSource, "DanteHcDualDomainRoutesReporter: sourceAddress.IsSource false");
            lock (routes)
            {
                return routes.Any(r => r.Source.Address.Equals(sourceAddress));
            }
        }

        private void TryAddRoute(Route route)
        {
            if (!DualDomainRoutingExtensions.IsDualDomain(route, HostId))
            {
                return;
            }

            // The Contains check makes a duplicate add silent, so listeners are not notified for a
            // route already held.
            lock (routes)
            {
                if (routes.Contains(route))
                {
                    return;
                }

                routes.Add(route);
            }
            // Raised after the lock is released, so handlers run without holding it.
            OnRoutesChanged();
        }

        void TryRemoveRoute(Route route)
        {
            // Non-dual-domain routes are ignored here as in TryAddRoute, so the set only ever
            // holds routes that passed IsDualDomain.
            if (!DualDomainRoutingExtensions.IsDualDomain(route, HostId))
            {
                return;
            }

            lock (routes)
            {
                if (!routes.Contains(route))
                {
                    return;
                }

                routes.Remove(route);
            }
            OnRoutesChanged();
        }

        private void HandleRouteAdded(object sender, RouteEventArgs e)
        {
            TryAddRoute(e.Route);
        }

        private void HandleRouteRemoved(object sender, RouteEventArgs e)
        {
            TryRemoveRoute(e.Route);
        }
    }
}
