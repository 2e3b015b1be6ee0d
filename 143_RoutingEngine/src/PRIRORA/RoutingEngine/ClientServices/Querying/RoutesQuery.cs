/*
 * Builds a tree of routing query results that mirrors the domain hierarchy of the query subjects.
 * Run maps each unique routed subject address to its original domain through the redirector and
 * passes that domain to GetOrAddNestedResults. That method makes sure each enclosing domain has a
 * node before it adds the domain under its parent. Nodes are matched by address string, so
 * subjects that share ancestors share nodes. RunAndGetAddresses flattens the tree into the
 * addresses of its most nested entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoutingEngine.ClientServices;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    public class RoutesQuery : Query
    {
        public RoutesQuery(QuerySubjects subjects, Router router)
            : base(subjects, router)
        {
            PriroraAssert.Assert(subjects != null, "subjects is null");
        }

        /// <summary>
        /// Returns the Nested list of the node for this domain and creates missing nodes from the
        /// top down. Example: for domain B whose nester A is a host ID, the recursion first finds
        /// or adds A in results and returns A.Nested. B is then found or added in that list, and
        /// B.Nested is returned.
        /// </summary>
        internal static List<RoutingQueryResult> GetOrAddNestedResults(Domain domain,
            List<RoutingQueryResult> results, QuerySubjects subjects)
        {
            PriroraAssert.Assert(domain != null, "domain is null");
            PriroraAssert.Assert(results != null, "rootResults is null");

            var subaddress = domain.Address;
            var levelResults = subaddress.IsHostID
                                   ? results
                                   : GetOrAddNestedResults(DomainsManager.GetDomain(subaddress.CreateNester()), results, subjects);
            var domainToCheck = subaddress.ToString();
            // An existing node is reused as it is and its routability is not recomputed, so a
            // domain reached by several subjects appears once at its level.
            var res = SequenceExtensions.FirstNonDefault(levelResults,
                result => String.Equals(domainToCheck, result.Address.ToString()));

            if (res == null)
            {
                res = global::RoutingEngine.ClientServices.DomainQueryExtensions.ToQueryResult(domain, new List<RoutingQueryResult>());

                RoutingQueryResultExtensions.UpdateRoutability(res, domain, subjects);

                levelResults.Add(res);
            }

            return res.Nested;
        }

        public override IList<RoutingQueryResult> Run()
        {
            // With no subjects an empty array is returned and the domains manager is never
            // consulted.
            if (!Subjects.Any){
                return new RoutingQueryResult[0];
                }

            var results = new List<RoutingQueryResult>();

            foreach (Address subject in
                RoutingQueryExtensions.GetUniqueRoutedAddresses(Subjects))
                {

                var subdomain = DomainsManager.Redirector.GetOriginalDomain(subject);

                // A subject whose address has no original domain is skipped and adds no node.
                if (subdomain==null){
                    continue;
                }

                GetOrAddNestedResults(subdomain, results, Subjects);
            }

            return results;
        }

        public IEnumerable<Address> RunAndGetAddresses()
        {
            var flatResults = new List<RoutingQueryResult>();

            // Only entries drawn from each top-level result's Nested list are collected; the
            // top-level results themselves are not added.
            foreach (RoutingQueryResult result in Run())
                flatResults.AddRange(result.Nested.GetMostNestedChildren(
                    child => child.Nested));

            var addresses = new Address[flatResults.Count];

            for (int i = 0; i < flatResults.Count; i++)
                addresses[i] = flatResults[i].Address;

            return addresses;
        }
    }
}
