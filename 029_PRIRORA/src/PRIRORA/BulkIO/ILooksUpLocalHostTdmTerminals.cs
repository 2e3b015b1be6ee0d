using PRIRORA.IONet;
using PRIRORA.IONet.Connections;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Provides access to TDM terminals on local host.
    /// </summary>
    public interface ILooksUpLocalHostTdmTerminals
    {
        /// <summary>
        /// Gets a Tx TDM terminal on local host.
        /// </summary>
        /// <param name="tdmPortIndex">Zero-based index of the TDM data stream on the local host.</param>
        Terminal GetTxTerminal(TdmCommunicationsProtocol communicationsProtocol, int tdmPortIndex);

        /// <summary>
        /// Gets a Rx TDM terminal on local host.
        /// </summary>
        /// <param name="tdmPortIndex">Zero-based index of the TDM data stream on the local host.</param>
        Terminal GetRxTerminal(TdmCommunicationsProtocol communicationsProtocol, int tdmPortIndex);
    }
}
