/*
 * Counts how many domains a subject-to-domain map covers, expanding each mapped domain into the
 * sub-domains the domains manager reports for its address; a null map counts as zero.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace RoutingEngine.ClientServices
{
    internal static class DomainsManagerExtensions
    {
        public static ushort GetDomainsCount(this DomainsManager domainsManager,
            SubjectDomainMap subjectDomainMap)
        {
            if (subjectDomainMap == null)
                return 0;

            ushort count = 0;

            foreach (var domain in subjectDomainMap.Domains)
            {
                var subDomains = domainsManager.GetSubDomains(domain.Address);
                // A domain with no sub-domains still counts as one: domains with 3 and 0
                // sub-domains give 3 + 1 = 4.
                count += (ushort)(subDomains.Length > 0 ? subDomains.Length : 1);
            }

            return count;
        }
    }
}
