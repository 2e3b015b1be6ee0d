/*
 * Declares the contracts shared by Dante routing: change announcements for slot assignments,
 * indexed routables wrapping receive and transmit channels, callbacks for routing activity, and a
 * check for whether subscription changes are suppressed.
 */
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using System.Collections.Generic;

namespace PRIRORA.DanteRouting
{
    public interface IAnnouncesDeviceTerminalSlotAssignmentChanges
    {
        event System.EventHandler<IONet.RegistrationEventArgs<IONet.Address>> DeviceTerminalSlotAssignmentsChanged;
    }

    /// <summary>
    /// A destination is an indexed routable backed by a Dante receive channel; the source below is
    /// backed by a transmit channel.
    /// </summary>
    public interface IDanteAudioDest : IRoutable, IIndexed<int>
    {
        RxChannel RxChannel { get; }
    }

    public interface IDanteAudioSource : IRoutable, IIndexed<int>
    {
        TxChannel TxChannel { get; }
    }

    public interface IHandlesDanteNetworkRoutingActivity
    {
        /// <summary>
        /// Each unmade route is given with its Result, along with the host ID of the client
        /// concerned.
        /// </summary>
        void HandleRoutesUnmade(Dictionary<Route, Result> unmadeRoutes, HostID clientId);
        void HandleRouteReplaced(Route replacedRoute, HostID clientId);
        void HandleNoSubscription(IDanteAudioDest danteDest);
    }

    public interface ISuppressesDanteSubscriptionModification
    {
        bool IsDanteSubscriptionModificationSuppressed();
    }
}
