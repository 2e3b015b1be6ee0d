using System.Collections.Generic;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance
{
    /// <summary>
    /// A query session that the QuerySessionMaintainer passes the network's batched updates to.
    /// </summary>
    public interface IHandlesUpdates
    {
        /// <summary>False while the session has no subjects: its batches are dropped.</summary>
        bool HasValidProcessingData { get; }
    }

    /// <summary>Takes the domain manager's batched updates (see the domain manager update processors).</summary>
    public interface IHandlesDomainManagerUpdates : IHandlesUpdates
    {
        void HandleDomainNamesChanged(List<NameChangedEventArgs<Address>> nameChangedEventArgs);

        void HandleDomainStatusChanged(List<NetworkStatusEventArgs<Address>> networkStatusEventArgs);

        /// <summary>True when the unregistered domain ended the session: the rest of the batch is skipped.</summary>
        bool HandleDomainUnregistered(Address deregisteredAddress);

        /// <summary>Called after a batch's unregistrations, when none ended the session.</summary>
        void HandleDomainUnregistrationsFinished();
    }

    /// <summary>Takes the routing server's batched route updates.</summary>
    public interface IHandlesRoutingServerUpdates : IHandlesUpdates
    {
        void HandleRoutesMade(List<Route> routes);

        void HandleRoutesUnmade(List<Route> routes);
    }
}
