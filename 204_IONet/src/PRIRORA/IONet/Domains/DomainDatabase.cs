using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// A copy of part of the network's domain tree (a client's cache of it): whole hosts, or
    /// domains grafted below domains it already holds. Callers lock it.
    /// </summary>
    public sealed class DomainDatabase
    {
        private readonly List<Host> hosts = new List<Host>();

        /// <summary>The hosts at the top of the tree.</summary>
        public IEnumerable<Domain> SubDomains => hosts.ToArray();

        /// <summary>The domain at <paramref name="address"/>, or null if the database holds none there.</summary>
        public Domain Get(Address address)
        {
            if (address.IsFullyMasked) { return null; }
            return hosts.FirstOrDefault(host => host.HostID == address.HostID)?.Get(address);
        }

        /// <summary>
        /// Adds a host, or (a copy of) a domain and the domains below it under its parent, which
        /// the database must hold; false if it holds no parent, or already holds a domain there.
        /// </summary>
        public bool Add(Domain domain)
        {
            if (Get(domain.Address) != null) { return false; }
            if (domain is Host host)
            {
                hosts.Add(host);
                return true;
            }
            var parent = Get(domain.Parent.Address);
            if (parent == null) { return false; }
            new DomainSerializationContainer(domain).BuildUnder(parent);
            return true;
        }

        /// <summary>
        /// Drops the domain at <paramref name="address"/> and those below it; false if the
        /// database holds none there.
        /// </summary>
        public bool Remove(Address address)
        {
            var domain = Get(address);
            if (domain == null) { return false; }
            if (domain is Host host) { hosts.Remove(host); }
            domain.Dispose();
            return true;
        }

        /// <summary>
        /// The first address on the way from <paramref name="address"/>'s host down to it (itself
        /// included) where the database holds no domain; <see cref="Address.FullyMasked"/> if it
        /// holds them all.
        /// </summary>
        public Address GetClosestUnknownAncestor(Address address)
        {
            var path = new Stack<Address>();
            for (var step = address; ; step = step.CreateNester())
            {
                path.Push(step);
                if (step.Depth == 0) { break; }
            }
            return path.FirstOrDefault(step => Get(step) == null) ?? Address.FullyMasked;
        }
    }
}
