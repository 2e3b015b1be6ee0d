using System;
using PRIRORA.IONet;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RoutingEngine
{
    public sealed partial class RoutingServer
    {
        /// <summary>
        /// Unmakes the routes of the client that lie within the domain at
        /// <paramref name="scopeAddress"/> and pass <paramref name="filter"/> (all when it is
        /// null); each route that is not unmade is reported through
        /// <paramref name="reportFailureAction"/>.
        /// </summary>
        private Result[] UnmakeRoutesOfClientWithinDomain(HostID clientId, Address scopeAddress, Action<string> reportFailureAction,
            Func<Route, bool> filter, string caller)
        {
            _router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"UnmakeRoutesOfClientWithinDomain({clientId}, {scopeAddress}, {caller})");
            var results = CommonUnmakeRoutes(() => RouteDatabase.Instance.GetRoutesOfClient(clientId).WithinDomain(scopeAddress)
                                                                 .Where(route => filter == null || filter(route)).ToArray(),
                                             true, caller);
            foreach (var failed in results.Where(pair => pair.Value != Result.Ok))
            {
                reportFailureAction?.Invoke($"Failed to unmake route {failed.Key}: {failed.Value}.");
            }
            return results.Values.ToArray();
        }
    }
}
