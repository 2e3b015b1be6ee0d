using System;

using PRIRORA.AudioEngineLib;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// Controls the SRC input state of a Dante Brooklyn module through the DSP.
    /// 
    /// The last state applied to the hardware is remembered so that duplicate messages are not sent to the DSP,
    /// and so that the state can be re-sent to another connection on request. Access to the state is
    /// synchronized by a lock.
    /// </summary>
    public sealed class DanteBrooklynSrcController : IControlsSrc
    {
		#region Private Fields

        /// <summary>
        /// Holds the DSP connections for the DSP this Src controller is talking to.
        /// </summary>
        private readonly DspConnections m_dspConnections;

        /// <summary>
        /// Holds the new streaming state.
        /// </summary>
        private bool? m_lastInStateAppliedToHardware;

        /// <summary>
        /// Locking token.
        /// </summary>
        private readonly object m_lock = new object();

        #endregion //Private Fields

		#region Constructors

        /// <summary>
        /// Constructs an instance which supplies a given input state to the supplied DSP connection.
        /// </summary>
        /// <param name="dspConnections"><see cref="DspConnections"/>DSP message sender.</param>
        public DanteBrooklynSrcController(DspConnections dspConnections)
        {
            PriroraAssert.Assert(dspConnections != null, "dspConnections != null");

            m_dspConnections = dspConnections;
        }

        #endregion //Constructors

		#region Public Methods

        /// <summary>
        /// Gets the last src in state that was sent to the connection.
        /// </summary>
        public bool? LastInStateAppliedToHardware
        {
            get { lock (m_lock) { return m_lastInStateAppliedToHardware; } }
        }

        /// <summary>
        /// Applies a new input state value.
        /// 
        /// If this value hasn't changed, this function will not re-send the command to the DSP.
        /// </summary>
        /// <param name="allStreaming">New input state.</param>
        void IControlsSrc.ApplySrcInStateToHardware(bool allStreaming)
        {
            lock (m_lock)
            {
                // A send is needed on the first call, when no state exists yet, and afterwards
                // only when the requested state differs from the last one sent.
                bool sendToDspNecessary = (!m_lastInStateAppliedToHardware.HasValue || m_lastInStateAppliedToHardware.Value != allStreaming);

                if (!sendToDspNecessary)
                    return;

                // The send happens under the lock so that concurrent callers cannot send states in
                // an order different from the order they record them.
                SendValueToDsp(m_dspConnections, allStreaming);

                // The state is recorded only after the send call returns, so an exception during
                // the send leaves the previous state in place.
                m_lastInStateAppliedToHardware = allStreaming;
            }

            // The event is raised outside the lock so handlers can read
            // LastInStateAppliedToHardware without deadlocking.
            this.OnLastInStateAppliedToHardwareChanged();
        }

        /// <summary>
        /// Re-sends the in-state information to another (e.g., ClusterDSP slave) connection at the request of another object.
        /// </summary>
        /// <param name="connectionsForResend"><see cref="Connection"/> which is being resent the value.</param>
        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            PriroraAssert.Assert(connectionsForResend != null, "connectionsForResend != null");

            // If nothing has been applied yet there is nothing to resend, so a new connection
            // receives no SRC message until the first apply.
            if (!m_lastInStateAppliedToHardware.HasValue)
                return;

            // This read of the stored state is not taken under m_lock.
            SendValueToDsp(connectionsForResend, m_lastInStateAppliedToHardware.Value);
        }

        #endregion //Public Methods

		#region Private Methods

        /// <summary>
        /// Sends this class's current state to the provided DSP.
        /// </summary>
        /// <param name="connectionsForResend"><see cref="Connection"/> which is being resent the value.</param>
        /// <param name="inState">SRC enable state.</param>
        private void SendValueToDsp(ISendsToConnections connectionsForResend, bool inState)
        {
            PriroraAssert.Assert(connectionsForResend != null, "connectionsForResend != null");

            TxMessage txMessage = TxMessage.Allocate((int)AudioEngineLib.MessageCode.SetSrcFuncSpecific, 128);
            txMessage.AddBool(inState);

            connectionsForResend.SendMessage(txMessage, false);
        }

        #endregion //Private Methods

		#region Events

        /// <summary>
        /// Event to announce for when our SRC switching took place.
        /// </summary>
        public event EventHandler LastInStateAppliedToHardwareChanged;

		#endregion //Events

		#region Event Dispatchers

        /// <summary>
        /// Dispatcher for LastApplyInStateToHardware changes.
        /// </summary>
        private void OnLastInStateAppliedToHardwareChanged()
        {
            EventHandler handler = LastInStateAppliedToHardwareChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

		#endregion //Event Dispatchers
    }
}
