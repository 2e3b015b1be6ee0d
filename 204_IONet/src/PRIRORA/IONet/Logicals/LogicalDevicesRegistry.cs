using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IONet.Logicals
{
    /// <summary>
    /// The logical devices of the network: each a slot (under the "Logical Devices" sub host of its
    /// host) with one I/O per address set and one component per address, standing for (aliasing)
    /// the domain at that address.
    /// </summary>
    public sealed class LogicalDevicesRegistry
    {
        private const string LogicalDevicesName = "Logical Devices";

        private readonly DomainsManager domains;
        private readonly List<Slot> logicals = new List<Slot>();
        /// <summary>The host of the logical devices; this machine holds it, so it is online.</summary>
        private readonly Host logicalsHost = new Host(LogicalDevicesName, new DeviceID("Logicals"), new Classification("Logicals")) { NetStatus = NetworkStatus.Online };

        public LogicalDevicesRegistry(DomainsManager domains)
        {
            this.domains = domains;
        }

        /// <summary>The logical devices of this machine's network (<see cref="NetManager.LogicalDevicesRegistry"/>).</summary>
        public static LogicalDevicesRegistry Instance => NetManager.Instance.LogicalDevicesRegistry;

        /// <summary>The host of the logical devices that belong to no host of their own.</summary>
        public Host LogicalsHost => logicalsHost;

        /// <summary>
        /// The logical device (its slot) at <paramref name="address"/> or holding it, or null.
        /// </summary>
        public Slot GetLogicalDeviceContainingAddress(Address address)
        {
            lock (logicals) { return logicals.FirstOrDefault(logical => logical.Address.EqualsOrNests(address)); }
        }

        public event EventHandler<RegistrationEventArgs<Address>> LogicalDeviceRegistered;
        public event EventHandler<RegistrationEventArgs<Address>> LogicalDeviceDeregistered;

        public Slot[] AllLogicalDeviceDomains
        {
            get { lock (logicals) { return logicals.ToArray(); } }
        }

        /// <summary>
        /// Makes and publishes the logical device; null if it has no address set, a set is empty, an
        /// address holds no published domain, or its host is not published.
        /// </summary>
        public Slot RegisterLogicalDevice(LogicalDevice device)
        {
            var sets = device?.OrderedAddressSets;
            if (sets == null || sets.Length == 0 || sets.Any(set => set?.Addresses == null || set.Addresses.Count == 0)) { return null; }
            var aliased = sets.Select(set => set.Addresses.OrderBy(entry => entry.Key).Select(entry => domains.GetDomain(entry.Value)).ToArray()).ToArray();
            if (aliased.Any(set => set.Contains(null))) { return null; }

            Slot slot;
            lock (logicals)
            {
                var subHost = GetLogicalDevicesSubHost(device.HostID);
                if (subHost == null) { return null; }
                slot = new Slot(subHost, NextNumber(subHost), device.Name, Arrangement.Full);
                var built = new List<Domain> { slot };
                for (var i = 0; i < aliased.Length; i++)
                {
                    var io = new Io(slot, (ushort)(i + 1), sets[i].IoStyle, $"{device.Name} {i + 1}",
                        WithAudioIn(sets[i].IoStyle, aliased[i].Aggregate(Signals.None, (signals, domain) => signals | SignalsOf(domain))), 1);
                    // The I/O carries the channel format its set was made in (read back with GetTagValue).
                    if (!string.IsNullOrEmpty(sets[i].FormatId?.Name)) { io.ReplaceTags(new Tagging.ITag[] { new Tagging.Tag("Format=" + sets[i].FormatId.Name) }); }
                    built.Add(io);
                    for (var k = 0; k < aliased[i].Length; k++)
                    {
                        built.Add(new Component(io, (ushort)(k + 1), aliased[i][k].Name, SignalsOf(aliased[i][k]), 1) { Aliasing = aliased[i][k].Address });
                    }
                }
                if (domains.Register(built.ToArray()).Any())
                {
                    domains.Deregister(slot.Address);
                    slot.Dispose();
                    return null;
                }
                logicals.Add(slot);
            }
            LogicalDeviceRegistered?.Invoke(this, new RegistrationEventArgs<Address>(slot.Address));
            return slot;
        }

        /// <summary>
        /// Makes the logical component stand for <paramref name="alias"/> (for nothing when null);
        /// false if the component is no part of a logical device.
        /// </summary>
        public bool ReconfigureLogicalComponentAlias(Component logicalComponent, Domain alias)
        {
            lock (logicals)
            {
                if (!logicals.Contains(logicalComponent?.Parent?.Parent)) { return false; }
            }
            logicalComponent.Aliasing = alias?.Address ?? Domain.NoAlias;
            return true;
        }

        /// <summary>Withdraws the logical device at the address; false if there is none.</summary>
        public bool DeregisterLogicalDevice(Address address)
        {
            Slot slot;
            lock (logicals)
            {
                slot = logicals.FirstOrDefault(logical => logical.Address == address);
                if (slot == null) { return false; }
                logicals.Remove(slot);
            }
            domains.Deregister(address);
            slot.Dispose();
            LogicalDeviceDeregistered?.Invoke(this, new RegistrationEventArgs<Address>(address));
            return true;
        }

        private SubHost GetLogicalDevicesSubHost(HostID hostId)
        {
            Host host;
            if (hostId == HostID.Default)
            {
                if (domains.GetDomain(logicalsHost.Address) != logicalsHost && domains.Register(logicalsHost).Any()) { return null; }
                host = logicalsHost;
            }
            else
            {
                host = domains.GetDomain(new Address(hostId)) as Host;
                if (host == null) { return null; }
            }
            var subHost = host.SubDomains.OfType<SubHost>().FirstOrDefault(sub => sub.Name == LogicalDevicesName);
            if (subHost == null)
            {
                subHost = new SubHost(host, NextNumber(host), LogicalDevicesName);
            }
            return domains.Register(subHost).Any() ? null : subHost;
        }

        private static ushort NextNumber(Domain parent) => (ushort)(parent.SubDomains.Select(sub => (int)sub.Number).DefaultIfEmpty(0).Max() + 1);

        private static Signals SignalsOf(Domain domain) => (domain as ICarriesSignals)?.CarriedSignals ?? Signals.None;

        /// <summary>The audio of an I/O that takes signals in (Input or Destination style) is audio input.</summary>
        private static Signals WithAudioIn(NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle, Signals signals) =>
            signals.HasBitFlag(Signals.Audio) && (ioStyle == NetworkTypes.RoutingAssignerArgs.IoStyle.Input || ioStyle == NetworkTypes.RoutingAssignerArgs.IoStyle.Destination)
                ? signals | Signals.AudioIn : signals;
    }
}
