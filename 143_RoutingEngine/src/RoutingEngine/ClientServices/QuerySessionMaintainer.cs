/*
 * Turns domain manager and routing server events into batched calls on the query session update
 * handlers. Each event handler wraps or forwards its event args into one of two Batcher instances.
 * When a batcher delivers an array, ProcessUpdates splits it into runs of consecutive items of the
 * same runtime type and hands each run to the first processor whose CanProcess accepts that type.
 * Subscriptions happen in the constructor only when the session context has a routing context.
 * Dispose tears down the batchers, unsubscribes and clears the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// This class maintains query sessions.
    /// Changes in the network can make sent query results invalid.
    /// The role of this class is to batch network updates and pass them to the query session update handlers.
    /// </summary>
    internal sealed class QuerySessionMaintainer : DisposableObject
    {
        #region data

        /// <summary>
        /// Set to null by Dispose. The event handlers use ?. so that events arriving afterwards are
        /// dropped rather than failing.
        /// </summary>
        private Batcher<object> _domainManagerUpdateBatcher;
        private Batcher<object> _routingServerUpdateBatcher;
        /// <summary>
        /// The first processor that accepts a type wins. The three domain manager processors each
        /// accept a different type, so their order does not change which one is chosen.
        /// </summary>
        private readonly IEnumerable<UpdatesProcessor> _domainManagerUpdatesProcessors;
        private readonly IEnumerable<UpdatesProcessor> _routingServerUpdatesProcessors;

        #endregion

        #region Constructor

        public QuerySessionMaintainer(
            IHandlesRoutingServerUpdates routingServerUpdatesHandler,
            IHandlesDomainManagerUpdates domainManagerUpdatesHandler,
            ISessionContext sessionContext)
        {
            this.RoutingServerUpdatesHandler = routingServerUpdatesHandler;
            this.DomainManagerUpdatesHandler = domainManagerUpdatesHandler;
            this.SessionContext = sessionContext;
            _domainManagerUpdatesProcessors = new List<DomainManagerUpdatesProcessor>()
            {
                new DomainNameChangesProcessor(),
                new DomainStatusChangesProcessor(),
                new DomainUnregistrationsProcessor()
            };

            _routingServerUpdatesProcessors = new List<RoutingServerUpdatesProcessor>()
            {
                new RouteMadeUpdatesProcessor(),
                new RouteUnmadeUpdatesProcessor()
            };
            // Batchers are created before SubscribeToEvents runs, so every event raised after
            // subscription has a batcher to receive it. The two batchers differ only in name,
            // callback and last argument.
            this._domainManagerUpdateBatcher = new Batcher<object>(
                "QuerySessionMaintainer.Domains",
                null,
                this.DomainManagerUpdatesReady,
                1000);
            this._routingServerUpdateBatcher = new Batcher<object>(
                "QuerySessionMaintainer.Routes",
                null,
                this.RoutingServerUpdatesReady,
                50);
            SubscribeToEvents();
        }

        #endregion

        /// <summary>
        /// Gets the update handler for `RoutingServer` updates.
        /// </summary>
        public IHandlesRoutingServerUpdates RoutingServerUpdatesHandler { get; private set; }

        /// <summary>
        /// Gets the update handler for `DomainManager` updates.
        /// </summary>
        public IHandlesDomainManagerUpdates DomainManagerUpdatesHandler { get; private set; }


        /// <summary>
        /// Gets the client session services.
        /// </summary>
        public ISessionContext SessionContext { get; private set; }

        private void SubscribeToEvents()
        {
            // Without a routing context nothing is subscribed, and UnsubscribeFromEvents makes the same
            // check, so unsubscribing matches subscribing.
            Router routingContext = this.SessionContext?.RoutingContext;
            if ((object) routingContext == null)
            {
                return;
            }

            // Domain events come from the process-wide NetManager instance, while route events
            // come from the routing server of this session's routing context.
            DomainsManager domains = NetManager.Instance.Domains;
            domains.DomainRegistered += this.OnDomainRegistered;
            domains.DomainUnregistered += this.OnDomainUnregistered;
            domains.DomainNetworkStatusChanged += this.OnDomainNetworkStatusChangedHandler;
            domains.DomainNameChanged += this.OnDomainNameChanged;
            domains.DomainLayersChanged += this.OnDomainSystemModulationChangedHandler;
            domains.DomainGroupChanged += this.OnDomainGroupChanged;
            RoutingServer routingServer = routingContext.RoutingServer;
            routingServer.RouteMade += this.OnRouteMade;
            routingServer.RouteUnmade += this.OnRouteUnmade;
        }

        private void UnsubscribeFromEvents()
        {
            Router routingContext = this.SessionContext?.RoutingContext;
            if ((object) routingContext == null)
            {
                return;
            }

            DomainsManager domains = NetManager.Instance.Domains;
            domains.DomainRegistered -= this.OnDomainRegistered;
            domains.DomainUnregistered -= this.OnDomainUnregistered;
            domains.DomainNetworkStatusChanged -= this.OnDomainNetworkStatusChangedHandler;
            domains.DomainNameChanged -= this.OnDomainNameChanged;
            domains.DomainLayersChanged -= this.OnDomainSystemModulationChangedHandler;
            domains.DomainGroupChanged -= this.OnDomainGroupChanged;
            RoutingServer routingServer = routingContext.RoutingServer;
            routingServer.RouteMade -= this.OnRouteMade;
            routingServer.RouteUnmade -= this.OnRouteUnmade;
        }

        #region Event Handling

        /// <summary>
        /// Registration, layer and group events carry no payload into the batch; only the update
        /// type is kept, and DomainUnregistrationsProcessor ignores these.
        /// </summary>
        private void OnDomainRegistered(object sender, RegistrationEventArgs<Address> e)
        {
            this._domainManagerUpdateBatcher?.AddData(
                new DomainUnregistrationsProcessor.DomainManagerUpdate(
                    DomainUnregistrationsProcessor.DomainManagerUpdateType.DomainRegistered,
                    null));
        }

        private void OnDomainUnregistered(object sender, RegistrationEventArgs<Address> e)
        {
            this._domainManagerUpdateBatcher?.AddData(
                new DomainUnregistrationsProcessor.DomainManagerUpdate(
                    DomainUnregistrationsProcessor.DomainManagerUpdateType.DomainUnregistered,
                    e));
        }

        /// <summary>
        /// Status and name change args go into the batch unwrapped, so their runtime type alone
        /// selects DomainStatusChangesProcessor or DomainNameChangesProcessor.
        /// </summary>
        private void OnDomainNetworkStatusChangedHandler(object sender, NetworkStatusEventArgs<Address> e)
        {
            this._domainManagerUpdateBatcher?.AddData(e);
        }

        private void OnDomainNameChanged(object sender, NameChangedEventArgs<Address> e)
        {
            this._domainManagerUpdateBatcher?.AddData(e);
        }

        private void OnDomainSystemModulationChangedHandler(object sender, LayersEventArgs<Address> e)
        {
            this._domainManagerUpdateBatcher?.AddData(
                new DomainUnregistrationsProcessor.DomainManagerUpdate(
                    DomainUnregistrationsProcessor.DomainManagerUpdateType.DomainLayersChanged,
                    null));
        }

        private void OnDomainGroupChanged(object sender, DomainGroupingEventArgs e)
        {
            this._domainManagerUpdateBatcher?.AddData(
                new DomainUnregistrationsProcessor.DomainManagerUpdate(
                    DomainUnregistrationsProcessor.DomainManagerUpdateType
                        .DomainGroupChanged,
                    null));
        }

        /// <summary>
        /// Only the route is kept. The wrapper type is what tells the route made runs apart from
        /// the route unmade runs.
        /// </summary>
        private void OnRouteMade(object sender, RouteEventArgs e)
        {
            this._routingServerUpdateBatcher?.AddData(
                new RouteMadeUpdatesProcessor.RouteMadeUpdate(e.Route));
        }

        private void OnRouteUnmade(object sender, RouteEventArgs e)
        {
            this._routingServerUpdateBatcher?.AddData(
                new RouteUnmadeUpdatesProcessor.RouteUnmadeUpdate(e.Route));
        }

        /// <summary>
        /// Both batch callbacks end here. A missing handler, or one whose HasValidProcessingData is
        /// false, drops the whole batch.
        /// </summary>
        private void ProcessUpdates(object[] itemsToProcessRaw,
            IEnumerable<UpdatesProcessor> handlers, IHandlesUpdates updatesHandler)
        {
            List<UpdatesProcessor> handlerTable = handlers.ToList();
            if (updatesHandler == null || !updatesHandler.HasValidProcessingData)
            {
                return;
            }

            int i = 0;
            bool stopProcessing = false;
            while (i < itemsToProcessRaw.Length)
            {
                UpdateTypeMatcher argInfo = new UpdateTypeMatcher();
                // Runs are split by exact runtime type. For a batch of [name, name, status,
                // wrapper, name], the runs are items 0-1, 2, 3 and 4, giving four processor calls,
                // two of them to DomainNameChangesProcessor.
                argInfo.Type = itemsToProcessRaw[i].GetType();
                // Find end of this argtype.
                int j = i + 1;
                while (j < itemsToProcessRaw.Length && itemsToProcessRaw[j].GetType() == argInfo.Type) j++;
                // List.Find returns null when no processor accepts the type, and that run is
                // skipped.
                UpdatesProcessor handler = handlerTable.Find(argInfo.Match);
                if (handler != null)
                {
                    // Once any processor has returned true, the remaining domain manager
                    // processors are skipped for this batch, but routing server processors still
                    // run. In the example above, if the wrapper run returned true, the final name
                    // run would be skipped.
                    if (!stopProcessing || !handler.IsDomainManagerUpdatesProcessor)
                    {
                        // The segment shares the batch array instead of copying it.
                        stopProcessing |= handler.ProcessUpdates(
                            new ArraySegment<object>(itemsToProcessRaw, i, j - i),
                            updatesHandler);
                    }
                }

                i = j;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Batchers are disposed and nulled only on explicit disposal. Unsubscribing and
                // clearing references happen on either path.
                if (disposing)
                {
                    if (this._domainManagerUpdateBatcher != null)
                    {
                        this._domainManagerUpdateBatcher.Dispose();
                        this._domainManagerUpdateBatcher = null;
                    }

                    if (this._routingServerUpdateBatcher != null)
                    {
                        this._routingServerUpdateBatcher.Dispose();
                        this._routingServerUpdateBatcher = null;
                    }
                }

                // This must run before SessionContext is cleared, because UnsubscribeFromEvents
                // reads the routing context through it and would otherwise return without
                // detaching the handlers.
                this.UnsubscribeFromEvents();
                this.RoutingServerUpdatesHandler = null;
                this.DomainManagerUpdatesHandler = null;
                this.SessionContext = null;
            }
            finally
            {
                // The finally block ensures the base class is disposed even if a batcher's Dispose
                // or an unsubscription throws.
                base.Dispose(disposing);
            }
        }

        #region Domain manager updates handling

        /// <summary>
        /// Batcher callback for domain events. The handler is read at call time, so after Dispose
        /// it is null and ProcessUpdates drops the batch.
        /// </summary>
        private void DomainManagerUpdatesReady(object[] updates)
        {
            this.ProcessUpdates(updates, this._domainManagerUpdatesProcessors, this.DomainManagerUpdatesHandler);
        }

        #endregion

        #region RoutingServer updates handling

        private void RoutingServerUpdatesReady(object[] updates)
        {
            this.ProcessUpdates(updates, this._routingServerUpdatesProcessors,
                this.RoutingServerUpdatesHandler);
        }

        #endregion

        /// <summary>
        /// Carries the run's type into a single-argument predicate, which is the form List.Find
        /// needs.
        /// </summary>
        private sealed class UpdateTypeMatcher
        {
            public Type Type;

            public UpdateTypeMatcher()
            {
            }

            internal bool Match(UpdatesProcessor handler)
            {
                return handler.CanProcess(this.Type);
            }
        }
    }
}
