/*
 * Recreates one snapshotted route at a time in the live router and feeds each outcome into a
 * shared status tracker. PrepareRouteData maps the snapshot's source, destination and owner onto
 * currently registered addresses through the context's HostsResolver and wraps them in a
 * RouteData. MakeRoute sends that specifier to the router's routing server, calls the failure
 * callback when any result is not OK, and passes the route and data to RoutePublishResults.
 * Because the part is exported as shared, one RoutePublishResults accumulates every route made
 * until PublishResults is called after the batch.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.RoutingEngine.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.RoutingEngine.Snapshotting
{
    /// <summary>
    /// Is used to create a kept route.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SnapshottedRouteMaker
    {
        /// <summary>
        /// RoutingEngine.Snapshotting.SnapshottedRouteMaker
        /// </summary>
        private static readonly SeverityTraceSource severityTraceSource =
            new SeverityTraceSource("RoutingEngine.Snapshotting.SnapshottedRouteMaker", System.Diagnostics.SourceLevels.Information);

        private readonly SnapshottingContext snapshottingContext;
        #pragma warning disable CA2213 // Disposable fields should be disposed
        /// <summary>
        /// The route status message generator.
        /// </summary>
        private readonly RoutePublishResults publishResults = new RoutePublishResults();
        #pragma warning restore CA2213 // Disposable fields should be disposed

        /// <summary>Initializes a new instance of the <see cref="SnapshottedRouteMaker"/> class.</summary>
        /// <param name="snapshottingContext">he snapshotting context.</param>
        [ImportingConstructor]
        private SnapshottedRouteMaker(SnapshottingContext snapshottingContext)
        {
            this.snapshottingContext = snapshottingContext;
        }

        /// <summary>
        /// Gets the status message generator.
        /// </summary>
        /// <value>The status message generator.</value>
        internal RoutePublishResults StatusMessageGenerator
        {
            get { return publishResults; }
        }

        /// <summary>
        /// Makes the route.
        /// </summary>
        /// <param name="route">The route.</param>
        /// <param name="snapshottedHosts">The snapshotted hosts.</param>
        /// <param name="reportFailureAction">The report failure action.</param>
        /// <param name="behaviour">The behaviour.</param>
        public void MakeRoute(
            Route route,
            SnapshottedHost[] snapshottedHosts,
            Action<Route> reportFailureAction,
            RoutingBehaviour behaviour)
        {
            PriroraAssert.Assert(route != null);
            PriroraAssert.Assert(snapshottedHosts != null);

            try
            {
                // Disposing the RouteData nulls its specifier and router, so every use of ard,
                // including tracking, has to happen inside this block.
                using (var ard = PrepareRouteData(route, snapshottedHosts, behaviour))
                {
                    Result[] reportedResults =
                        snapshottingContext.Router.RoutingServer.MakeRoutes(
                            ard.AddressedRoutesSpecifier).WhereNotOk().ToArray();
                    // The callback runs at most once per route: two failed results still give one
                    // call.
                    if (0 != reportedResults.Length)
                    {
                        reportFailureAction.Invoke(route);
                    }

                    // Tracking happens whether or not the make failed, so uninitialised routes can
                    // still be reported as offline.
                    StatusMessageGenerator.TrackRoute(route, ard);
                }
            }
            catch (InvalidOperationException x)
            {
                // Only InvalidOperationException is caught and logged, letting the caller's loop
                // go on to the next route; other exceptions leave MakeRoute.
                severityTraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "SnapshottedRouteMaker.MakeRoute: encountered exception making {0}: {1}",
                    route,
                    x.Message);
            }
        }

        /// <summary>
        /// Prepares the route data.
        /// </summary>
        /// <param name="route">The route.</param>
        /// <param name="hosts">The hosts.</param>
        /// <param name="behaviour">The behaviour.</param>
        /// <returns>RouteData.</returns>
        private RouteData PrepareRouteData(Route route, SnapshottedHost[] hosts, RoutingBehaviour behaviour)
        {
            PriroraAssert.Assert(route != null);
            PriroraAssert.Assert(hosts != null);
            HostsResolver hostsResolver = snapshottingContext.HostsResolver;
            // Snapshot addresses and the client id are translated against the resolved snapshot
            // hosts, so the new route refers to hosts as they are registered now.
            Address source = hostsResolver.GetRegisteredAddress(hosts, route.Source.Address);
            Address destination = hostsResolver.GetRegisteredAddress(hosts, route.Destination.Address);
            HostID owner = hostsResolver.GetRegisteredHostId(hosts, route.ClientID);
            // The behaviour comes from the caller, letting each loader choose its failure and
            // replace policy.
            AddressedRoutesSpecifier routeData = new AddressedRoutesSpecifier(source, destination)
                                                     {
                                                         ClientId = owner,
                                                         Behaviour = behaviour
                                                     };
            return new RouteData(this.snapshottingContext, routeData);
        }
    }
}
