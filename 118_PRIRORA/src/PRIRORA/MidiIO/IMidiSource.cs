using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.MidiIO
{
    /// <summary>
    /// A source of MIDI messages that routes feed to MIDI dests: a MIDI input port or a MIDI
    /// output action.
    /// </summary>
    public interface IMidiSource : ITriggerSignalSource<MidiInputEventArgs>
    {
    }
}
