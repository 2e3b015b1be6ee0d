/*
 * Holds the set of active routes behind one reader-writer lock and keeps a second index, m_db, of
 * address links in step with it, so queries can go either by route or by address. Add and Remove
 * change both structures under the write lock. Only after the lock is released do they set
 * DataChanged and raise AddedRoute or RemovedRoute. Lookups take the read lock and return arrays
 * built while it is held. The static Instance gives callers one shared database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Stream = PRIRORA.RoutingEngine.Streaming.Stream;

namespace PRIRORA.RoutingEngine
{
    public sealed class RouteDatabase : IHasMutableData
    {
        private readonly SeverityTraceSource m_trace = RoutingTraceSource.Trace;
        private readonly HashSet<Route> m_routes = new HashSet<Route>();
        private readonly global::RoutingEngine.DomainToAddressActivations m_db = new global::RoutingEngine.DomainToAddressActivations();
        /// <summary>
        /// NoRecursion means a thread that already holds this lock and tries to take it again gets
        /// a LockRecursionException. For this reason events are raised only after the lock is
        /// released, since a handler may call back into Count or All.
        /// </summary>
        private readonly ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private bool m_dataChanged;

        #region Instance management
        /// <summary>
        /// The Lazy builds the database with the parameterless constructor on the first Instance
        /// read, and its default mode lets only one thread build it.
        /// </summary>
        private static Lazy<RouteDatabase> lastData = new Lazy<RouteDatabase>();
        public static RouteDatabase Instance
        {
            get { return lastData.Value; }
        }
        #endregion

        #region Dirty flag management
        /// <summary>
        /// Dirty flag: each successful Add or Remove sets it, and a failed one leaves it alone. It
        /// is cleared only through ResetDataChanged or the internal setter. It is a plain field
        /// that m_rwLock does not guard.
        /// </summary>
        public bool DataChanged
        {
            get { return m_dataChanged; }
            internal set
            {
                m_trace.TraceEvent(TraceEventType.Verbose, 0, "DataChanged: setting to {0}", value);
                m_dataChanged = value;
            }
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }
        #endregion

        #region Database properties
        public ushort Count
        {
            get { using(m_rwLock.Read()) return (ushort) m_routes.Count; }
        }

        public Route[] All
        {
            get { using(m_rwLock.Read()) return m_routes.ToArray(); }
        }
        #endregion

        #region Add/Remove/Lookup
        internal Result Add(Route route, NetManager network)
        {
            string str = null;
            using(m_rwLock.Write())
            {
                // A duplicate leaves the set, m_db, DataChanged and listeners untouched and
                // reports DuplicateRoute.
                if(m_routes.Contains(route))
                {
                    if(m_trace.Switch.ShouldTrace(TraceEventType.Error))
                     m_trace.TraceEvent(TraceEventType.Error, 0, "Add: route \"" + global::RoutingEngine.NetManagerExtensions.GetCachedDisplayString(network, route, ref str) + "\" already exists");

                    return Result.DuplicateRoute;
                }

                // Contains was just false under the same write lock, so this assert fires only if
                // the set refuses a route it does not hold.
                if(!m_routes.Add(route))
                    PriroraAssert.Assert(false, "Failed to add \"" + global::RoutingEngine.NetManagerExtensions.GetCachedDisplayString(network, route, ref str) + "\" to database");

                // m_db is updated inside the same write section, so address queries and route
                // queries see the same routes.
                m_db.AddRoute(route);
            }

            // The flag and the event come after the lock is released; see m_rwLock.
            DataChanged = true;
            OnAddedRoute(new RouteEventArgs(route));

            return Result.Ok;
        }

        internal Result Remove(Route route, NetManager network)
        {
            string str = null;
            using(m_rwLock.Write())
            {
                if(!m_routes.Contains(route))
                {
                    m_trace.TraceEvent(TraceEventType.Error, 0, "Remove: route {0} is unknown", global::RoutingEngine.NetManagerExtensions.GetCachedDisplayString(network, route, ref str));
                    return Result.UnknownRoute;
                }

                if(!m_routes.Remove(route))
                    PriroraAssert.Assert(false, "Failed to remove '" + global::RoutingEngine.NetManagerExtensions.GetCachedDisplayString(network, route, ref str) + "' from database");

                m_db.RemoveRoute(route);
            }

            // Unlike Add, listeners are notified before DataChanged becomes true, so a handler
            // that reads DataChanged can still see false.
            OnRemovedRoute(new RouteEventArgs(route));
            DataChanged = true;

            return Result.Ok;
        }

        public Route GetRoute(Address source, Address destination)
        {
            using(m_rwLock.Read())
            {
                // Narrows the set to routes that ToOrFrom matches for source, then again for
                // destination. With no match, FirstOrDefault yields null, which BuildRoute treats
                // as no existing route.
                Route[] routes = m_routes.ToOrFrom(source).ToOrFrom(destination).ToArray();
                PriroraAssert.Assert(routes.Length <= 1, "Duplicate routes detected");
                return routes.FirstOrDefault();
            }
        }

        public bool HasRoute(Route route)
        {
            PriroraAssert.Assert(route != null);
            using(m_rwLock.Read())
                return m_routes.Contains(route);
        }

        public Route[] GetRoutesWithinDomain(Address addressOfDomain, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.None)
        {
            using(m_rwLock.Read())
                return m_routes.WithinDomain(addressOfDomain, ioStyle);
        }

        public Route[] GetRoutesToOrFrom(Address address)
        {
            using(m_rwLock.Read())
                return m_routes.ToOrFrom(address);
        }

        /// <summary>
        /// These three address queries go to m_db instead of scanning m_routes.
        /// </summary>
        public bool AddressIsRouted(Address address)
        {
            using(m_rwLock.Read())
                return m_db.HasLinks(address);
        }

        public Address[] GetRoutedAddresses(Address address)
        {
            using(m_rwLock.Read())
                return m_db.GetLinkedAddresses(address);
        }

        public uint GetNumRoutes(Address address)
        {
            using(m_rwLock.Read())
                return m_db.GetLinkCount(address);
        }

        public Route[] GetRoutesOfClient(HostID clientId)
        {
            using(m_rwLock.Read())
                return m_routes.OfClient(clientId);
        }

        public Route[] GetRoutesVisitingNode(HostID nodeId)
        {
            // A route visits the node if its source or destination address belongs to that host,
            // or if any of its streams has that NodeID.
            Func<Stream, bool> inHostsStreams = s => s.NodeID == nodeId;
            using(m_rwLock.Read())
                return m_routes.Where(r => r.Source.Address.HostID == nodeId || r.Destination.Address.HostID == nodeId || r.Streams.Any(inHostsStreams)).ToArray();
        }

        public Route[] GetRoutesGovernedByPermission(Permission permission)
        {
            PriroraAssert.Assert(permission != null);
            // Domains is read before the read lock is taken.
            var domains = NetManager.Instance.Domains;
            using(m_rwLock.Read())
                return m_routes
                    .Select(r => new global::RoutingEngine.RouteWithSourceAddress<Route, Address>(r, domains.Redirector.GetOriginalDomain(r.Source.Address).Address))
                    .Select(r => new global::RoutingEngine.RouteWithBothAddresses<global::RoutingEngine.RouteWithSourceAddress<Route, Address>, Address>(r, domains.Redirector.GetOriginalDomain(r.route.Destination.Address).Address))
                    .Where(r =>
                        permission.Client.EqualsOrNests(new Address(r.transparentIdentifier.route.ClientID)) ||
                            permission.Target.EqualsOrNests(r.transparentIdentifier.sourceAddress) ||
                            permission.Target.EqualsOrNests(r.destAddress))
                    .Select(r => r.transparentIdentifier.route).ToArray();
        }
        #endregion

        #region Route change events
        public event EventHandler<RouteEventArgs> AddedRoute;

        private void OnAddedRoute(RouteEventArgs e)
        {
            AddedRoute?.Invoke(this, e);
        }

        public event EventHandler<RouteEventArgs> RemovedRoute;

        private void OnRemovedRoute(RouteEventArgs e)
        {
            RemovedRoute?.Invoke(this, e);
        }
        #endregion
    }
}
