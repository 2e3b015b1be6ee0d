using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Composition;
using System.Dynamic;

using IONet = PRIRORA.IONet;
using RoutingEngine = PRIRORA.RoutingEngine;
using ConsoleIO = PRIRORA.ConsoleIO;
using Severity = PRIRORA.Severity;
using UtilsLib = PRIRORA.UtilsLib;

namespace ConsoleRouting
{
    /// <summary>
    /// Implements the behaviour of the ParameterControl plugin, which attaches
    /// controllers to the parameters at the source and destination of routes.
    /// </summary>
    internal static class ParameterControlSupport
    {

        /// <summary>
        /// Trace output goes under the "ConsoleRouting.ParameterControl" source name, so log
        /// filtering depends on this string staying the same.
        /// </summary>
        private static readonly Severity.SeverityTraceSource trace =
            new Severity.SeverityTraceSource("ConsoleRouting.ParameterControl");

        /// <summary>
        /// One static manager serves every route, so controllers attached for one route stay
        /// visible to later Refresh and Detach calls for the same addresses.
        /// </summary>
        private static readonly ConsoleIO.Control.ParameterControlManager controlManager =
            new ConsoleIO.Control.ParameterControlManager();

        /// <summary>
        /// Attaches controllers to parameters to enable addition information to
        /// be associated with a route and available there.
        /// </summary>
        public static void AttachControllers(RoutingEngine.Route route)
        {
            UtilsLib.PriroraAssert.Assert(route != null, "route != null");
            // Attempt to attach the controllers deemed appropriate for a
            // transport token in the source-address to the control parameters
            // in a tokens comprising the destination-address...
            ConsoleIO.Control.ParameterControlResult result =
                controlManager.Attach(route.Destination.Address, route.Source);

            // A non-None result is only traced at Information level and never thrown, so the
            // second attach below always runs even when the first one fails.
            if (result != ConsoleIO.Control.ParameterControlResult.None)
            {
                // notify the failure for benefit of the console log...
                trace.TraceEvent(TraceEventType.Information, 0,
                    "Attempt to attach controllers at \"{0}\" to parameters at \"{1}\" returned {2}.",
                    route.Destination.Address,
                    route.Source.Address, result);
            }

            // repeat the above, but with reference to the destination this
            // time...
            result = controlManager.Attach(route.Source.Address, route.Destination);

            if (result != ConsoleIO.Control.ParameterControlResult.None)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    "Attempt to attach controllers at \"{0}\" to parameters at \"{1}\" returned {2}.",
                    route.Source.Address,
                    route.Destination.Address, result);
            }
        }
        
        /// <summary>
        /// Updates controllers on active parameters to ensure their
        /// controlled-parameters reflect the origins of the most-recent route.
        /// </summary>
        public static void RefreshControllers(RoutingEngine.Route route)
        {
            UtilsLib.PriroraAssert.Assert(route != null, "route != null");
            // tell any controllers that the route has changed...
            controlManager.Refresh(route.Destination.Address, route.Source);
            // Both directions are refreshed, mirroring the two attach calls, so each end's
            // controllers track the other end.
            controlManager.Refresh(route.Source.Address, route.Destination);
        }

        /// <summary>
        /// Detaches any registered controllers associated with the specified
        /// route's source and destination.
        /// </summary>
        public static void DetachControllers(RoutingEngine.Route route)
        {
            UtilsLib.PriroraAssert.Assert(route != null, "route != null");
            // detach controllers from known active parameters...
            controlManager.Detach(route.Destination.Address, route.Source);
            // Detach uses the same address and authenticated-address pairs as Attach, which is
            // what lets the manager find the controllers it attached.
            controlManager.Detach(route.Source.Address, route.Destination);
        }

        /// <summary>
        /// Detaching first means controllers are rebuilt from current parameters rather than
        /// layered on top of stale ones.
        /// </summary>
        public static void ReattachControllers(RoutingEngine.Route route)
        {
            UtilsLib.PriroraAssert.Assert(route != null, "route != null");
            DetachControllers(route);
            AttachControllers(route);
        }
    }
}
