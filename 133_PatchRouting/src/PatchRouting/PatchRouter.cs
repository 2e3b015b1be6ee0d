using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;

namespace PatchRouting
{
	/// <summary>
	/// Defines a class to route patching.
	/// </summary>
	internal class PatchRouter
	{
		#region Fields and Properties

		/// <summary>
		/// Trace source for this class.
		/// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("PatchRoutingRouter", SourceLevels.Warning);

        /// <summary>
        /// Routing behaviour for the routes.
        /// </summary>
        private static readonly RoutingBehaviour behaviour = new RoutingBehaviour(FailurePolicy.PersistData, ReplaceMode.None, false);

		#endregion

		#region Methods

        /// <summary>
        /// Clears and remakes routes for every patch. A destination that is already routed from the
        /// requested source is left untouched. All clears run before any makes, so a destination is
        /// freed before its new route is requested.
        /// </summary>
        public void ApplyPatches(List<AddressPair> patches)
        {
            var routesToClear = new List<AddressPair>();
            var routesToMake = new List<AddressPair>();

            foreach (var patch in patches)
            {
                // Remove any existing routes to the given destination
                var existing = RouteDatabase.Instance.GetRoutesToOrFrom(patch.DestAddress).FirstOrDefault();
                // Only the first existing route on the destination is considered. Any further
                // routes to or from that address are not cleared.
                // A fully masked source with no existing route has nothing to clear or make.
                if (existing == null && patch.SourceAddress.IsFullyMasked)
                    continue;
                if (existing != null)
                {
                    // Redundancy fix. If source address is masked then don't remove routes but ensure correct destination address.
                    if (patch.SourceAddress.IsFullyMasked)
                    {
                        // A fully masked source only clears the existing route. The patch itself
                        // is not queued, so the destination is left unrouted.
                        routesToClear.Add(new AddressPair(existing.Source.Address, existing.Destination.Address));
                        continue;
                    }
                    // The destination already carries this source, so neither a clear nor a make
                    // is needed.
                    if (existing.UsesAddress(patch.SourceAddress))
                        continue;

                    routesToClear.Add(new AddressPair(existing.Source.Address, existing.Destination.Address));
                }

                // Check for duplicate destination addresses
                var clash = routesToMake.FirstOrDefault(p => p.DestAddress.Equals(patch.DestAddress));
                // When two patches target the same destination, the later one replaces the
                // earlier. For example, A to X followed by B to X makes only B to X.
                if (clash != null)
                {
                    routesToMake.Remove(clash);
                    trace.TraceEvent(TraceEventType.Warning, 0, "Not making route from {0} to {1} because it clashes with another new route.", clash.SourceAddress, clash.DestAddress);
                }

                routesToMake.Add(patch);
            }

            // Clear routes 
            ClearRoutes(routesToClear);

            // Make routes
            MakeRoutes(routesToMake);
        }

		/// <summary>
        /// Removes the routes in the given patching list.
		/// </summary>
        /// <param name="patches">List of patches to remove.</param>
        private static void ClearRoutes(List<AddressPair> patches) {
            foreach (var patch in patches)
                Router.Instance.RoutingServer.UnmakeRoutes(patch.SourceAddress, patch.DestAddress, "patch routing");
        }

        /// <summary>
        /// Creates and applies patches in the given patching list.
        /// </summary>
        /// <param name="patches">List of patches to create and apply.</param>
        private static void MakeRoutes(List<AddressPair> patches) {
            // Sources and destinations are passed as two parallel sequences from the same list, so
            // their order must stay paired. An empty list still issues one request.
            var specifier = new AddressedRoutesSpecifier(patches.Select(g => g.SourceAddress), patches.Select(g => g.DestAddress)) {
                Behaviour = behaviour,
                ClientId = NetManager.Instance.LocalId
            };

            Router.Instance.RoutingServer.MakeRoutes(specifier);
        }

        #endregion
    }
}
