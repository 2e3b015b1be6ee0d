using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Routing;
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace RoutingEngine.ClientServices
{
    static class RoutingQueryExtensions
    {
        /// <summary>
        /// Gets only unique addresses that exist in a <see cref="RouteDatabase"/> for a given collection of <see cref="Address"/>es.
        /// For example - given collection of 2 addresses {A, B} where A exists in domains A and B, and domain B has only A and C, this method
        /// will return an enumerator for [A, B, C].
        /// </summary>
        internal static IEnumerable<Address> GetUniqueRoutedAddresses(this QuerySubjects querySubjects)
        {
            // The set holds every address already yielded, so an address reached from several
            // inputs is returned only once, in first-seen order.
            var uniqueSet = new HashSet<Address>();
            foreach (var address in querySubjects.AddressesForRouting)
            {
                foreach (var a in RouteDatabase.Instance.GetRoutedAddressesWithinDomain(address))
                {
                    // Checking before adding keeps the yield inside the branch that first sees an
                    // address; enumeration is lazy, so nothing runs until the caller iterates.
                    if (uniqueSet.Contains(a))
                        continue;
                    uniqueSet.Add(a);
                    yield return a;
                }
            }
        }

        /// <summary>
        /// Gets the total to-do-list count for the domains in the specified <see cref="SubjectDomainMap"/>.
        /// Each domain contributes the number of its subdomains.
        /// If a domain has 0 subdomains, that is considered 1 to-do-list.
        /// To-do list count = 0 if map is null or empty.
        /// </summary>
        public static ushort GetToDoListCount(this DomainsManager domainsManager, SubjectDomainMap map)
        {
            // A null map counts as zero work items rather than an error.
            if (map == null)
            { return 0; }

            ushort count = 0;
            foreach (var domain in map.Domains)
            {
                var subdomains = domainsManager.GetSubDomains(domain.Address);
                // A domain with no subdomains still counts as one work item. The sum is ushort and
                // wraps silently past 65535, since the cast is unchecked.
                count += (ushort)(subdomains.Length != 0 ? subdomains.Length : 1);
            }
            return count;
        }
    }
}
