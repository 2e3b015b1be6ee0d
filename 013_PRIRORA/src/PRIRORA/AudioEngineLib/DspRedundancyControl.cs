/*
 * Sends the requested active or dormant redundancy state to one DSP connection as a single-boolean
 * message (allocated with 34 and 128). SetDspActiveState stores the state and sends it;
 * ResendMessages sends the stored state again unchanged.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class DspRedundancyControl
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("DspRedundancyControl", SourceLevels.Information);
        private readonly Connection connection;
        private readonly object syncLock = new object();
        /// <summary>
        /// Starts false, so ResendMessages before any SetDspActiveState sends Dormant.
        /// </summary>
        private bool activeState;

        internal DspRedundancyControl(Connection connection)
        {
            this.connection = connection;
            activeState = false;
        }

        private void SendMessage()
        {
            logger.TraceEvent(TraceEventType.Information, 0, "AudioEngine.DspRedundancyControl: Attempting to send RedundancyState message to {0} requesting {1}.", connection.DisplayName, activeState ? "Active" : "Dormant");

            // SetDspActiveState already holds syncLock when it calls this; C# locks are re-entrant
            // on the same thread, so this nested acquire does not block, and a concurrent
            // ResendMessages cannot interleave between the store and the send.
            lock (syncLock)
            {
                TxMessage txMessage = TxMessage.Allocate(34, 128);
                txMessage.AddBool(activeState);
                connection.SendMessage(txMessage, false);
            }
        }

        public void SetDspActiveState(bool activeState)
        {
            lock (syncLock)
            {
                this.activeState = activeState;
                SendMessage();
            }
        }

        public void ResendMessages()
        {
            SendMessage();
        }
    }
}
