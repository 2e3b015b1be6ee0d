/*
 * Acts as the local host's routing client and keeps parameter controllers in step with its routes.
 * On creation it registers a streaming node for the local host's domain with the router, enters
 * itself in the routing client registry under the local host ID, and subscribes to domain
 * parameter changes. The route made, unmade and adjusted callbacks attach, detach and refresh
 * controllers through ParameterControlSupport. A failed route becomes a status bar warning, and a
 * parameter change reattaches the controllers on this client's routes within the changed domain.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;

// ReSharper disable InconsistentNaming
using IONet = PRIRORA.IONet;
using RoutingEngine = PRIRORA.RoutingEngine;
using NetworkTypes = PRIRORA.NetworkTypes;
using Permissions = PRIRORA.IONet.Permissions;
using StatusBarLib = PRIRORA.StatusBarLib;
using UtilsLib = PRIRORA.UtilsLib;
// ReSharper restore InconsistentNaming

namespace ConsoleRouting
{
    /// <summary>
    /// Shared creation gives one instance per container, so the router registration and event
    /// subscription in the constructor happen once for that container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(RoutingEngine.IRoutingClient))]
    internal class PackagedSignalRoutingClient : RoutingEngine.IRoutingClient
    {

        private readonly IONet.NetManager netManager;
        private readonly IONet.HostID localId;

        [ImportingConstructor]
        private PackagedSignalRoutingClient(RoutingEngine.Router router,
            RoutingEngine.Streaming.DynamicStreamingNode.Factory nodeFactory)
        {
            this.netManager = IONet.NetManager.Instance;
            // localId must be set before RegisterWithRouter, because the registry entry is keyed
            // by ClientId, which returns this field.
            this.localId = this.netManager.LocalId;
            RegisterWithRouter(router, nodeFactory);
            this.netManager.Domains.DomainParametersChanged += HandleDomainParametersChanged;
        }
        private void RegisterWithRouter(
            RoutingEngine.Router router,
            RoutingEngine.Streaming.DynamicStreamingNode.Factory nodeFactory)
        {
            // The local host's ID is wrapped in an address, looked up as a domain and cast to
            // Host. The node factory then builds the streaming node from that domain.
            var domain = netManager.Domains.GetDomain(new IONet.Address(
                netManager.LocalId)) as IONet.Domains.Host;
            var node = nodeFactory.BuildNode(domain);
            router.StreamManager.RegisterStreamingNode(node);
            RoutingEngine.RoutingClientRegistry.Register(ClientId, this);
        }

        public IONet.HostID ClientId { get { return localId; } }

        // IRoutingClient methods...

        public void HandleRouteMade(RoutingEngine.Route route)
        {
            ParameterControlSupport.AttachControllers(route);
        }

        public void HandleRouteInitialised(RoutingEngine.Route route)
        {
            //nop
        }

        public void HandleRouteUnmade(RoutingEngine.Route route)
        {
            ParameterControlSupport.DetachControllers(route);
        }

        public void HandleRouteAdjusted(RoutingEngine.Route route)
        {
            ParameterControlSupport.RefreshControllers(route);
        }

        public void HandleMakeRouteFailed(RoutingEngine.Route failedRoute,
            RoutingEngine.Result failureResult)
        {
            // Produces a message such as "Failed to make <signal> route from <source> to
            // <destination>: <result description>." It is shown for the long duration and passed
            // an empty Guid.
            StatusBarLib.StatusBar.SendMessage(new NetworkTypes.WarningMsgEventArgs(
                string.Format("Failed to make {0}: {1}.", DescribeRoute(failedRoute),
                UtilsLib.EnumExtensions.ToDescription(failureResult)),
                NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long, Guid.Empty));
        }

        // helpers for the above...

        private string DescribeRoute(RoutingEngine.Route route)
        {
            // Both endpoints go through the same delegate, which turns each authenticated address
            // into the domain object that string.Format then renders.
            Func<Permissions.AuthenticatedAddress, object> lookup = LookupAddress;
            return
                string.Format("{0} route from {1} to {2}",
                    UtilsLib.EnumExtensions.ToDescription(route.RoutedSignal),
                    lookup(route.Source),
                    lookup(route.Destination));
        }
        private void HandleDomainParametersChanged(
            object sender, IONet.Parameters.ParametersEventArgs<
            IONet.Address> e)
        {
            var addr = e.Id;
            // Only this client's routes that match the changed address under IoStyle.Or are
            // considered; routes of other clients are left alone.
            var routes =
                RoutingEngine.EnumerableExtensions.WithinDomain(
                    RoutingEngine.RouteDatabase.Instance.GetRoutesOfClient(ClientId),
                    addr, NetworkTypes.RoutingAssignerArgs.IoStyle.Or);

            // ReattachControllers detaches both ends of each matched route and then attaches them
            // again, in that order.
            foreach (var route in routes)
                ParameterControlSupport.ReattachControllers(route);
        }

        private object LookupAddress(Permissions.AuthenticatedAddress address)
        {
            return netManager.Domains.Lookup(address.Address);
        }
    }
}
