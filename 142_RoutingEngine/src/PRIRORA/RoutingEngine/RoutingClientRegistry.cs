/*
 * Keeps a process-wide registry of routing clients keyed by host ID. The route event methods look
 * up the client named by route.ClientID and forward the event to it, and they report UnknownClient
 * when no client is registered. ClientCanUnmakeRoute lets a request through when it comes from the
 * route's own client or from the owner of that client's address as recorded in NetManager
 * permissions. Registration must happen before events for a client's routes arrive, because events
 * for a host that is not registered are not delivered.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Permissions;
using PRIRORA.RoutingEngine.Validation;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine {
    public static class RoutingClientRegistry {
        /// <summary>
        /// One shared instance for the whole process, created at type initialisation.
        /// </summary>
        private static readonly Registry<HostID, IRoutingClient> registry = new Registry<HostID, IRoutingClient>();

        private static Registry<HostID, IRoutingClient> Registry {
            get { return registry; }
        }

        public static bool Register(HostID hostID, IRoutingClient routingClient) {
            // The boolean is the Registry's own result for this host ID.
            return Registry.Register(hostID, routingClient);
        }

        public static bool Deregister(HostID hostID) {
            return Registry.Unregister(hostID);
        }

        public static ClientValidator AuthenticateClientWithRespectToAddress(Address clientAddress, Address targetAddress) {
            // No check is done here, and the validator is only built for the two addresses.
            return new ClientValidator(clientAddress, targetAddress);
        }

        internal static Result HandleRouteMade(Route route) {
            PriroraAssert.Assert(route != null, "route is null");
            // A failed lookup is treated as no client, which the null test below relies on.
            var client = Registry.Get(route.ClientID);
            if (client != null) {
                client.HandleRouteMade(route);
                return Result.Ok;
            }
            // The event is dropped, and the caller learns of it only through this result.
            return Result.UnknownClient;
        }

        internal static Result HandleRouteUnmade(Route route) {
            PriroraAssert.Assert(route != null, "route is null");
            var client = Registry.Get(route.ClientID);
            if (client != null) {
                client.HandleRouteUnmade(route);
                return Result.Ok;
            }
            return Result.UnknownClient;
        }

        internal static Result HandleRouteInitialised(Route route) {
            PriroraAssert.Assert(route != null, "route is null");
            var client = Registry.Get(route.ClientID);
            if (client != null) {
                client.HandleRouteInitialised(route);
                return Result.Ok;
            }
            return Result.UnknownClient;
        }

        internal static Result HandleRouteAdjusted(Route route) {
            PriroraAssert.Assert(route != null, "route is null");
            var client = Registry.Get(route.ClientID);
            if (client != null) {
                client.HandleRouteAdjusted(route);
                return Result.Ok;
            }
            return Result.UnknownClient;
        }

        internal static Result HandleMakeRouteFailed(Route route, Result result) {
            PriroraAssert.Assert(route != null, "route is null");
            var client = Registry.Get(route.ClientID);
            if (client != null) {
                // The failure result is forwarded as-is, and the Ok returned here only confirms
                // delivery.
                client.HandleMakeRouteFailed(route, result);
                return Result.Ok;
            }
            return Result.UnknownClient;
        }

        internal static bool ClientCanUnmakeRoute(Address requesterAddress, Route route) {
            PriroraAssert.Assert(route != null, "ClientCanUnmakeRoute: route is null");
            // Allow the host to unmake its own routes
            var clientAddress = new Address(route.ClientID);
            if (clientAddress == requesterAddress) return true;

            var owner = NetManager.Instance.Permissions.GetOwnerOf(clientAddress);
            // The cast to object makes this a plain reference null test, bypassing any overloaded
            // == on the owner's type.
            return (object)owner != null && owner.Address == requesterAddress;
        }
    }
}
