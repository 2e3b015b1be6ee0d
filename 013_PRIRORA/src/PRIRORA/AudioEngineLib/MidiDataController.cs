/*
 * Sends MIDI bytes for one connector index to the active DSP as command 83. It uses the same
 * layout that MidiDataPushHandler parses from received command 84: index, daisy-chain index,
 * length, then the bytes.
 */
namespace PRIRORA.AudioEngineLib
{
    using PRIRORA.TalbeVik.IO;

    public class MidiDataController : MidiController
    {
        private const int MidiSendCommand = 83;
        private const int MessageSize = 128;

        private readonly DspConnections connections;

        internal MidiDataController(DspConnections connections, int index)
            : base(index)
        {
            this.connections = connections;
        }

        public override void SendData(byte[] data, int daisyChainIndex = 0)
        {
            // Send MIDI message
            TxMessage txMessage = TxMessage.Allocate(
                MidiSendCommand, 
                MessageSize);

            txMessage.AddInt(this.Index);
            txMessage.AddInt(daisyChainIndex);
            txMessage.AddInt(data.Length);
            txMessage.AddBytes(data, 0, data.Length);

            // Always goes to the active connection, so a dormant DSP receives nothing.
            this.connections.ActiveConnection.SendMessage(txMessage, false);
        }
    }
}
