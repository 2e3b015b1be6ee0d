/*
 * Links parameter controllers to both ends of a route through one shared ParameterControlManager.
 * Each operation runs in two directions: controllers at the destination address are paired with
 * the route source, then controllers at the source address with the destination. Attach results
 * other than Ok are written to a trace source rather than raised. In this program, routes are
 * attached when made, refreshed when adjusted, detached when unmade, and reattached when domain
 * parameters change.
 */
using System.Diagnostics;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;

namespace ConsoleRouting
{
    static class ParameterControlLinker
    {
         private static readonly SeverityTraceSource SourceTraceSource = new SeverityTraceSource("ConsoleRouting.ParameterControl");
        private static readonly ParameterControlManager ParameterControlManager = new ParameterControlManager();
        public static void AttachControllers(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            ParameterControlResult controllersAttached = ParameterControlManager.Attach(route.Destination.Address, route.Source);
            if (controllersAttached != ParameterControlResult.Ok)
            {
                SourceTraceSource.TraceEvent(TraceEventType.Information, 0, @"Attempt to attach controllers at ""{0}"" to parameters at ""{1}"" returned {2}.", route.Destination.Address, route.Source.Address, controllersAttached);
            }
            // The reverse direction is attempted even when the first attach did not return Ok, so
            // one failing end does not block the other.
            controllersAttached = ParameterControlManager.Attach(route.Source.Address, route.Destination);
            if (controllersAttached != ParameterControlResult.Ok)
            {
                SourceTraceSource.TraceEvent(TraceEventType.Information, 0, @"Attempt to attach controllers at ""{0}"" to parameters at ""{1}"" returned {2}.", route.Source.Address, route.Destination.Address, controllersAttached);
            }
        }
        public static void RefreshControllers(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            ParameterControlManager.Refresh(route.Destination.Address, route.Source);
            ParameterControlManager.Refresh(route.Source.Address, route.Destination);
        }
        public static void DetachControllers(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            ParameterControlManager.Detach(route.Destination.Address, route.Source);
            ParameterControlManager.Detach(route.Source.Address, route.Destination);
        }
        public static void ReattachControllers(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            // Detach must come first: in the opposite order the route would end with its
            // controllers removed.
            DetachControllers(route);
            AttachControllers(route);
        }
    }
}
