/*
 * Blocks the making of new routes when the base class's GetLockedDownAddress finds a locked-down
 * address on them, and reports each blocked route as a status warning. MEF creates one shared
 * instance per container. The prepare and cleanup hooks do nothing.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.Lockdown
{
 [PartCreationPolicy(CreationPolicy.Shared)]
 [Export(typeof(IInhibitsRouting))]
 public sealed class RoutingLockdownEnforcer : LockdownEnforcer, IInhibitsRouting
  {
   private RoutingLockdownEnforcer() { }

   private static readonly TraceSource s_log = new SeverityTraceSource("ConsoleRouting.RoutingLockdownEnforcer");

   void IInhibitsRouting.HandlePrepare() { }

   bool IInhibitsRouting.IsRouteInhibited(Route route) => GetLockedDownAddress(route, out _);

   void IInhibitsRouting.HandleInhibitedRoute(Route route)
    {
     // The lockdown state can change after IsRouteInhibited answered, so this checks again; if no
     // locked-down address remains, only an error trace is written.
     if (!GetLockedDownAddress(route, out var address))
      {
       string decoratedRoute = route.ToDecoratedString();
       s_log.TraceEvent(TraceEventType.Error, 0, $"HandleInhibitedRoute({decoratedRoute}) inhibited, but neither source nor destination is subject to lock-down.");
       return;
      }

     GenerateStatusWarning(BuildWarningMessage(route, address));
    }

   void IInhibitsRouting.HandleCleanup() { }

   private string BuildWarningMessage(Route route, Address lockedDown)
    {
     PriroraAssert.Assert(route != null);
     string src = GetStringForDisplay(route.Source.Address);
     string dst = GetStringForDisplay(route.Destination.Address);
     var locked = GetStringForDisplay(lockedDown);
     return $"Inhibited making route {src} -> {dst} because {locked} is locked-down.";
    }
  }
}
