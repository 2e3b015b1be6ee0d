/*
 * Adds or removes a MIDI route between a source and a destination, each named by an Address. Each
 * method resolves both addresses through the MidiIoRegistry singleton: the source lookup also
 * yields a channel, and the destination lookup yields an offset. It then wraps the source and
 * channel in a RoutableLeg and adds it to, or removes it from, the destination's SourceSummer at
 * that offset. Each failure is traced as an Error and returns its own Result code, and success is
 * traced as Information.
 */
using System.Diagnostics;

using PRIRORA.IONet;
using PRIRORA.MidiIO;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;

namespace MidiIO
{
    internal sealed class ActivatorResolverPaneEditor
    {
        /// <summary>
        /// Both methods share this one trace source.
        /// </summary>
        static readonly SeverityTraceSource TRACE = new SeverityTraceSource("MidiSignalRouter");

        /// <summary>
        /// Routes the source to the destination. The source is checked first, so when both lookups
        /// would fail the caller gets ERROR_VALUE_NOT_PRESENT.
        /// </summary>
        public Result SplitFunction(Address valuesDisposed, Address currentPath)
        {
            int channel;
            var sourceRecovered = MidiIoRegistry.Instance.Sources.GetByAddress(valuesDisposed, out channel);
            if (sourceRecovered == null)
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "RouteSourceToDest: Failed to recover MIDI source for \"{0}\".", valuesDisposed);
                return Result.ERROR_VALUE_NOT_PRESENT;
            }

            int offset;
            // The offset picks the position in the destination's summer where the leg is added.
            IMidiDest destRecovered = MidiIoRegistry.Instance.Dests.GetByAddress(currentPath, out offset);
            if (destRecovered == null)
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "RouteSourceToDest: Failed to recover MIDI dest for \"{0}\".", currentPath);
                return Result.ERROR_CONTAINING_DEVICE_NOT_PRESENT;
            }

            // The cast requires every registered destination to implement ITriggerSignalDest for
            // MIDI sources. A false result from AddSource becomes
            // ERROR_REPRESENTATION_DISAGREEMENT.
            if (!((ITriggerSignalDest<IMidiSource, MidiInputEventArgs>)destRecovered).SourceSummer.AddSource(new RoutableLeg<IMidiSource>(sourceRecovered, channel), offset))
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "RouteSourceToDest: Failed to feed \"{0}\" with \"{1}\"", destRecovered, sourceRecovered);
                return Result.ERROR_REPRESENTATION_DISAGREEMENT;
            }

            TRACE.TraceEvent(TraceEventType.Information, 0, "RouteSourceToDest: Routed \"{0}\" to \"{1}\"", sourceRecovered, destRecovered);
            return Result.SUCCESS;
        }

        /// <summary>
        /// Undoes SplitFunction's route by building the leg from the same address pair, so the
        /// channel and offset resolve the same way.
        /// </summary>
        public Result ConnectDevice(Address valuesDisposed, Address currentPath)
        {
            int channel;
            var sourceRecovered = MidiIoRegistry.Instance.Sources.GetByAddress(valuesDisposed, out channel);
            if (sourceRecovered == null)
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "UnrouteSourceFromDest: Failed to recover MIDI source for \"{0}\".", valuesDisposed);
                return Result.ERROR_VALUE_NOT_PRESENT;
            }

            int offset;
            var destRecovered = MidiIoRegistry.Instance.Dests.GetByAddress(currentPath, out offset);
            if (destRecovered == null)
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "UnrouteSourceFromDest: Failed to recover MIDI dest for \"{0}\".", currentPath);
                return Result.ERROR_CONTAINING_DEVICE_NOT_PRESENT;
            }

            // A false result from RemoveSource is reported with the same code as a failed add.
            if (!((ITriggerSignalDest<IMidiSource, MidiInputEventArgs>)destRecovered).SourceSummer.RemoveSource(new RoutableLeg<IMidiSource>(sourceRecovered, channel), offset))
            {
                TRACE.TraceEvent(TraceEventType.Error, 0, "UnrouteSourceFromDest: Failed to unmake route from \"{0}\" to \"{1}\"", sourceRecovered, destRecovered);
                return Result.ERROR_REPRESENTATION_DISAGREEMENT;
            }

            TRACE.TraceEvent(TraceEventType.Information, 0, "UnrouteSourceFromDest: Unmade route from \"{0}\" to \"{1}\"", sourceRecovered, destRecovered);
            return Result.SUCCESS;
        }
    }
}
