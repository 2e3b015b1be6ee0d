/*
 * Blocks the unmaking of existing routes when the base class's GetLockedDownAddress finds a
 * locked-down address for the route. Each blocked attempt becomes a status warning that names the
 * source, the destination and the address that caused it. The lockdown check runs once to answer
 * whether unmaking is inhibited, and again in the handler to get the address back.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.ConsoleRouting.Lockdown;

namespace ConsoleRouting
{
  // Inhibits unmaking an existing route whose source or destination is under lock-down.
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export(typeof(IInhibitsUnrouting))]
  internal sealed class UnroutingLockdownEnforcer : LockdownEnforcer, IInhibitsUnrouting
   {
    public UnroutingLockdownEnforcer() { }

    private static readonly TraceSource s_log = new SeverityTraceSource("ConsoleRouting.UnroutingLockdownEnforcer");

    /// <summary>
    /// The address is discarded here, because only whether one was found decides inhibition.
    /// </summary>
    bool IInhibitsUnrouting.InhibitsUnmakingExistingRoute(Route route) => GetLockedDownAddress(route, out _);

    void IInhibitsUnrouting.HandleInhibitedUnmakingExistingRoute(Route route)
     {
      // Lockdown state can change between the inhibit check and this call, so the address is
      // looked up again; if none is found, an error is traced and no warning is produced.
      if (!GetLockedDownAddress(route, out var address))
       {
        string decoratedRoute = route.ToDecoratedString();
        s_log.TraceEvent(TraceEventType.Error, 0, $"HandleInhibitedRoute({decoratedRoute}) inhibited, but neither source nor destination is subject to lock-down.");
        return;
       }

      LockdownEnforcer.GenerateStatusWarning(BuildWarningMessage(route, address));
     }

    private string BuildWarningMessage(Route route, Address lockedDown)
     {
      PriroraAssert.Assert(route != null);
      string src = GetStringForDisplay(route.Source.Address);
      string dst = GetStringForDisplay(route.Destination.Address);
      var locked = GetStringForDisplay(lockedDown);
      return $"Inhibited unmaking route {src} -> {dst} because {locked} is locked-down.";
     }
   }
}
