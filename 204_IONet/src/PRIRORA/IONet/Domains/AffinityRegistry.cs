using System.Collections.Generic;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Pairs of domains that belong together (039: a DSP source and the dest it is fed from), each
    /// found from the other.
    /// </summary>
    public sealed class AffinityRegistry
    {
        private readonly DomainsManager domains;
        private readonly Dictionary<Address, Address> affinities = new Dictionary<Address, Address>();

        internal AffinityRegistry(DomainsManager domains)
        {
            this.domains = domains;
        }

        /// <summary>Pairs <paramref name="first"/> with <paramref name="second"/>, in place of any pairing either had.</summary>
        public void Register(Address first, Address second)
        {
            lock (affinities)
            {
                affinities[first] = second;
                affinities[second] = first;
            }
        }

        /// <summary>The published domain paired with <paramref name="address"/>, or null.</summary>
        public Domain Lookup(Address address)
        {
            Address paired;
            lock (affinities)
            {
                if (!affinities.TryGetValue(address, out paired)) { return null; }
            }
            return domains.GetDomain(paired);
        }
    }
}
