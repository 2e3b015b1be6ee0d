using System.Linq;
using System.Net;

namespace DanteFacade.ConMon
{
    /// <summary>
    /// Where a ConMon subscription is reached on the redundant networks: a mask of the networks it
    /// is available on (bit 0 primary, bit 1 secondary) and the local address on each network.
    /// </summary>
    public class MultiNetworkEndpoint
    {
        private readonly uint m_mask;
        private readonly IPAddress[] m_addresses;

        public MultiNetworkEndpoint(uint mask, IPAddress[] addresses)
        {
            m_mask = mask;
            m_addresses = addresses;
        }

        public uint Mask
        {
            get { return m_mask; }
        }

        /// <summary>
        /// The local addresses, primary first; a network without one is left out.
        /// </summary>
        public IPAddress[] Addresses
        {
            get { return m_addresses.Where(address => address != null).ToArray(); }
        }
    }
}
