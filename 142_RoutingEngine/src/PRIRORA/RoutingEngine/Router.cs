/*
 * Router is the routing entry point that MEF creates as a shared export, with its RoutingServer
 * injected. It exposes that server, a RoutesRefresher it builds itself, the RouteStreamer
 * singleton and a trace source. The nested Snapshot class records the current network snapshot and
 * the operator-layer routes from RouteDatabase, for serialization through DataContract.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.AutoAdjustment;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class Router
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RoutingEngine.Router", SourceLevels.Information);

        private static Router s_instance;

        private readonly RoutingServer generatorID;
        private readonly RoutesRefresher rootManager;

        /// <summary>
        /// MEF calls this private constructor. The assert makes a second construction fail while
        /// Instance is already set, and RoutingServer.Router is assigned last, once both fields are
        /// set.
        /// </summary>
        [ImportingConstructor]
        private Router(RoutingServer routingServer)
        {
            PriroraAssert.Assert(Router.Instance == null);
            Router.Instance = this;

            generatorID = routingServer;
            rootManager = new RoutesRefresher();

            RoutingServer.Router = this;
        }

        public static Router Instance
        {
            get { return s_instance; }
            private set { s_instance = value; }
        }

        public SeverityTraceSource Trace
        {
            get { return s_trace; }
        }

        public RouteStreamer RouteStreamer
        {
            get { return Singleton<RouteStreamer>.Instance; }
        }

        public RoutingServer RoutingServer
        {
            get { return generatorID; }
        }

        public RoutesRefresher RoutesRefresher
        {
            get { return rootManager; }
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("Router [at \"").Append(NetManager.Instance.LocalName).Append("\"]")
                .Append("[route count: ").Append(RouteDatabase.Instance.Count).Append("]").ToString();
        }

        #region Snapshot

        [DataContract]
        public class Snapshot
        {
            private PRIRORA.IONet.Snapshot m_netSnapshot;
            private Route[] m_routes;

            /// <summary>
            /// Each RouteDatabase call takes its own read lock, so if routes change in between, the
            /// logged counts and the stored routes can come from different moments. The network
            /// version from GetCurrentSnapshot is not kept.
            /// </summary>
            internal Snapshot(IProvidesLocalHost routeManager)
            {
                ulong snapNetworkVersion;
                NetSnapshot = NetManager.Instance.Snapshotter.GetCurrentSnapshot(out snapNetworkVersion);

                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("Routing Snapshot: total routes in database: {0}.", RouteDatabase.Instance.Count));
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("Routing Snapshot: local routes in database: {0}.", RouteDatabase.Instance.GetRoutesOfClient(routeManager.LocalHost.Address.HostID).Length));

                // Only routes on Layers.Operator are stored; the log above counts routes of every
                // layer.
                Route[] routes = RouteDatabase.Instance.All.Where(route => route.Layer == Layers.Operator).ToArray();

                s_trace.TraceEvent(TraceEventType.Information, 0, $"Storing all routes at the operator level ({routes.Length}).");
                Routes = routes;
            }

            /// <summary>
            /// Deserialization does not run this constructor, so either member of a deserialized
            /// Snapshot can be null, and this property reports whether both are present.
            /// </summary>
            internal bool IsValid
            {
                get { return NetSnapshot != null && Routes != null; }
            }

            [DataMember]
            public PRIRORA.IONet.Snapshot NetSnapshot
            {
                get { return m_netSnapshot; }
                private set { m_netSnapshot = value; }
            }

            [DataMember]
            public Route[] Routes
            {
                get { return m_routes; }
                private set { m_routes = value; }
            }
        }

        #endregion
    }
}
