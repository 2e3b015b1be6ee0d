/*
 * Connects and disconnects GPI routes by resolving a source address and a destination address
 * through the GpiIoRegistry singleton, then adding or removing a leg on the destination's source
 * summer. MakeRoute and UnmakeRoute check in the same order: source first, then destination, then
 * the summer call. A source that cannot be found is therefore reported as UnknownSource even when
 * the destination is also unknown. Each failure is traced as an error and mapped to a Result
 * value, and each success is traced as information; the class holds no state beyond its static
 * tracer.
 */
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;

namespace PRIRORA.GpiIO
{
    /// <summary>
    /// Responsible for adding/removing GPI routes.
    /// </summary>
    public sealed class GpiSignalRouter
    {
        /// <summary>
        /// One tracer is shared by every router instance, so all route messages appear under the
        /// "GpiSignalRouter" source name.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("GpiSignalRouter");
        /// <summary>
        /// Creates a route from a source to a destination address. Returns OK on success, or the
        /// reason of the failure.
        /// </summary>
        /// <returns></returns>
        internal Result MakeRoute(Address sourceAddress, Address destAddress)
        {
            int sourceLink;
            // Besides returning the source, the lookup fills sourceLink, which is later paired
            // with the source in the routed leg.
            var source = GpiIoRegistry.Instance.Sources.GetByAddress(sourceAddress, out sourceLink);
            if (source == null)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "MakeRoute: Failed to recover GPI source for \"{0}\".", sourceAddress);

                return Result.UnknownSource;
            }

            int destLink;
            var dest = GpiIoRegistry.Instance.Dests.GetByAddress(destAddress, out destLink);
            if (dest == null)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "MakeRoute: Failed to recover GPI dest for \"{0}\".", destAddress);

                // A missing destination is reported as an unknown destination.
                return Result.UnknownDestination;
            }

            // The leg carries the source and its link, while the destination link is passed to the
            // summer separately.
            var sig = new RoutableLeg<IGpiSource>(source, sourceLink);

            // A false return, for example for a route the summer refuses, is reported as a general
            // error.
            if (!dest.SourceSummer.AddSource(sig, destLink))
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "MakeRoute: Failed to feed \"{0}\" with \"{1}\"", dest, source);

                return Result.GeneralError;
            }

            Tracer.TraceEvent(TraceEventType.Information, 0,
                "MakeRoute: Routed \"{0}\" to \"{1}\"", source, dest);

            return Result.Ok;
        }

        internal Result UnmakeRoute(Address sourceAddress, Address destAddress)
        {
            int sourceLink;
            var source = GpiIoRegistry.Instance.Sources.GetByAddress(sourceAddress, out sourceLink);
            if (source == null)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "UnmakeRoute: Failed to recover GPI source for \"{0}\".", sourceAddress);

                return Result.UnknownSource;
            }

            int destLink;
            var dest = GpiIoRegistry.Instance.Dests.GetByAddress(destAddress, out destLink);
            if (dest == null)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "UnmakeRoute: Failed to recover GPI dest for \"{0}\".", destAddress);

                return Result.UnknownDestination;
            }

            // Removal builds a leg from the same source and link that MakeRoute would use, and the
            // destination link is passed separately in the same way.
            if (!dest.SourceSummer.RemoveSource(new RoutableLeg<IGpiSource>(source, sourceLink), destLink))
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "UnmakeRoute: Failed to unmake route from \"{0}\" to \"{1}\"", source, dest);

                return Result.GeneralError;
            }

            Tracer.TraceEvent(TraceEventType.Information, 0,
                "UnmakeRoute: Unmade route from \"{0}\" to \"{1}\"", source, dest);

            // Ok is returned only after the summer has accepted the removal.
            return Result.Ok;
        }
    }
}
