using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib.IO
{
    /// <summary>
    /// Tracks desired Dante Hardcore Sync/Clock Source and applies them to the DSP.
    /// </summary>
    public sealed class DanteHcSyncStateController
    {
        #region Enumerations

        /// <summary>
        /// Possible clock sync sources.
        /// </summary>
        public enum ClockSyncSource
        {
            /// <summary>
            /// Clock Sync Source is BL.
            /// </summary>
            Blacklight = 1,

            /// <summary>
            /// Clock Sync Source is Dante.
            /// </summary>
            Dante = 2,
        }

        /// <summary>
        /// Sync control state.
        /// </summary>
        private enum SyncControl
        {
            /// <summary>
            /// Sync control is disabled.
            /// </summary>
            Disabled = 0,

            /// <summary>
            /// Sync control is enabled.
            /// </summary>
            Enabled = 1,
        }

        #endregion //Enumerations

        #region Constructors

        /// <summary>
        /// Constructs an instance which supplies a given <see cref="ClockSyncSource"/> state value to the supplied DSP connection.
        /// </summary>
        /// <param name="dspConnections"><see cref="DspConnections"/>DSP message sender.</param>
        public DanteHcSyncStateController(DspConnections dspConnections)
        {
            PriroraAssert.Assert(dspConnections != null, "dspConnections != null");

            // The fixed sync settings go to the DSP as soon as the object is built.
            SendValueToDsp(dspConnections);
        }

        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Re-sends the state information to another (e.g., ClusterDSP slave) connection at the request of another object.
        /// </summary>
        /// <param name="connectionsForResend"><see cref="Connection"/> which is being resent the value.</param>
        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            PriroraAssert.Assert(connectionsForResend != null, "connectionsForResend != null");

            SendValueToDsp(connectionsForResend);
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Sends this class's clock sync source state to the provided DSP.
        /// </summary>
        /// <param name="connectionsForResend"><see cref="Connection"/> which is being resent the value.</param>
        private void SendValueToDsp(ISendsToConnections connectionsForResend)
        {
            PriroraAssert.Assert(connectionsForResend != null, "connectionsForResend != null");

            // all ranks and ports currently use the same value
            // in future, this could be modified to send different values for each rank/port but it is currently not required
            foreach (int port in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort))
            {
                TxMessage txMessage = TxMessage.Allocate((int)MessageCode.DanteHcSyncSource, 128);
                // Port 1 is sent as index 0, because the DSP index is 0-based.
                txMessage.AddInt(port -1); // port index is 0-based
                // The fixed value 1 matches SyncControl.Enabled.
                txMessage.AddInt(1);
                txMessage.AddInt(1);       // clock source: Blacklight

                connectionsForResend.SendMessage(txMessage, false);
            }
        }

        #endregion //Private Methods
    }
}
