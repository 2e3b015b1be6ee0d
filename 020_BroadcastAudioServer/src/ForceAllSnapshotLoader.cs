/*
 * Snapshot loader for the ForceAll mode. It removes routes that touch this machine's console from
 * whatever the base loader keeps, and reports whether that removed anything. The constructor fixes
 * the local host ID and the console sub-host once. FilterRoutes runs the base filter, and
 * ShouldKeepRoute then rejects any route that is external or has a local console endpoint.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace BroadcastAudioServer
{
    using PRIRORA.ConsoleIO;
    using PRIRORA.DanteRouting;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IONet.Permissions;
    using PRIRORA.NetworkTypes;
    using PRIRORA.RoutingEngine;
    using PRIRORA.RoutingEngine.Snapshotting;
    using PRIRORA.UtilsLib;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(SnapshotLoader))]
    public class ForceAllSnapshotLoader : SnapshotLoader
    {
        private readonly HostID localHost;
        private readonly SubHost consoleDomain;

        [ImportingConstructor]
        private ForceAllSnapshotLoader(
            SnapshottingContext context, 
            SnapshottedRouteMaker makeLoadReadyRouteMax, 
            SubHostLookup subHostLookup)
            : base(context, makeLoadReadyRouteMax)
        {
            this.localHost = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;
            this.consoleDomain = subHostLookup.GetSubHost(SubHostID.Console);
        }

        /// <summary>
        /// Gets the load mode.
        /// </summary>
        public override SnapshotLoadMode LoadMode
        {
            get
            {
                return SnapshotLoadMode.ForceAll;
            }
        }

        protected override Route[] FilterRoutes(Route[] routes)
        {
            var baseFiltered = base.FilterRoutes(routes);
            Route[] filtered = baseFiltered.Where(this.ShouldKeepRoute).ToArray();
            // For example, 10 routes after the base filter with 8 kept gives true, and all 10 kept
            // gives false.
            this.DataChangedByLoad = !(filtered.Length == baseFiltered.Length);
            return filtered;
        }

        private bool IsLocalConsoleRoute(Route route)
        {
            AuthenticatedAddress dest = route.Destination;
            AuthenticatedAddress source = route.Source;

            // A route missing either end is not treated as a console route, so it is kept.
            if (dest == null || source == null)
            {
                return false;
            }

            // External routes count as console routes and are dropped, whatever their endpoints.
            if (route.IsExternalRoute())
            {
                return true;
            }

            if (dest.Address.HostID == this.localHost && this.IsConsoleAddress(dest.Address))
            {
                return true;
            }

            if (source.Address.HostID == this.localHost && this.IsConsoleAddress(source.Address))
            {
                return true;
            }

            return false;
        }

        private bool IsConsoleAddress(Address address)
        {
            // Compares only the sub-host part of the address; the callers check the host ID
            // separately.
            return this.consoleDomain.Address.SubHost == address.SubHost;
        }

        private bool ShouldKeepRoute(Route route)
        {
            return !this.IsLocalConsoleRoute(route);
        }
    }
}
