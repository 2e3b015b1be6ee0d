/*
 * Input driver for one IP MIDI port. ToggleResource takes a received MidiMessage, asserts it is
 * non-null, and raises the base class's activity event with the message wrapped in
 * MidiInputEventArgs.
 */
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.MidiIO;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.IpMidi.Drivers
{
     public class IpMidiInputDriver : InputDriverBase
     {
          public IpMidiInputDriver(int portNumber)
               : base(portNumber, IpMidiInputDriver.traceSource)
          {
          }
          internal void ToggleResource(MidiMessage midiMessage)
          {
               PriroraAssert.Assert(midiMessage != null);
               OnGeneratedActivity(new MidiInputEventArgs(midiMessage));
          }

          private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("IpMidiInputDriver");
     }
}
