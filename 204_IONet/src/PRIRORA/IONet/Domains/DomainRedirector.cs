using System.Collections.Generic;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Finds the domain that stands at an address now, and the domain an address first stood
    /// for. An address that is not redirected (see <see cref="StartRedirection"/>) stands for the
    /// domain published at it (null where none is).
    /// </summary>
    public sealed class DomainRedirector
    {
        private readonly DomainsManager domains;

        internal DomainRedirector(DomainsManager domains)
        {
            this.domains = domains;
        }

        /// <summary>Each redirected address and the address it now leads to.</summary>
        private readonly Dictionary<Address, Address> redirections = new Dictionary<Address, Address>();

        public Domain GetRedirectedDomain(Address address)
        {
            lock (redirections)
            {
                return domains.GetDomain(redirections.TryGetValue(address, out var target) ? target : address);
            }
        }

        /// <summary>
        /// From now on each key address leads to its value address (e.g. a device's channels to
        /// the host port channels that carry them); a later redirection of the same address wins.
        /// </summary>
        public void StartRedirection(Dictionary<Address, Address> redirectionMap)
        {
            lock (redirections)
            {
                foreach (var redirection in redirectionMap)
                {
                    redirections[redirection.Key] = redirection.Value;
                }
            }
        }

        /// <summary>
        /// The domain an address first stood for: where the address is one a redirection leads to (a host port
        /// channel carrying a device's channel), the domain of the address redirected to it; else the domain at it.
        /// </summary>
        public Domain GetOriginalDomain(Address address)
        {
            lock (redirections)
            {
                foreach (var redirection in redirections)
                {
                    if (redirection.Value.Equals(address)) { return domains.GetDomain(redirection.Key); }
                }
                return domains.GetDomain(address);
            }
        }

        /// <summary>
        /// The domains standing at the addresses now (see <see cref="GetRedirectedDomain"/>), in their
        /// order, leaving out the addresses where none stands (143's query results).
        /// </summary>
        public IEnumerable<Domain> GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            foreach (var address in addresses)
            {
                var domain = GetRedirectedDomain(address);
                if (domain != null) { yield return domain; }
            }
        }
    }
}
