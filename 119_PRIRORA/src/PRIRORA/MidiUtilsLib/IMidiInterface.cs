/*
 * Receiver callbacks for decoded MIDI: channel messages arrive as integer fields, while
 * quarter-frame, retransmit and system-exclusive messages arrive as raw byte arrays.
 */
namespace PRIRORA.MidiUtilsLib
{
    public interface IMidiInterface
    {
        MidiHandler MidiHandler { get; set; }

        void ReceiveNoteOn(int channel, int note, int velocity);
        void ReceiveNoteOff(int channel, int note, int velocity);
        void ReceiveAfterTouch(int channel, int note, int pressure);
        void ReceiveController(int channel, int controller, int value);
        void ReceiveChannelPressure(int channel, int value);
        void ReceivePitchWheel(int channel, int controller, int value);
        /// <summary>
        /// Raw bytes, so the implementer parses them.
        /// </summary>
        void ReceiveQuarterFrame(byte[] data);
        void ReceiveRetransmit(byte[] data);
        void ReceiveRealtimeSystemExclusive(byte[] data);
        void ReceivePriroraSystemExclusive(byte[] data);
        void ReceiveDawSystemExclusive(byte[] data);
    }
}
