using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// The domains published on the network, by address. A host is given its ID when it is
    /// registered; any other domain is published only below a registered parent.
    /// </summary>
    public sealed class DomainsManager
    {
        private readonly Dictionary<Address, Domain> domains = new Dictionary<Address, Domain>();
        private readonly HostsManager hosts;

        public DomainsManager(HostsManager hosts)
        {
            this.hosts = hosts;
        }

        /// <summary>
        /// Publishes the domains in order (parents first); returns those refused: a domain whose
        /// parent is not published, or whose address another domain holds. A domain already
        /// published is not refused.
        /// </summary>
        public IEnumerable<Domain> Register(params Domain[] newDomains)
        {
            var refused = new List<Domain>();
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
                    domains[address] = domain;
                }
            }
            return refused;
        }

        /// <summary>
        /// Withdraws the domain at <paramref name="address"/> and every domain published below
        /// it; false if nothing is published there.
        /// </summary>
        public bool Deregister(Address address)
        {
            lock (domains)
            {
                if (!domains.ContainsKey(address)) { return false; }
                foreach (var nested in domains.Keys.Where(key => key.EqualsOrNests(address)).ToArray())
                {
                    domains.Remove(nested);
                }
                if (address.Depth == 0) { hosts.Remove(address.HostID); }
                return true;
            }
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
