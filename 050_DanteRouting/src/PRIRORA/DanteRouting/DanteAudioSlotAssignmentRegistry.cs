/*
 * Holds the process-wide mapping from terminal slots to Dante audio endpoints: one registry for
 * sources and one for dests, both created once in the static constructor. A stream is looked up by
 * building a TerminalSlot from its terminal and slot number. Outgoing streams use their transmit
 * side and incoming streams their receive side. DanteAudioSignalStreamer and DanteIoRegistry read
 * these maps to resolve through streams and to match streams to addresses.
 */
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;

namespace PRIRORA.DanteRouting
{
    public static class DanteAudioSlotAssignmentRegistry
    {
        private static readonly SourceToTerminalSlotAssignmentRegistry sources;
        private static readonly DestToTerminalSlotAssignmentRegistry dests;

        static DanteAudioSlotAssignmentRegistry()
        {
            sources = new SourceToTerminalSlotAssignmentRegistry();
            dests = new DestToTerminalSlotAssignmentRegistry();
        }

        public static SourceToTerminalSlotAssignmentRegistry Sources
        {
            get
            {
                return sources;
            }
        }

        public static DestToTerminalSlotAssignmentRegistry Dests
        {
            get
            {       
                return dests;
            }
        }

        public sealed class SourceToTerminalSlotAssignmentRegistry : TerminalSlotAssignmentRegistry<IDanteAudioSource>
        {
            /// <summary>
            /// The internal constructor stops other assemblies from creating registries besides the
            /// two held here.
            /// </summary>
            internal SourceToTerminalSlotAssignmentRegistry()
            {
            }

            public IDanteAudioSource GetAudioSource(IStreamsOut iStreamsOut)
            {
                // A null stream yields null, which callers treat the same as a slot with no
                // assignment.
                if (iStreamsOut == null)
                {
                    return null;
                }

                TerminalSlot terminalSlot = new TerminalSlot(iStreamsOut.Tx.Terminal, iStreamsOut.Tx.SlotNumber);
                return GetAssignment(terminalSlot);
            }
        }

        public sealed class DestToTerminalSlotAssignmentRegistry : TerminalSlotAssignmentRegistry<IDanteAudioDest>
        {
            internal DestToTerminalSlotAssignmentRegistry()
            {
            }

            public IDanteAudioDest GetAudioDest(IStreamsIn iStreamsIn)
            {
                // Same rule as for sources: a null stream gives null, and the key is built from
                // the receive side.
                if (iStreamsIn == null)
                {
                    return null;
                }

                TerminalSlot terminalSlot = new TerminalSlot(iStreamsIn.Rx.Terminal, iStreamsIn.Rx.SlotNumber);
                return GetAssignment(terminalSlot);
            }
        }
    }
}
