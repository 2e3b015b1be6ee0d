/*
 * Applies incoming running-state messages to the processes in a store. The constructor registers
 * OnJoinEmulatorMessage for one message code on the shared connections. Each accepted message
 * carries a count followed by that many pairs of process number and flag. Each flag is written to
 * the matching process's JoinEmulator setter.
 */
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
    class RunningStateMessageHandler<TProcess> where TProcess : ProcessBlock, ISettableRunningState
    {
        private readonly DspConnections connections;
        private readonly ProcessStore<TProcess> processStore;

        private void OnJoinEmulatorMessage(RxMessage message)
        {
            // A message that is not from the active connection is ignored as a whole, so no
            // process is touched.
            if (this.connections.MessageSourceIsActiveConnection(message.ResolveMenuItem))
            {
                var numItems = message.ReadUInt();
                for (var idx = 0; idx < numItems; ++idx)
                {
                    int num = (int)message.ReadUInt();
                    bool joinEmulator = message.ReadBool();
                    // A number at or beyond the store's total count is skipped. Its pair has
                    // already been read, so the pairs after it in the message stay aligned.
                    if(num < processStore.GetTotalCount())
                    {
                        var processBlock = processStore.GetProcess(num);
                        if(processBlock != null)
                        {
                            // set the emulator flag on the process instance for num
                            processBlock.JoinEmulator = joinEmulator;
                        }
                    }
                }
            }
        }

        public RunningStateMessageHandler(ProcessStore<TProcess> processStore, int messageCode, DspConnections connections)
        {
            this.processStore = processStore;
            this.connections = connections;
            this.connections.RegisterHandler(messageCode, OnJoinEmulatorMessage);
        }
    }
}
