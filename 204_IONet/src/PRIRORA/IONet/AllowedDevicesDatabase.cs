using System.Collections.Generic;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The Allowed Devices list: when it holds any host, routes may only use the domains of the
    /// hosts on it. An empty list restricts nothing.
    /// </summary>
    public sealed class AllowedDevicesDatabase
    {
        private readonly HashSet<HostID> allowedHosts = new HashSet<HostID>();

        public void Allow(HostID hostId)
        {
            lock (allowedHosts) { allowedHosts.Add(hostId); }
        }

        public bool IsAddressRestricted(Address address)
        {
            lock (allowedHosts) { return allowedHosts.Count != 0 && !allowedHosts.Contains(address.HostID); }
        }
    }
}
