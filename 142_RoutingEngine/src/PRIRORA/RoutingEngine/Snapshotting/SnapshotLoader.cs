using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Snapshotting
{
    /// <summary>
    /// Builds routes in the router that exist in a snapshot.
    /// </summary>
    public abstract class SnapshotLoader
    {
        /// <summary>
        /// RoutingEngine.Snapshotting.SnapshotLoader
        /// </summary>
        private static readonly SeverityTraceSource severityTraceSource =
            new SeverityTraceSource("RoutingEngine.Snapshotting.SnapshotLoader", SourceLevels.Information);

        private readonly SnapshottingContext snapshottingContext;
        private readonly SnapshottedRouteMaker snapshottedRouteMaker;
        private bool isLoadingSnapshot;
        private bool dataChanged;
        /// <summary>
        /// Persist data on failure, replace nothing; subclasses may supply their own behaviour by
        /// overriding Behaviour.
        /// </summary>
        private readonly RoutingBehaviour behaviour =
            new RoutingBehaviour(FailurePolicy.PersistData, ReplaceMode.None, false);

        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshotLoader"/> class.
        /// </summary>
        /// <param name="snapshottingContext">The snapshotting context.</param>
        /// <param name="snapshottedRouteMaker">The snapshotted route maker.</param>
        protected internal SnapshotLoader(SnapshottingContext snapshottingContext, SnapshottedRouteMaker snapshottedRouteMaker)
        {
            this.snapshottingContext = snapshottingContext;
            this.snapshottedRouteMaker = snapshottedRouteMaker;
        }

        /// <summary>
        /// Gets the <see cref="SnapshotLoadMode"/>.
        /// </summary>
        /// <value>The load mode.</value>
        public abstract SnapshotLoadMode LoadMode { get; }

        public virtual RoutingBehaviour Behaviour
        {
            get { return behaviour; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loading snapshot.
        /// </summary>
        /// <value><c>true</c> if this instance is loading snapshot; otherwise, <c>false</c>.</value>
        public bool IsLoadingSnapshot
        {
            get { return isLoadingSnapshot; }

            private set
            {
                // Raises the change event only on a real transition, so a repeated set raises
                // nothing.
                if (isLoadingSnapshot == value)
                {
                    return;
                }

                isLoadingSnapshot = value;
                OnIsLoadingSnapshotChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether [data changed by load].
        /// </summary>
        /// <value><c>true</c> if [data changed by load]; otherwise, <c>false</c>.</value>
        public bool DataChangedByLoad
        {
            get { return dataChanged; }
            protected set { dataChanged = value; }
        }

        public void ResetDataChanged()
        {
            DataChangedByLoad = false;
        }

        /// <summary>
        /// Loads the snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="reportFailureAction">The report failure action.</param>
        /// <returns><c>true</c> if snapshot routes were created, otherwise <c>false</c>.</returns>
        public bool LoadSnapshot(Router.Snapshot snapshot, Action<Route> reportFailureAction)
        {
            PriroraAssert.Assert(snapshot != null);

            // An invalid snapshot makes this method return false, which Snapshotter turns into an
            // InvalidOperationException.
            if (!snapshot.IsValid)
            {
                severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Snapshot is not valid for loading.");
                return false;
            }

            severityTraceSource.TraceEvent(
                TraceEventType.Information, 0, "SnapshotLoader: total routes: {0}.", snapshot.Routes.Length);

            return MakeSnapshottedRoutes(snapshot.Routes, ResolveSnapshottedHosts(snapshot), reportFailureAction);
        }

        /// <summary>
        /// Copy all routes in a snapshot to the actual network.
        /// </summary>
        /// <param name="routes">The snapshot.</param>
        /// <param name="snapshottedHosts">The snapshotted hosts.</param>
        /// <param name="reportFailureAction">The report failure action.</param>
        /// <returns><c>true</c> if any routes were made.</returns>
        private bool MakeSnapshottedRoutes(Route[] routes, SnapshottedHost[] snapshottedHosts, Action<Route> reportFailureAction)
        {
            PriroraAssert.Assert(routes != null);
            PriroraAssert.Assert(snapshottedHosts != null);
            // An empty snapshot counts as success: there is nothing to make and the loading flag
            // is never raised.
            if (0 == routes.Length)
            {
                return true;
            }

            // Filtering happens after the empty check, so a snapshot holding only other clients'
            // routes still runs the loop with zero routes and publishes results.
            routes = FilterRoutes(routes);

            // Counted only for the trace, to compare the local client's routes before and after.
            int currentRouteCount = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId).Length;
            severityTraceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Starting to make snapshotted routes (current: {0}, to make: {1}).",
                currentRouteCount,
                routes.Length);

            // Set before the loop and cleared in finally, so listeners always see the flag go back
            // to false even if a route throws.
            IsLoadingSnapshot = true;
            try
            {
                foreach (Route capturedRoute in routes)
                {
                    snapshottedRouteMaker.MakeRoute(capturedRoute, snapshottedHosts, reportFailureAction, Behaviour);
                }

                // Warnings are published once, after every route has been tracked, so messages for
                // each domain are grouped.
                snapshottedRouteMaker.StatusMessageGenerator.PublishResults();
            }
            finally
            {
                IsLoadingSnapshot = false;
            }

            currentRouteCount = RouteDatabase.Instance.GetRoutesOfClient(NetManager.Instance.LocalId).Length;
            severityTraceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Finished making snapshotted routes (current: {0}).",
                currentRouteCount);

            return true;
        }

        /// <summary>
        /// By default only routes whose client is this console's local ID are recreated.
        /// </summary>
        protected virtual Route[] FilterRoutes(Route[] routes)
        {
            var localRoutes = routes.Where(route => route.ClientID.Equals(NetManager.Instance.LocalId)).ToArray();
            severityTraceSource.TraceEvent(TraceEventType.Information, 0,
                                           string.Format("SnapshotLoader: local routes: {0}.",
                                                         localRoutes.Length));
            return localRoutes;
        }

        private SnapshottedHost[] ResolveSnapshottedHosts(Router.Snapshot snapshot)
        {
            PriroraAssert.Assert(snapshot != null);
            // The snapshot's hosts are resolved once and shared by every route in this load.
            return this.snapshottingContext.HostsResolver.ResolveHostsInSnapshot(snapshot.NetSnapshot);
        }

        /// <summary>
        /// Occurs when [is loading snapshot changed].
        /// </summary>
        public event EventHandler IsLoadingSnapshotChanged;

        private void OnIsLoadingSnapshotChanged()
        {
            IsLoadingSnapshotChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
