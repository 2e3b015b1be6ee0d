/*
 * Describes a host network adapter (current IP and MAC address, an IP-change event, change
 * registration) and the event arguments that carry the old and new address.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    public interface IHostNetworkInfoProvider
    {
        event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;

        String IpAddress { get; }

        String MacAddress { get; }

        String RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args);
    }

    public class IpAddressChangeEventArgs : EventArgs
    {
        /// <summary>
        /// HostNetworkInfo passes loopback as the old address and may pass null as the new one when
        /// no provider was given.
        /// </summary>
        public IpAddressChangeEventArgs(String oldIpAddress, String newIpAddress)
        {
            OldIpAddress = oldIpAddress;
            NewIpAddress = newIpAddress;
        }

        public String OldIpAddress { get; private set; }

        public String NewIpAddress { get; private set; }
    }
}
