using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    public static class RouteHelpers
    {
        private static HostID localHostId;

        /// <summary>
        /// Is this route created by the client represented by its host ID as 
        /// returned by <see cref="RouteHelpers.GetLocalHostId"/>?
        /// </summary>
        public static bool IsLocallyOwned(this Route route) {
            PriroraAssert.Assert(route != null, "route != null");
            // Only the client ID is compared; the route's endpoints play no part.
            return route.ClientID == GetLocalHostId();
        }

        /// <summary>
        /// Is this route external to our local host ID (IP address not
        /// presently relevant)
        /// </summary>
        public static bool IsExternalRoute(this Route route) {
            PriroraAssert.Assert(route != null, "route != null");
            HostID localHostId = GetLocalHostId();

            // A route is external if either endpoint is on another host, so both must be local for
            // false.
            if (route.Source.Address.HostID != localHostId) return true;
            if (route.Destination.Address.HostID != localHostId) return true;
            return false;
        }

        /// <summary>
        /// A version of NetManager.LocalHostID that is island aware.
        /// </summary>
        public static HostID GetLocalHostId() {
            // The local host ID is read once and cached; the default value means it has not been
            // read yet.
            if (localHostId.Equals(default(HostID))) {
                localHostId = ((Domain)Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost).Address.HostID;
            }
            // If the provider reports a default host ID, it is fetched again on every call and
            // this assert fires.
            PriroraAssert.Assert(!localHostId.Equals(default(HostID)));
            return localHostId;
        }
    }
}
