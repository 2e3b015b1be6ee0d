namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Finds the domain that stands at an address now, and the domain an address first stood
    /// for. No domain is redirected to another in this network, so both are the domain published
    /// at the address (null where none is).
    /// </summary>
    public sealed class DomainRedirector
    {
        private readonly DomainsManager domains;

        internal DomainRedirector(DomainsManager domains)
        {
            this.domains = domains;
        }

        public Domain GetRedirectedDomain(Address address) => domains.GetDomain(address);

        public Domain GetOriginalDomain(Address address) => domains.GetDomain(address);
    }
}
