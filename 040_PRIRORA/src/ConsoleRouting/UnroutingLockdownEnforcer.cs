/*
 * Stops the routing engine from unmaking a route while its source or destination is locked down,
 * and tells the user why. The engine asks InhibitsUnmakingExistingRoute, which answers with the
 * base class's GetLockedDownAddress check. HandleInhibitedUnmakingExistingRoute then repeats that
 * check to learn which address is locked. It posts a status warning built from the display strings
 * of both route ends and of that address.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;

using RoutingEngine = PRIRORA.RoutingEngine;
using IONet = PRIRORA.IONet;
using UtilsLib = PRIRORA.UtilsLib;
using ConsoleIO = PRIRORA.ConsoleIO;
using Composition = PRIRORA.UtilsLib.Platform.Composition;
using Lockdown = PRIRORA.ConsoleRouting.Lockdown;
using Severity = PRIRORA.Severity;

namespace ConsoleRouting
{
    /// <summary>
    /// Inhibits unmaking routes whose source or destination is locked-down.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(RoutingEngine.IInhibitsUnrouting))]
    internal sealed class UnroutingLockdownEnforcer : Lockdown.LockdownEnforcer, RoutingEngine.IInhibitsUnrouting
    {
        private static readonly TraceSource trace = new Severity.SeverityTraceSource(
            "ConsoleRouting.UnroutingLockdownEnforcer");

        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through
        /// IInhibitsUnrouting. The locked-down address found is discarded because only the
        /// yes-or-no answer is needed.
        /// </summary>
        bool RoutingEngine.IInhibitsUnrouting.InhibitsUnmakingExistingRoute(RoutingEngine.Route route)
        {
            IONet.Address lockdownAddress;
            return GetLockedDownAddress(route, out lockdownAddress);
        }

        void RoutingEngine.IInhibitsUnrouting.HandleInhibitedUnmakingExistingRoute(RoutingEngine.Route route)
        {
            IONet.Address lockdownAddress;

            if (!GetLockedDownAddress(route, out lockdownAddress))
            {
                // should never happen because we wouldn't have received the callback
                // unless one participant or other was locked-down...
                var routeStr = route.ToDecoratedString(IONet.DecoratedStringFlags.IncludeRoutedSignal);
                // The error is traced and no status warning is posted, since there is no
                // locked-down address to name in it.
                trace.TraceEvent(TraceEventType.Error, 0, "HandleInhibitedRoute(" + routeStr + ") inhibited, but neither source nor destination is subject to lock-down.");
                return;
            }

            Lockdown.LockdownEnforcer.GenerateStatusWarning(BuildInhibitedMessage(route, lockdownAddress));
        }

        private string BuildInhibitedMessage(RoutingEngine.Route route, IONet.Address lockedDownAddress)
        {
            UtilsLib.PriroraAssert.Assert(route != null);
            string sourceStr = GetStringForDisplay(route.Source.Address);
            string destStr = GetStringForDisplay(route.Destination.Address);
            string lockedDownStr = GetStringForDisplay(lockedDownAddress);
            // Gives, for example, "Inhibited unmaking route A -> B because B is locked-down.",
            // where each name comes from GetStringForDisplay.
            return "Inhibited unmaking route " + sourceStr + " -> " + destStr + " because " + lockedDownStr + " is locked-down.";
        }
    }
}
