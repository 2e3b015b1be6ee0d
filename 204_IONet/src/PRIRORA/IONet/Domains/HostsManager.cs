using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Gives each registered host its <see cref="HostID"/> and finds hosts again by the ID of
    /// the device behind them.
    /// </summary>
    public sealed class HostsManager
    {
        private readonly Dictionary<HostID, Host> hosts = new Dictionary<HostID, Host>();
        private ushort lastHostId;

        /// <summary>
        /// Gives <paramref name="host"/> the next free ID, unless it already has one.
        /// </summary>
        internal void Register(Host host)
        {
            lock (hosts)
            {
                if (host.HostID == HostID.Default)
                {
                    do { lastHostId++; } while (lastHostId == 0 || hosts.ContainsKey(new HostID(lastHostId)));
                    host.HostID = new HostID(lastHostId);
                }
                hosts[host.HostID] = host;
            }
        }

        internal void Remove(HostID hostId)
        {
            lock (hosts) { hosts.Remove(hostId); }
        }

        /// <summary>
        /// The ID of the registered host whose device has <paramref name="deviceId"/>, or
        /// <see cref="HostID.Default"/>.
        /// </summary>
        /// <summary>The registered hosts.</summary>
        public Host[] AllHosts
        {
            get { lock (hosts) { return hosts.Values.ToArray(); } }
        }

        /// <summary>The registered host with <paramref name="hostId"/>, or null.</summary>
        public Host GetHostById(HostID hostId)
        {
            lock (hosts) { return hosts.TryGetValue(hostId, out var host) ? host : null; }
        }

        public HostID GetHostId(DeviceID deviceId)
        {
            lock (hosts)
            {
                return hosts.Values.Where(host => deviceId.Equals(host.DeviceID)).Select(host => host.HostID).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gives a registered host the ID of a new device; false if the host is not registered.
        /// </summary>
        public bool UpdateDeviceId(Host host, DeviceID deviceId)
        {
            lock (hosts)
            {
                if (host == null || !hosts.TryGetValue(host.HostID, out var registered) || registered != host) { return false; }
                host.DeviceID = deviceId;
                return true;
            }
        }
    }
}
