using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.IONet.Permissions;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;

namespace ConsoleRouting
{
    /// <summary>
    /// One shared instance registers the local host as a routing client when MEF composes it.
    /// </summary>
    [Export(typeof(IRoutingClient))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class LocalRoutingClient : IRoutingClient
    {
        private readonly NetManager netManager;
        private readonly HostID clientId;

        [ImportingConstructor]
        private LocalRoutingClient(Router router, DynamicStreamingNode.Factory streamingNodeFactory)
        {
            netManager = NetManager.Instance;
            clientId = netManager.LocalId;
            // Initialise must run after clientId is set, because the registration uses ClientId.
            Initialise(router, streamingNodeFactory);

            // Subscribes last, so parameter changes are handled only after registration. It never
            // unsubscribes.
            netManager.Domains.DomainParametersChanged += HandleDomainParametersChanged;
        }

        private void Initialise(Router router, DynamicStreamingNode.Factory streamingNodeFactory)
        {
            // The cast yields null if the local domain is missing or is not a Host, and that null
            // is passed on to BuildNode.
            Host localClientHost = netManager.Domains.GetDomain(new Address(netManager.LocalId)) as Host;
            DynamicStreamingNode dynamicStreamingNode = streamingNodeFactory.BuildNode(localClientHost);
            router.RouteStreamer.RegisterStreamingNode(dynamicStreamingNode);
            RoutingClientRegistry.Register(ClientId, this);
        }

        /// <summary>
        /// Gets a HostID that uniquely identifies the client.
        /// </summary>
        public HostID ClientId
        {
            get { return clientId; }
        }

        /// <summary>
        /// Handles successful route making.
        /// </summary>
        /// <param name="route">A Route that specifies the source and destination addresses and the routed signal being made</param>
        public void HandleRouteMade(Route route)
        {
            ParameterControlLinker.AttachControllers(route);
        }

        /// <summary>
        /// Handle successful route initialisation.
        /// </summary>
        /// <param name="route">A Route that specifies the source and destination addresses and the routed signal being made</param>
        public void HandleRouteInitialised(Route route)
        {
        }

        /// <summary>
        /// Handles successful route unmaking.
        /// </summary>
        /// <param name="route">A Route that specifies the source and destination addresses and the routed signal being unmade</param>
        public void HandleRouteUnmade(Route route)
        {
            ParameterControlLinker.DetachControllers(route);
        }

        /// <summary>
        /// Handles successful route adjustment (such as parameter value ramping).
        /// </summary>
        /// <param name="route">A Route that specifies the source and destination addresses and the routed signal being adjusted</param>
        public void HandleRouteAdjusted(Route route)
        {
            // An adjustment keeps the existing links and only refreshes them.
            ParameterControlLinker.RefreshControllers(route);
        }

        /// <summary>
        /// Handles failed route making requests.
        /// </summary>
        /// <param name="failedRoute">A Route that specifies the source and destination addresses and the routed signal that failed to be made</param>
        /// <param name="failureResult">A Result that specifies the reason for failure</param>
        public void HandleMakeRouteFailed(Route failedRoute, PRIRORA.RoutingEngine.Result failureResult)
        {
            // A failed make shows a timed, low-priority warning. No controllers are attached.
            StatusBar.SendMessage(new WarningMsgEventArgs(String.Format("Failed to make {0}: {1}.", DescribeRoute(failedRoute), failureResult.ToDescription()), PRIRORA.NetworkTypes.MsgAssignerArgs.StatusMessageDuration.TimedLow));
        }

        /// <summary>
        /// Converts a <paramref name="route"/> to a descriptive string.
        /// </summary>
        /// <param name="route">The route.</param>
        /// <returns>A descriptive string.</returns>
        private string DescribeRoute(Route route)
        {
            // Shows each endpoint as the result of the domain lookup, not as the raw address.
            Func<AuthenticatedAddress, object> lookUp = authenticatedAddress => netManager.Domains.Lookup(authenticatedAddress.Address);
            return String.Format("{0} route from {1} to {2}", route.RoutedSignal.ToDescription(), lookUp(route.Source), lookUp(route.Destination));
        }

        /// <summary>
        /// Handles a changes to the parameters of domains.
        /// </summary>
        /// <param name="sender">The object that originated the event.</param>
        /// <param name="e">Provides data for the event.</param>
        private void HandleDomainParametersChanged(object sender, ParametersEventArgs<Address> e)
        {
            Address id = e.Id;
            // Only routes of this client inside the changed domain are relinked. Each one is fully
            // detached and then reattached.
            foreach (Route route in RouteDatabase.Instance.GetRoutesOfClient(ClientId).WithinDomain(id))
            {
                ParameterControlLinker.ReattachControllers(route);
            }
        }
    }
}
