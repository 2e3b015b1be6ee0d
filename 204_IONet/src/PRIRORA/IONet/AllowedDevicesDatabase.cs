using System;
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

        private readonly List<AllowedDevices.IAllowedDevicesHost> devicesHosts = new List<AllowedDevices.IAllowedDevicesHost>();

        public void Allow(HostID hostId)
        {
            bool becameActive;
            lock (allowedHosts) { becameActive = allowedHosts.Add(hostId) && allowedHosts.Count == 1; }
            if (becameActive) { FeatureActiveStateChangedEventHandler?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Raised when the list starts restricting (its first host is allowed), so the devices
        /// hosts can tell their devices whether they are allowed.
        /// </summary>
        public event EventHandler FeatureActiveStateChangedEventHandler;

        /// <summary>Registers a host of devices that the list can name devices of.</summary>
        public void RegisterAllowedDevicesHost(AllowedDevices.IAllowedDevicesHost devicesHost)
        {
            lock (devicesHosts) { if (!devicesHosts.Contains(devicesHost)) { devicesHosts.Add(devicesHost); } }
        }

        /// <summary>
        /// Whether the device of this name is allowed: any device while the list is empty, else
        /// one that a registered devices host names at an allowed host.
        /// </summary>
        public bool IsDeviceAllowed(string deviceName)
        {
            HostID[] allowed;
            lock (allowedHosts)
            {
                if (allowedHosts.Count == 0) { return true; }
                allowed = new HostID[allowedHosts.Count];
                allowedHosts.CopyTo(allowed);
            }
            AllowedDevices.IAllowedDevicesHost[] hosts;
            lock (devicesHosts) { hosts = devicesHosts.ToArray(); }
            foreach (var hostId in allowed)
            {
                foreach (var devicesHost in hosts)
                {
                    if (string.Equals(devicesHost.GetDeviceName(hostId), deviceName, StringComparison.Ordinal)) { return true; }
                }
            }
            return false;
        }

        public bool IsAddressRestricted(Address address)
        {
            lock (allowedHosts) { return allowedHosts.Count != 0 && !allowedHosts.Contains(address.HostID); }
        }
    }
}
