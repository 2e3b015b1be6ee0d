/*
 * A MIDI output port, identified by index, that sends raw bytes.
 */
namespace PRIRORA.MidiUtilsLib
{
    public interface IMidiPort
    {
        int Index { get; }

        /// <summary>
        /// msDelayAfterSend defaults to 0, meaning no delay.
        /// </summary>
        void TxMsg(byte[] data, int msDelayAfterSend = 0);
    }
}
