using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The communications protocols known to the process, found by their titles (a connection's
    /// classification names the protocol it uses).
    /// </summary>
    public sealed class CommunicationsProtocolRegistry : Singleton<CommunicationsProtocolRegistry>
    {
        private readonly Dictionary<string, CommunicationsProtocol> protocols = new Dictionary<string, CommunicationsProtocol>();

        private CommunicationsProtocolRegistry()
        {
        }

        /// <summary>False if a protocol with the same title is registered.</summary>
        public bool Register(CommunicationsProtocol protocol)
        {
            lock (protocols)
            {
                if (protocols.ContainsKey(protocol.Title)) { return false; }
                protocols.Add(protocol.Title, protocol);
                return true;
            }
        }

        /// <summary>The protocol with <paramref name="title"/>, or null.</summary>
        public CommunicationsProtocol GetProtocol(string title)
        {
            lock (protocols) { return protocols.TryGetValue(title ?? string.Empty, out var protocol) ? protocol : null; }
        }
    }
}
