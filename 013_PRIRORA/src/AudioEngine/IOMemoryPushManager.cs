/*
 * The handler is registered once, in the constructor, and only when the live DSP option is on;
 * otherwise no push is ever read. Each push is handled only if it came from the active connection.
 * It is range-checked first, then its words are read into one shared scratch buffer and passed to
 * the controller's UpdateMemory.
 */
using System;

namespace AudioEngine
{
    /// <summary>
    /// Receives memory pushes (message 77) from the processor and writes them into the matching
    /// EngineIOMemoryController.
    /// </summary>
    internal class IOMemoryPushManager
    {
        private readonly PRIRORA.AudioEngineLib.DspConnections m_dspConnections;
        private readonly EngineIOMemoryController[] m_ioMemoryControllers;
        /// <summary>
        /// Reused for every push, so the data handed to UpdateMemory stays valid only until the
        /// next push is read into it.
        /// </summary>
        private readonly uint[] m_tempBuff = new uint[2048];

        public IOMemoryPushManager(PRIRORA.AudioEngineLib.DspConnections dspConnections, EngineIOMemoryController[] ioMemoryControllers)
        {
            m_dspConnections = dspConnections;
            m_ioMemoryControllers = ioMemoryControllers;

            if (Options.Options.UsesLiveDsp)
            {
                m_dspConnections.RegisterHandler(77,
                    new PRIRORA.AudioEngineLib.Connection.StubInfo(HandlePushMessage));
            }
        }

        private void HandlePushMessage(RxMessage msg)
        {
            // Pushes from any other connection are dropped without reading their payload.
            if (m_dspConnections.MessageSourceIsActiveConnection(msg.ResolveMenuItem))
            {
                var memoryNum = msg.ReadInt();
                var memoryStartAddr = msg.ReadInt();
                var addr = msg.ReadInt();
                var len = msg.ReadInt();
                // With 4 controllers, a memoryNum of 4 or above throws before anything is read
                // into the buffer.
                if (memoryNum >= m_ioMemoryControllers.Length)
                {
                    throw new ArgumentException("IOMemoryPushManager: HandlePushMessage memoryNum out of range");
                }

                // Example: addr 1000 with len 30 gives 1030 and throws, while addr 1000 with len
                // 24 reaches exactly 1024 and passes.
                if (addr + len > 1024)
                {
                    throw new ArgumentException("IOMemoryPushManager: HandlePushMessage address + length out of range");
                }

                var ioMemoryController = m_ioMemoryControllers[memoryNum];
                PRIRORA.UtilsLib.PriroraAssert.Assert(ioMemoryController != null, "ioMemoryController != null");
                msg.ReadUIntArray(len, m_tempBuff);
                // The start address and the address are passed separately; they are not combined
                // here.
                ioMemoryController.UpdateMemory(memoryStartAddr, addr, len, m_tempBuff);
            }
        }
    }
}
