/*
 * Unwraps the Domain from the container GetDomainByAddress returns, giving null when the service
 * returns no container.
 */
using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Remote.Domains
{
    public static class DomainsQueryExtensions
    {
        public static Domain GetDomain(this IQueriesDomains domainsQuery, Address address)
        {
            DomainSerializationContainer container = domainsQuery.GetDomainByAddress(address);

            if (container == null)
                return null;

            return container.Domain;
        }
    }
}
