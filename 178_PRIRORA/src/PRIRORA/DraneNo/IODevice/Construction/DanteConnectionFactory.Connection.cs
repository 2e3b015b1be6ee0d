using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public sealed partial class DanteConnectionFactory
    {
        /// <summary>
        /// The Dante connection, carrying <paramref name="signals"/> both ways, between this node's
        /// Dante terminal and the terminal of the device's host.
        /// </summary>
        private Connection RemoveVector(DanteDeviceDriver danteDeviceDriver, Signals signals)
        {
            var connectionId = new ConnectionID(generatorID, BuildDanteTerminal(danteDeviceDriver), SignalFlows.Rx | SignalFlows.Tx);
            return DanteCommunicationsProtocol.Instance.BuildConnection(connectionId, true, RedundancyRank.Main, signals);
        }
    }
}
