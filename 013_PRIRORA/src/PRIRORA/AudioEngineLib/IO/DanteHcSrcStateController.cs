using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// Tracks desired Dante Hardcore SRC State and applies them to the DSP. Maintains state and allows state to be applied on request 
    /// to new Connections.
    /// 
    /// This does not belong in the UI tier as the state should be maintained through UI mode switch.
    /// </summary>
    public sealed class DanteHcSrcStateController
    {
        #region Enumerations

        /// <summary>
        /// Dante Hardcore SRC state.
        /// </summary>
        public enum SrcState
        {
            /// <summary>
            /// SRC is disabled.
            /// </summary>
            Off = 1,

            /// <summary>
            /// SRC is enabled.
            /// </summary>
            On = 2,
        }

        /// <summary>
        /// Controls over Blacklight may have priority depending on the state of this object.
        /// </summary>
        public enum ControlOverBlacklight
        {
            /// <summary>
            /// Control over Blacklight settings is disabled.
            /// </summary>
            Disabled = 0,

            /// <summary>
            /// Control over Blacklight settings is enabled.
            /// </summary>
            Enabled = 1,
        }

        #endregion //Enumerations

        #region Constructors

        /// <summary>
        /// Constructs an instance which supplies a given SRC state value to the supplied DSP connection.
        /// </summary>
        /// <param name="dspConnections"><see cref="DspConnections"/>DSP message sender.</param>
        public DanteHcSrcStateController(DspConnections dspConnections)
        {
            PriroraAssert.Assert(dspConnections != null, "dspConnections != null");

            // The fixed settings go to the DSP as soon as the object is built, with no separate
            // apply step.
            SendValueToDsp(dspConnections);
        }

        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Re-sends the in-state information to another (e.g., ClusterDSP slave) connection at the request of another object.
        /// </summary>
        /// <param name="connectionsForResend"><see cref="Connection"/> which is being resent the value.</param>
        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            PriroraAssert.Assert(connectionsForResend != null, "connectionsForResend != null");
            // Resending repeats the same fixed per-port messages on the given connection.
            SendValueToDsp(connectionsForResend);
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Sends this class's control over Blacklight state to the provided DSP.
        /// </summary>
        /// <param name="connectionsForResend"><see cref="Connection"/> which is being resent the value.</param>
        private void SendValueToDsp(ISendsToConnections connectionsForResend)
        {
            PriroraAssert.Assert(connectionsForResend != null, "connectionsForResend != null");

            // all ranks and ports currently use the same value
            // in future, this could be modified to send different values for each rank/port but it is currently not required
            foreach (int port in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort))
            {
                TxMessage txMessage = TxMessage.Allocate((int)MessageCode.CtrlOverBlacklight, 128);
                // Blacklight ports are numbered from 1, while the DSP expects a 0-based index, so port
                // 1 is sent as 0.
                txMessage.AddInt(port - 1);   // port index is 0-based
                // The fixed value 1 matches ControlOverBlacklight.Enabled.
                txMessage.AddInt(1);
                // The fixed value 2 matches SrcState.On.
                txMessage.AddInt(2);

                connectionsForResend.SendMessage(txMessage, false);
            }
        }

        #endregion //Private Methods
    }
}
