using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// The domains published on the network, by address. A host is given its ID when it is
    /// registered; any other domain is published only below a registered parent.
    /// </summary>
    public sealed partial class DomainsManager
    {
        private readonly Dictionary<Address, Domain> domains = new Dictionary<Address, Domain>();
        private readonly HostsManager hosts;

        public DomainsManager(HostsManager hosts)
        {
            this.hosts = hosts;
            Redirector = new DomainRedirector(this);
        }

        /// <summary>
        /// Finds the domain that stands at an address now (see <see cref="DomainRedirector"/>).
        /// </summary>
        public DomainRedirector Redirector { get; }

        /// <summary>
        /// Raised before a published domain (and, one by one, those below it) is withdrawn.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;

        /// <summary>
        /// Raised after a published domain (and, one by one, those below it) has been withdrawn.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<Address>> DomainUnregistered;

        /// <summary>
        /// The published hosts of each group, by group name and host ID (hosts in no group are left out).
        /// </summary>
        public Dictionary<string, Dictionary<HostID, Domain>> AllGroups
        {
            get
            {
                lock (domains)
                {
                    return domains.Values.OfType<Host>().Where(host => host.GroupingID.Name != null)
                        .GroupBy(host => host.GroupingID.Name)
                        .ToDictionary(group => group.Key, group => group.ToDictionary(host => host.HostID, host => (Domain)host));
                }
            }
        }

        /// <summary>
        /// Raised when a published domain's network status changes.
        /// </summary>
        public event EventHandler<NetworkStatusEventArgs<Address>> DomainNetworkStatusChanged;

        /// <summary>Counts the changes to the published domains.</summary>
        internal ulong Version { get; private set; }

        /// <summary>
        /// The name of the domain at <paramref name="address"/>: the names from its host down to
        /// it. An address where nothing is published keeps its own text as its name.
        /// </summary>
        public DomainName Lookup(Address address)
        {
            var domain = GetDomain(address);
            if (domain == null) { return new DomainName(new[] { address.ToString() }); }
            var names = new List<string>();
            for (var current = domain; current != null; current = current.Parent)
            {
                names.Insert(0, current.Name);
            }
            return new DomainName(names.ToArray());
        }

        /// <summary>
        /// The address of the published domain with <paramref name="name"/> (of that IO style,
        /// unless <see cref="IoStyle.None"/>), or <see cref="Address.FullyMasked"/>.
        /// </summary>
        public Address Resolve(DomainName name, IoStyle ioStyle = IoStyle.None)
        {
            Domain[] all;
            lock (domains) { all = domains.Values.ToArray(); }
            var found = all.FirstOrDefault(domain => (ioStyle == IoStyle.None || domain.IOStyle == ioStyle) && Lookup(domain.Address).Equals(name));
            return found?.Address ?? Address.FullyMasked;
        }

        /// <summary>
        /// The published domains one level below <paramref name="address"/>, of the IO style and
        /// carrying the signals asked for (None: any).
        /// </summary>
        public Domain[] GetSubDomains(Address address, IoStyle ioStyle = IoStyle.None, Signals signals = Signals.None)
        {
            return Below(address, ioStyle, signals).Where(domain => domain.Address.Depth == address.Depth + 1).ToArray();
        }

        /// <summary>
        /// The published domains at any level below <paramref name="address"/>, of the IO style
        /// and carrying the signals asked for (None: any).
        /// </summary>
        public Domain[] GetNestedDomains(Address address, IoStyle ioStyle = IoStyle.None, Signals signals = Signals.None)
        {
            return Below(address, ioStyle, signals).ToArray();
        }

        private IEnumerable<Domain> Below(Address address, IoStyle ioStyle, Signals signals)
        {
            Domain[] all;
            lock (domains) { all = domains.Values.ToArray(); }
            return all.Where(domain => domain.Address.Depth > address.Depth && address.EqualsOrNests(domain.Address)
                                       && (ioStyle == IoStyle.None || domain.IOStyle == ioStyle)
                                       && (signals == Signals.None || ((domain as ICarriesSignals)?.CarriedSignals ?? Signals.None).IntersectionWith(signals) != Signals.None))
                      .OrderBy(domain => domain.Address.Depth).ThenBy(domain => domain.Number);
        }

        private void OnNetStatusChanged(object sender, NetworkStatusEventArgs<Address> e) => DomainNetworkStatusChanged?.Invoke(this, e);

        /// <summary>
        /// Publishes the domains in order (parents first); returns those refused: a domain whose
        /// parent is not published, or whose address another domain holds. A domain already
        /// published is not refused.
        /// </summary>
        public IEnumerable<Domain> Register(params Domain[] newDomains)
        {
            var refused = new List<Domain>();
            var published = new List<Domain>();
            lock (domains)
            {
                foreach (var domain in newDomains)
                {
                    if (domain is Host host)
                    {
                        if (host.HostID != HostID.Default && domains.TryGetValue(host.Address, out var holder) && holder != host)
                        {
                            refused.Add(domain);
                            continue;
                        }
                        hosts.Register(host);
                    }
                    else if (!domains.TryGetValue(domain.Parent.Address, out var parent) || parent != domain.Parent)
                    {
                        refused.Add(domain);
                        continue;
                    }

                    var address = domain.Address;
                    if (domains.TryGetValue(address, out var existing) && existing != domain)
                    {
                        refused.Add(domain);
                        continue;
                    }
                    if (existing == null) { domain.NetStatusChanged += OnNetStatusChanged; Follow(domain); published.Add(domain); }
                    domains[address] = domain;
                    Version++;
                }
            }
            foreach (var domain in published)
            {
                DomainRegistered?.Invoke(this, new RegistrationEventArgs<Address>(domain.Address));
            }
            return refused;
        }

        /// <summary>
        /// Withdraws the domain at <paramref name="address"/> and every domain published below
        /// it; false if nothing is published there.
        /// </summary>
        public bool Deregister(Address address)
        {
            Address[] withdrawn;
            lock (domains)
            {
                if (!domains.ContainsKey(address)) { return false; }
                withdrawn = domains.Keys.Where(key => address.EqualsOrNests(key)).OrderByDescending(key => key.Depth).ToArray();
            }
            foreach (var nested in withdrawn)
            {
                DomainToBeDeregistered?.Invoke(this, new RegistrationEventArgs<Address>(nested));
            }
            lock (domains)
            {
                foreach (var nested in withdrawn)
                {
                    if (domains.TryGetValue(nested, out var domain)) { domain.NetStatusChanged -= OnNetStatusChanged; }
                    domains.Remove(nested);
                    Version++;
                }
                if (address.Depth == 0) { hosts.Remove(address.HostID); }
            }
            foreach (var nested in withdrawn)
            {
                DomainUnregistered?.Invoke(this, new RegistrationEventArgs<Address>(nested));
            }
            return true;
        }

        /// <summary>
        /// Withdraws the domains at the addresses (and those below them); returns the addresses at
        /// which nothing was published.
        /// </summary>
        public IEnumerable<Address> Deregister(params Address[] addresses)
        {
            return addresses.Where(address => !Deregister(address)).ToArray();
        }

        /// <summary>
        /// Withdraws the domains published below <paramref name="address"/> (not the domain there);
        /// returns them.
        /// </summary>
        public Domain[] DeregisterNestedDomains(Address address)
        {
            var nested = GetSubDomains(address);
            foreach (var domain in nested)
            {
                Deregister(domain.Address);
            }
            return nested;
        }

        private AffinityRegistry affinityRegistry;

        /// <summary>The pairs of published domains that belong together.</summary>
        public AffinityRegistry AffinityRegistry =>
            System.Threading.LazyInitializer.EnsureInitialized(ref affinityRegistry, () => new AffinityRegistry(this));

        /// <summary>
        /// Puts the host published at <paramref name="hostAddress"/> in the group; false if no host
        /// is published there.
        /// </summary>
        public bool AssignToGroup(Address hostAddress, Groups.GroupingID groupingId)
        {
            if (!(GetDomain(hostAddress) is Host host)) { return false; }
            host.GroupingID = groupingId;
            DomainGroupChanged?.Invoke(this, new Groups.DomainGroupingEventArgs(hostAddress));
            return true;
        }

        /// <summary>
        /// The domain published at <paramref name="address"/>, or null.
        /// </summary>
        public Domain GetDomain(Address address)
        {
            lock (domains)
            {
                return domains.TryGetValue(address, out var domain) ? domain : null;
            }
        }
    }
}
