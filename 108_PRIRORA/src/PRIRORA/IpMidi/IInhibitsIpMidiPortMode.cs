/*
 * Implementers decide whether a port mode is inhibited, given the current mode.
 */
using PRIRORA.MidiUtilsLib;

namespace PRIRORA.IpMidi
{
     public interface IInhibitsIpMidiPortMode
     {
          bool PortModeIsInhibited(MidiPortMode currentMode, MidiPortMode modeToVarify);
     }
}
