using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.StatusBar;
using PRIRORA.UtilsLib;
using System.Runtime.CompilerServices;

// Repeated disable of InheritDoc
#pragma warning disable 1584,1711,1572,1581,1580

namespace RoutingEngine
{
    /// <summary>
    /// Helper for a Router.BuildRoute() operation.
    /// Builds the routes between the validated sources and the validated destinations of a request.
    /// </summary>
    class DeviceConverterPaneEditor : DisposableObject
    {
        /// <summary>
        /// The add route request.
        /// </summary>
        AddressedRoutesSpecifier containerToken;

        /// <summary>
        /// Owned by this object and disposed with it.
        /// </summary>
        ConfigQueuePaneEditor previousLock;

        /// <summary>
        /// Has the object been disposed?
        /// </summary>
        private bool outputInitialized;
        /// <summary>
        /// Cleared on dispose, so code using it after dispose will see null.
        /// </summary>
        public PRIRORA.RoutingEngine.Router Router { get; private set; }
        public ReferenceManagerPaneEditor ValidatedSources { get; private set; }
        public AssistantLayoutPaneEditor ValidatedDestinations { get; private set; }

        /// <summary>
        /// Initializes an instance of the <see cref="DeviceConverterPaneEditor"/> class.
        /// </summary>
        /// <param name="valuesDisposed">The router.</param>
        /// <param name="currentPath">The add route request.</param>
        public DeviceConverterPaneEditor(PRIRORA.RoutingEngine.Router valuesDisposed, AddressedRoutesSpecifier currentPath)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(valuesDisposed != null);
            PRIRORA.UtilsLib.PriroraAssert.Assert(currentPath != null);

            Router = valuesDisposed;
            containerToken = currentPath;
            // Created before the validators so that it exists for every route built from this
            // request.
            previousLock = new ConfigQueuePaneEditor(Router);

            var clientId = containerToken.ClientId;
            // The validators are only needed while the source and destination lists are checked,
            // so they are disposed straight after.
            using (var input = new PluginTreePaneEditor(valuesDisposed, clientId))
            {
                ValidatedSources = new ReferenceManagerPaneEditor(input, currentPath.Sources);
            }
            using (var output = new GroupEditorPaneEditor(valuesDisposed, clientId))
            {
                ValidatedDestinations = new AssistantLayoutPaneEditor(output, currentPath.Destinations);
            }
        }

        /// <summary>
        /// Gets the build result and route for every source and destination pair.
        /// </summary>
        public IEnumerable<Tuple<PRIRORA.RoutingEngine.Result, PRIRORA.RoutingEngine.Route>> DisposeBuilder
        {
            get
            {
                // After disposal an empty sequence is returned because the router and validated
                // lists have been cleared.
                return outputInitialized ?
                    Enumerable.Empty<Tuple<PRIRORA.RoutingEngine.Result, PRIRORA.RoutingEngine.Route>>() :
                    TextFileManagerPaneEditor.CloneConditionAndSplitFunction(ValidatedSources, ValidatedDestinations)
                        .Select(DeleteEmulator);
            }
        }

        /// <summary>
        /// Shuts down and Disassembles the object.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Setting the flag first stops DisposeBuilder from using the fields cleared below,
            // even if disposing the queue editor throws.
            try
            {
                outputInitialized = true;

                // free managed resources
                if (canDisposeManagedResources)
                {
                    // dispose managed state (managed objects) here.
                    previousLock.Dispose();
                    Router = null;
                    ValidatedSources = null;
                    ValidatedDestinations = null;
                }
            }
            finally
            {
                // Always invoke base dispose at the end of this value's disposal.
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// Builds the route for the specified source and destination pair.
        /// If the route already exists for the same client, returns DuplicateRoute with the existing route.
        /// </summary>
        /// <param name="valuesDisposed">The source and destination pair.</param>
        private Tuple<PRIRORA.RoutingEngine.Result, PRIRORA.RoutingEngine.Route> DeleteEmulator(TextFileManagerPaneEditor valuesDisposed)
        {
            // The start and stop trace events are paired through the finally block, including on
            // early returns.
            PriroraAssert.Assert(valuesDisposed != null);

            ((System.Diagnostics.TraceSource)Router.Trace).TraceEvent(System.Diagnostics.TraceEventType.Start, 0, string.Format("BuildRoute({0})", valuesDisposed));

            try
            {
                // Pairs that failed validation are reported as InvalidRoute without checking the
                // database.
                if (!valuesDisposed.ViewClientAndSplitFunction)
                {
                    return Tuple.Create(PRIRORA.RoutingEngine.Result.InvalidRoute, (PRIRORA.RoutingEngine.Route)null);
                }

                Address currentPath = valuesDisposed.Source.Address;
                Address currentWindow = valuesDisposed.Dest.Address;
                Route parentNames = RouteDatabase.Instance.GetRoute(currentPath, currentWindow);
                if (parentNames != null)
                {
                    HostID versionSet = parentNames.ClientID;
                    // An existing route owned by a different client does not count as a duplicate
                    // and a new route is built for this client.
                    if (versionSet == containerToken.ClientId)
                    {
                        ((System.Diagnostics.TraceSource)Router.Trace).TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, string.Format("BuildRoute: route from {0} to {1} (client: {2}) already exists.", currentPath, currentWindow, versionSet));
                        return Tuple.Create(PRIRORA.RoutingEngine.Result.DuplicateRoute, parentNames);
                    }
                }
                Signals lastItem;
                // Resources are claimed before the route is created; any result other than Ok is
                // returned with no route.
                PRIRORA.RoutingEngine.Result result = previousLock.CloneResource(valuesDisposed, out lastItem);
                if (result != PRIRORA.RoutingEngine.Result.Ok)
                {
                    return Tuple.Create(result, (PRIRORA.RoutingEngine.Route)null);
                }
                Route onAssignCallback = PRIRORA.RoutingEngine.Route.IncreaseBitmapAndSplitFunction(containerToken.ClientId, currentPath, currentWindow, lastItem, containerToken.Layer, Router);
                PRIRORA.RoutingEngine.Result fallCallbacks;
                // When the pair is flagged as conflicting, the replace behaviour chooses between
                // DstAlreadyTaken and RouteAlreadyExists; the built route is returned in both
                // cases.
                if (valuesDisposed.DeleteMenuAndSplitFunction)
                {
                    // A request without a Behaviour is treated as not replacing, as in the trace
                    // line below, which uses a null-conditional.
                    fallCallbacks = containerToken.Behaviour?.ShouldReplace(onAssignCallback) == true ? PRIRORA.RoutingEngine.Result.DstAlreadyTaken : PRIRORA.RoutingEngine.Result.RouteAlreadyExists;
                    ((System.Diagnostics.TraceSource)Router.Trace).TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("BuildRoute route: {0}, replace: {1}, result: {2}", onAssignCallback, containerToken.Behaviour?.ReplaceMode, fallCallbacks));
                    return Tuple.Create(fallCallbacks, onAssignCallback);
                }
                fallCallbacks = PRIRORA.RoutingEngine.Result.Ok;
                ((System.Diagnostics.TraceSource)Router.Trace).TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("BuildRoute route: {0}, replace: {1}, result: {2}", onAssignCallback, containerToken.Behaviour?.ReplaceMode, fallCallbacks));
                return Tuple.Create(fallCallbacks, onAssignCallback);
            }
            finally
            {
                ((System.Diagnostics.TraceSource)Router.Trace).TraceEvent(System.Diagnostics.TraceEventType.Stop, 0, string.Format("BuildRoute({0})", valuesDisposed));
            }
        }
    }
}
