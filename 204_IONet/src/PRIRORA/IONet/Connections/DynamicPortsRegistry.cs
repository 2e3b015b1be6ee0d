using System.Collections.Generic;

namespace PRIRORA.IONet.Connections
{
    /// <summary>
    /// The terminals that devices open while they run (a Dante device's port, an SDP device's
    /// streams), each with the communications protocol its streams use. (Written for the build:
    /// 181 registers each Dante device's terminal here.)
    /// </summary>
    public sealed class DynamicPortsRegistry
    {
        private readonly Dictionary<Terminal, CommunicationsProtocol> protocolsByTerminal = new Dictionary<Terminal, CommunicationsProtocol>();

        /// <summary>False if the terminal is registered already (it keeps its protocol).</summary>
        public bool Register(Terminal terminal, CommunicationsProtocol protocol)
        {
            lock (protocolsByTerminal)
            {
                if (protocolsByTerminal.ContainsKey(terminal)) { return false; }
                protocolsByTerminal.Add(terminal, protocol);
                return true;
            }
        }
    }
}
