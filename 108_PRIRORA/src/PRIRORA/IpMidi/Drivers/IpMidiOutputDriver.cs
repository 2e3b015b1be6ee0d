/*
 * Output driver that passes each MidiMessage the base class sends to hardware on to the IpMidiPort
 * given at construction. The port is asserted non-null once and held read-only, so sends do not
 * check it again.
 */
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.MidiIO;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.IpMidi.Drivers
{
     public class IpMidiOutputDriver : OutputDriverBase
     {
          public IpMidiOutputDriver(int portNumber, IpMidiPort ipMidiPort)
               : base(portNumber, IpMidiOutputDriver.traceSource)
          {
               PriroraAssert.Assert(ipMidiPort != null);

               this._ipMidiPort = ipMidiPort;
          }

          protected override void SendMessageToHardware(MidiMessage midiMessage)
          {
               PriroraAssert.Assert(midiMessage != null);
               this._ipMidiPort.SendData(midiMessage);
          }

          private readonly IpMidiPort _ipMidiPort;
          private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("IpMidiOutputDriver");
     }
}
