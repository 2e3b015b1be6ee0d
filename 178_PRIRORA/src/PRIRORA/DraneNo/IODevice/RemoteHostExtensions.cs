/*
 * Builds a connection Terminal for a host, always using the fixed Dante terminal port number.
 */
using JetBrains.Annotations;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;

namespace PRIRORA.DraneNo.IODevice
{
    public static class RemoteHostExtensions
    {
        [UsedImplicitly]
        public const int DanteTerminalPortNumber = 0;
        
        public static Terminal BuildDanteTerminal(this HostID hostId)
        {
            return new Terminal(hostId, DanteTerminalPortNumber);
        }
   }
}
