/*
 * Collects domain and route events into two Batcher queues and replays each flushed batch against
 * a query session. Constructing it subscribes to six domain-manager events and two routing-server
 * events, but only when the session has a routing context. Each handler wraps or forwards its
 * event args into the matching batcher. ProcessModifications splits a batch into runs of items
 * with the same runtime type and gives each run to the first SolutionOptionsPaneEditor in the
 * relevant list whose SplitFunction accepts that type. Dispose stops the batchers, unsubscribes
 * using the session's context and drops the session.
 */
namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Groups;
    using PRIRORA.RoutingEngine;
    using PRIRORA.RoutingEngine.ClientServices;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Batches domain and route changes and forwards them to a query session.
    /// </summary>
    internal sealed class ResourceListPaneEditor : DisposableObject
    {
        private Batcher<object> domainBatcher;
        private Batcher<object> routeBatcher;
        /// <summary>
        /// Order matters because List.Find returns the first operation whose SplitFunction accepts
        /// a type.
        /// </summary>
        private readonly List<SolutionOptionsPaneEditor> domainOperations;
        private readonly List<SolutionOptionsPaneEditor> routeOperations;
        private OptionsSetPaneEditor session;

        public ResourceListPaneEditor(OptionsSetPaneEditor session)
        {
            this.Session = session;
            this.domainOperations = new List<SolutionOptionsPaneEditor> { new DriveManagerPaneEditor(), new WindowAttributePaneEditor(), new IconLoaderPaneEditor() };
            this.routeOperations = new List<SolutionOptionsPaneEditor> { new SolutionSetPaneEditor(), new ImageDesignerPaneEditor() };

            this.domainBatcher = new Batcher<object>("QuerySessionMaintainer.Domains", null, this.ProcessDomainModifications, 1000);
            this.routeBatcher = new Batcher<object>("QuerySessionMaintainer.Routes", null, this.ProcessRouteModifications, 50);

            this.Subscribe(this.Session?.Context);
        }

        public OptionsSetPaneEditor Session
        {
            get { return this.session; }
            private set { this.session = value; }
        }

        private void Subscribe(ISessionContext context)
        {
            // With no session or no routing context nothing is subscribed, and Unsubscribe makes
            // the same check, so it has nothing to undo.
            var routingContext = context?.RoutingContext;
            if (routingContext == null)
            {
                return;
            }

            var domainsManager = NetManager.Instance.Domains;
            domainsManager.DomainRegistered += this.OnDomainRegistered;
            domainsManager.DomainUnregistered += this.OnDomainUnregistered;
            domainsManager.DomainNetworkStatusChanged += this.OnDomainNetworkStatusChanged;
            domainsManager.DomainNameChanged += this.OnDomainNameChanged;
            domainsManager.DomainLayersChanged += this.OnDomainLayersChanged;
            domainsManager.DomainGroupChanged += this.OnDomainGroupChanged;

            var routingServer = routingContext.RoutingServer;
            routingServer.RouteMade += this.OnRouteMade;
            routingServer.RouteUnmade += this.OnRouteUnmade;
        }

        private void Unsubscribe(ISessionContext context)
        {
            var routingContext = context?.RoutingContext;
            if (routingContext == null)
            {
                return;
            }

            var domainsManager = NetManager.Instance.Domains;

            domainsManager.DomainRegistered -= this.OnDomainRegistered;
            domainsManager.DomainUnregistered -= this.OnDomainUnregistered;
            domainsManager.DomainNetworkStatusChanged -= this.OnDomainNetworkStatusChanged;
            domainsManager.DomainNameChanged -= this.OnDomainNameChanged;
            domainsManager.DomainLayersChanged -= this.OnDomainLayersChanged;
            domainsManager.DomainGroupChanged -= this.OnDomainGroupChanged;

            var routingServer = routingContext.RoutingServer;
            routingServer.RouteMade -= this.OnRouteMade;
            routingServer.RouteUnmade -= this.OnRouteUnmade;
        }

        private void OnDomainRegistered(object sender, RegistrationEventArgs<Address> args)
        {
            // Registration, unregistration, layer and group events all become
            // DatabaseLoaderPaneEditor items, so adjacent ones fall into one run for
            // IconLoaderPaneEditor. Only unregistration keeps its args, which that editor reads.
            this.domainBatcher?.AddData(new IconLoaderPaneEditor.DatabaseLoaderPaneEditor(IconLoaderPaneEditor.ToolbarOptionsPaneEditor.currentPath, null));
        }

        private void OnDomainUnregistered(object sender, RegistrationEventArgs<Address> args)
        {
            this.domainBatcher?.AddData(new IconLoaderPaneEditor.DatabaseLoaderPaneEditor(IconLoaderPaneEditor.ToolbarOptionsPaneEditor.currentWindow, args));
        }

        private void OnDomainNetworkStatusChanged(object sender, NetworkStatusEventArgs<Address> args)
        {
            // The ?. turns events that arrive after Dispose has nulled the batcher into no-ops.
            this.domainBatcher?.AddData(args);
        }

        private void OnDomainNameChanged(object sender, NameChangedEventArgs<Address> args)
        {
            this.domainBatcher?.AddData(args);
        }

        private void OnDomainLayersChanged(object sender, LayersEventArgs<Address> args)
        {
            this.domainBatcher?.AddData(new IconLoaderPaneEditor.DatabaseLoaderPaneEditor(IconLoaderPaneEditor.ToolbarOptionsPaneEditor.parentNames, null));
        }

        private void OnDomainGroupChanged(object sender, DomainGroupingEventArgs args)
        {
            this.domainBatcher?.AddData(new IconLoaderPaneEditor.DatabaseLoaderPaneEditor(IconLoaderPaneEditor.ToolbarOptionsPaneEditor.versionSet, null));
        }

        private void OnRouteMade(object sender, RouteEventArgs args)
        {
            // Made and unmade routes are wrapped in different types so they form separate runs for
            // SolutionSetPaneEditor and ImageDesignerPaneEditor.
            this.routeBatcher?.AddData(new SolutionSetPaneEditor.QueueOptionsPaneEditor(args.Route));
        }

        private void OnRouteUnmade(object sender, RouteEventArgs args)
        {
            this.routeBatcher?.AddData(new ImageDesignerPaneEditor.ToolbarLayoutPaneEditor(args.Route));
        }

        private void ProcessModifications(object[] modifications, List<SolutionOptionsPaneEditor> operations)
        {
            var session = this.Session;
            // The whole batch is dropped when there is no session or its ToggleImage is false.
            if (session == null || !session.ToggleImage)
            {
                return;
            }

            // Runs are consecutive only. For [name, name, status, name] the runs are [0,2), [2,3)
            // and [3,4), so the name editor is called twice and item order across runs is kept.
            int localIx = 0;
            bool clientAutoUpdateNeeded = false;
            while (localIx < modifications.Length)
            {
                var type = modifications[localIx].GetType();
                var upperExclusive = localIx;
                // The empty body only advances upperExclusive to the first index whose type
                // differs, or to the end.
                while (++upperExclusive < modifications.Length && modifications[upperExclusive].GetType() == type)
                {
                }

                var operation = operations.Find(candidate => candidate.SplitFunction(type));
                // A run with no matching operation is skipped. Once any operation has returned
                // true, later runs whose operation has ListDomain true are skipped too. All three
                // domain operations have it set, so after IconLoaderPaneEditor returns true the
                // rest of that domain batch is ignored; the route operations have it false.
                if (operation != null && (!clientAutoUpdateNeeded || !operation.ListDomain))
                {
                    clientAutoUpdateNeeded |= operation.ConnectDevice(new ArraySegment<object>(modifications, localIx, upperExclusive - localIx), session);
                }

                localIx = upperExclusive;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (this.domainBatcher != null)
                    {
                        this.domainBatcher.Dispose();
                        this.domainBatcher = null;
                    }

                    if (this.routeBatcher != null)
                    {
                        this.routeBatcher.Dispose();
                        this.routeBatcher = null;
                    }
                }

                // Unsubscribe needs the session's context, so it runs before Session is cleared,
                // whether or not disposing is true.
                this.Unsubscribe(this.Session?.Context);
                this.Session = null;
            }
            finally
            {
                // In finally so base disposal still happens if unsubscribing throws.
                base.Dispose(disposing);
            }
        }

        private void ProcessDomainModifications(object[] modifications)
        {
            this.ProcessModifications(modifications, this.domainOperations);
        }

        private void ProcessRouteModifications(object[] modifications)
        {
            this.ProcessModifications(modifications, this.routeOperations);
        }
    }
}
