/*
 * Classifies a slot's trigger I/O range by the signal kinds its sources and destinations carry.
 * SignalType ORs in Signals.Midi when any source or destination is a MIDI type, and Signals.Gpi
 * when any is a GPI type.
 */
#region Using Directives

using PRIRORA.GpiIO;
using PRIRORA.IONet;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using System.Linq;

#endregion

namespace PRIRORA.ConsoleIO
{
    public sealed class TriggerSlotIORange : RoutableSlotIORange<ITriggerSignalSource, ITriggerSignalDest>
    {
        #region Public constructors

        public TriggerSlotIORange(SubHostID subHostId, int slotIndex) : base(subHostId, slotIndex)
        {
        }

        #endregion

        #region Public properties

        public Signals SignalType
        {
            get
            {
                Signals signalType = Signals.None;
                // A null source or destination collection is skipped, so a range with neither
                // stays Signals.None. For example, one IMidiSource and one IGpiDest give Midi |
                // Gpi, while a MIDI source with a MIDI dest gives only Midi.
                ITriggerSignalSource[] sources = Sources?.ToArray();
                if (sources != null)
                {
                    if (sources.Any(source => source is IMidiSource)) signalType |= Signals.Midi;
                    if (sources.Any(source => source is IGpiSource)) signalType |= Signals.Gpi;
                }
                ITriggerSignalDest[] dests = Dests?.ToArray();
                if (dests != null)
                {
                    if (dests.Any(dest => dest is IMidiDest)) signalType |= Signals.Midi;
                    if (dests.Any(dest => dest is IGpiDest)) signalType |= Signals.Gpi;
                }
                return signalType;
            }
        }

        #endregion
    }
}
