using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    /// <summary>
    /// The route requests that wait for a domain to come online before they can be made, with the
    /// name of the domain each waits for.
    /// </summary>
    public sealed class RouteManagerMonitor : Singleton<RouteManagerMonitor>
    {
        private readonly Dictionary<AddressedRoutesSpecifier, string> waitingQueue = new Dictionary<AddressedRoutesSpecifier, string>();

        private RouteManagerMonitor()
        {
        }

        public bool IsRouteInWaitingQueue(AddressedRoutesSpecifier specifier, out string offlineDomain)
        {
            lock (waitingQueue) { return waitingQueue.TryGetValue(specifier, out offlineDomain); }
        }
    }
}
