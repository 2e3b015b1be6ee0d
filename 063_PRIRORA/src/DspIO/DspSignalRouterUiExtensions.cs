using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;

namespace DspIO
{
    /// <summary>
    /// Utilties to ease DSP operations on the UI level.
    /// </summary>
    internal static class DspSignalRouterUiExtensions
    {
        /// <summary>
        /// Attempts to perform a specified route on the DSP.
        /// </summary>
        /// <param name="router">DSP service context</param>
        /// <param name="sourceAddress">Domain name representing the source</param>
        /// <param name="dest">Domain name representing the dest</param>
        /// <returns>What happened</returns>
        internal static Result MakeRoute(this PRIRORA.DspIO.DspSignalRouter router, Address sourceAddress,
                                    RoutableLeg<PRIRORA.DspIO.IDspDest> dest)
        {
            // The source is resolved before routing; a failure returns NoSuchSource and the router
            // is never called.
            var source = ResolveSource(router, sourceAddress);
            if (source == null)
            {
                return Result.UnknownSource;
            }

            return router.MakeRoute(source, dest);
        }

        /// <summary>
        /// Attempts to perform a specified route on the DSP.
        /// </summary>
        /// <param name="router">DSP service context</param>
        /// <param name="source">Source clue (not a domain name since we need to know which DSP-known leg is being used)</param>
        /// <param name="destAddress">Domain name representing the dest</param>
        /// <returns>What happened</returns>
        internal static Result MakeRoute(this PRIRORA.DspIO.DspSignalRouter router, PRIRORA.RoutingEngine.IO.RoutableLeg<PRIRORA.DspIO.IDspSource> source,
                                    Address destAddress)
        {
            var dest = ResolveDest(router, destAddress);
            if (dest == null)
            {
                return Result.UnknownDestination;
            }

            return router.MakeRoute(source, dest);
        }

        /// <summary>
        /// Attempts to perform a specified route on the DSP.
        /// </summary>
        /// <param name="router">DSP service context</param>
        /// <param name="sourceAddress">Domain name representing the source</param>
        /// <param name="destAddress">Domain name representing the dest</param>
        /// <returns>What happened</returns>
        internal static Result MakeRoute(this PRIRORA.DspIO.DspSignalRouter router, Address sourceAddress, Address destAddress)
        {
            // The source is checked before the dest, so if both fail the result is NoSuchSource.
            var source = ResolveSource(router, sourceAddress);
            if (source == null)
            {
                return Result.UnknownSource;
            }

            var dest = ResolveDest(router, destAddress);
            if (dest == null)
            {
                return Result.UnknownDestination;
            }

            return router.MakeRoute(source, dest);
        }

        /// <summary>
        /// Breaks all connections maintained by the specified dest.
        /// </summary>
        internal static Result UnmakeRoute(this PRIRORA.DspIO.DspSignalRouter router, Address destAddress)
        {
            var dest = ResolveDest(router, destAddress);
            if (dest == null)
            {
                return Result.UnknownDestination;
            }

            // This clears every route held by the resolved dest, not just a single leg.
            return router.UnmakeRoute(dest);
        }

        /// <summary>
        /// Attempts to resolve a NamedDspSource.
        /// </summary>
        private static RoutableLeg<PRIRORA.DspIO.IDspSource> ResolveSource(PRIRORA.DspIO.DspSignalRouter router, Address address)
        {
            int leg;
            // Failures are logged at Error level and returned as null, and the callers map null to
            // a Result code.
            var source = router.Registries.Sources.GetByAddress(address, out leg);
            if (source != null)
            {
                return new RoutableLeg<PRIRORA.DspIO.IDspSource>(source, leg);
            }

            Tracing.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to resolve DSP source from '{0}'.", address);
            return null;
        }

        /// <summary>
        /// Attempts to resolve a NamedDspDest.
        /// </summary>
        private static RoutableLeg<PRIRORA.DspIO.IDspDest> ResolveDest(PRIRORA.DspIO.DspSignalRouter router, Address address)
        {
            int leg;
            // Lookup goes through the router's dest registry, and the leg comes from the address.
            var dest = router.Registries.Dests.GetByAddress(address, out leg);
            if (dest != null)
            {
                return new RoutableLeg<PRIRORA.DspIO.IDspDest>(dest, leg);
            }

            Tracing.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to resolve DSP dest from '{0}'.", address);
            return null;
        }
    }
}
