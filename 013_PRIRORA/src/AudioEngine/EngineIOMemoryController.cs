/*
 * Passes each validated write from the base memory controller to the processor. The write goes out
 * as message 76, carrying this controller's index, the daisy-chain index, the address, the word
 * count and the 16-bit words.
 */
using System;
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
    internal sealed class EngineIOMemoryController : PRIRORA.IODevice.Memory.MemoryController
    {
        public const int ENGINE_IO_MEMORY_LOCATION_SIZE = 2;

        private readonly DspConnections m_dspConnections;

        internal EngineIOMemoryController(DspConnections dspConnections, int index)
            : base(index, ENGINE_IO_MEMORY_LOCATION_SIZE)
        {
            m_dspConnections = dspConnections;
        }

        protected override void SendValidatedData(int daisyChainIndex, int address, UInt16[] data)
        {
            var txMessage = TxMessage.Allocate(76, 128);
            txMessage.AddInt(Index);
            txMessage.AddInt(daisyChainIndex);
            txMessage.AddInt(address);
            txMessage.AddInt(data.Length);
            txMessage.AddMultipleUInt16(data);
            // Only the connection that is active at the moment of the write receives it.
            m_dspConnections.ActiveConnection.SendMessage(txMessage);
        }
    }
}
