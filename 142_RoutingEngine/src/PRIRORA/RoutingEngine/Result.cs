using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

namespace PRIRORA.RoutingEngine
{
    /// <summary>
    /// The outcome of a routing operation. UnknownClient is the default value, so an array of
    /// results that nothing filled in reads as UnknownClient.
    /// </summary>
    public enum Result
    {
        UnknownClient = 0,
        Ok,
        GeneralError,
        NotSupported,
        Inhibited,
        InvalidRoute,
        UnknownRoute,
        DuplicateRoute,
        ReplacesExistingRoute,
        ReplacesExistingOrShadowRoute,
        UnknownNode,
        UnknownSource,
        UnknownDestination,
        RestrictedDestination,
        DstAlreadyTaken,
        InsufficientSourcePermission,
        InsufficientDestinationPermission,
        InsufficientResources,
        InsufficientSourceResources,
        InsufficientDestinationResources,
        IncompatibleSignals,
        MismatchedSampleRates,
        NoPath,
        InvalidPath,
        NoStream,
        InvalidStream,
        UnknownStream,
        StreamInUse,
        // The outcomes of Dante routing (050).
        /// <summary>The dest to subscribe has no receive channel, or its channel no device.</summary>
        BadDst,
        /// <summary>The signal streamer could not configure the route (a stream of the wrong signal, or through to through).</summary>
        ErrInternalErrorConfiguringRoute,
        /// <summary>The route is asked of the device and will stand once the device has applied it.</summary>
        RouteConfigureInProgress,
        /// <summary>An address that resolves to no routable.</summary>
        InvalidAddress,
        /// <summary>The route was already made, but its client could not be told.</summary>
        RouteAlreadyMadeClientUpdateFailed,
    }

    /// <summary>What to do when one of several routes being made fails.</summary>
    public enum FailurePolicy
    {
        /// <summary>The failed route is left out; the others go ahead.</summary>
        Abort,
        /// <summary>The route is kept even though it failed.</summary>
        PersistData,
        /// <summary>The route stands until the device's own state replaces it (050's subscription routes).</summary>
        ReversionRouteTransitory,
        /// <summary>A failed route is replaced (the audio server's full replace snapshot loader, 020). Numbered clear of the values above.</summary>
        Replace = 10,
    }

    /// <summary>Which existing routes a new route may replace.</summary>
    public enum ReplaceMode
    {
        None,
        All,
        ExternalOnly,
        // The existing routes to a new route's destination (the audio server's full replace snapshot loader, 020).
        // Numbered clear of the values above.
        ByDestination = 10,
    }

    /// <summary>Lets a component refuse the making of a route.</summary>
    public interface IInhibitsRouting
    {
        void HandlePrepare();
        bool IsRouteInhibited(Route route);
        void HandleInhibitedRoute(Route route);
        void HandleCleanup();
    }

    /// <summary>Lets a component refuse the unmaking of an existing route.</summary>
    public interface IInhibitsUnrouting
    {
        bool InhibitsUnmakingExistingRoute(Route route);
        void HandleInhibitedUnmakingExistingRoute(Route route);
    }

    /// <summary>A client of the router, told what happens to its routes.</summary>
    public interface IRoutingClient
    {
        HostID ClientId { get; }
        void HandleRouteMade(Route route);
        void HandleRouteInitialised(Route route);
        void HandleRouteUnmade(Route route);
        void HandleRouteAdjusted(Route route);
        void HandleMakeRouteFailed(Route failedRoute, Result failureResult);
    }

    /// <summary>Gives routes their display names.</summary>
    public interface IGeneratesRouteName
    {
        string GenerateRouteName(Address sourceAddress, Address destinationAddress);
        string GenerateRouteName(Route route);
    }

    /// <summary>Gives the host that this router runs on.</summary>
    public interface IProvidesLocalHost
    {
        Host LocalHost { get; }
    }

    /// <summary>Something whose data may change and be saved again.</summary>
    public interface IHasMutableData
    {
        bool DataChanged { get; }
    }
}
