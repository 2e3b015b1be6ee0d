// Written here: the timecode port IpMidiManager holds, which no file of the first commit holds. Only its creation is
// called; it is 119's MTC decoder under the name the manager gives it.
using PRIRORA.MidiUtilsLib.MidiTimecode;

namespace PRIRORA.IpMidi.MidiTimecode
{
    /// <summary>
    /// The MIDI interface of an ipMIDI port in timecode mode: it turns the MTC quarter frames, full frames and MMC
    /// locates the port receives into <see cref="MtcHandler.FrameReceived"/> events.
    /// </summary>
    public class IpMidiTimecodePort : MtcHandler
    {
    }
}
