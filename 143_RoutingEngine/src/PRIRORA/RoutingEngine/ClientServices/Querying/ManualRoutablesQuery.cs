using System.Collections.Generic;
using System.Linq;
using RoutingEngine.ClientServices;
using PRIRORA.IONet.Querying;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    /// <summary>
    /// Manual routables query to look up routables based on routable filters.
    /// </summary>
    public class ManualRoutablesQuery : Query
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="subjects">Inputs for GetSubDomains queries.</param>
        /// <param name="router">Router using this query.</param>
        public ManualRoutablesQuery(IONet.Querying.QuerySubjects subjects, Router router)
            : base(subjects, router)
        {
        }

        /// <summary>
        /// Executes the routables query.
        /// </summary>
        /// <returns></returns>
        public override IList<RoutingQueryResult> Run()
        {
            // Top-level results: one entry per matched address when an addressing scope is set,
            // otherwise one per group or domain that survives filtering.
            var results = new List<RoutingQueryResult>();

            // if we are filtering by address, then avoid this
            // branch to search for matching addresses and component aliases.
            if (Filters.AddressingScope != AddressingScope.Any)
            {
                // Each address in the scope is looked up directly, so address matches and
                // component aliases come back even if the other filters would drop them.
                foreach (Address address in this.Filters.AddressingScope.Addresses)
                {
                    var domain = NetManager.Instance.Domains.GetDomain(address);
                    // Addresses with no known domain are skipped rather than added as empty
                    // entries.
                    if (domain != null)
                    {
                        var domainResult = global::RoutingEngine.ClientServices.DomainQueryExtensions.ToQueryResult(domain, new List<RoutingQueryResult>());
                        RoutingQueryResultExtensions.UpdateRoutability(domainResult, domain, this.Subjects);
                        results.Add(domainResult);
                    }
                }
                // The scoped branch returns here, so the tree search below runs only for
                // AddressingScope.Any.
                return results;
            }

            foreach (object domain in RoutingAssignerExt.GetArrangedDomains(this.Router, this.GroupingMode, this.Filters))
            {
                // Items that are neither a DomainGroup nor a Domain, and items whose whole subtree
                // is filtered out, come back null and are left out.
                RoutingQueryResult child = this.BuildResult(domain);
                if (child != null)
                {
                    results.Add(child);
                }
            }

            return results;
        }

        /// <summary>
        /// Given an object builds the query result for it.
        /// Argument can be a DomainGroup, a domain etc.
        /// </summary>
        /// <param name="item">The object to build a query result for.</param>
        /// <returns>Result or null.</returns>
        RoutingQueryResult BuildResult(object item)
        {
            PriroraAssert.Assert(item != null);

            DomainGroup domainGroup = item as DomainGroup;

            if (domainGroup != null)
            {
                // A group keeps only the domains that pass ResolveDomain; a group with none left
                // is dropped instead of shown empty.
                var nestedQueryResults = (from domainOutput in domainGroup.Domains
                                          select ResolveDomain(domainOutput)).WhereNotNull().ToList();
                if (nestedQueryResults.Count == 0)
                    return null;
                else
                    return BuildQueryResultFromDomainGroup(domainGroup, nestedQueryResults);
            }

            // A DomainGroup has already returned above, so this cast only sees items that were not
            // groups.
            Domain domain = item as Domain;
            if (domain != null)
            {
                return ResolveDomain(domain);
            }

            return null;
        }

        /// <summary>
        /// Builds the query result for a domain group holding the given nested results.
        /// </summary>
        /// <param name="domainGroup">The domain group.</param>
        /// <param name="nestedResults">Results of the domains in the group.</param>
        /// <returns>Result for the group.</returns>
        public static RoutingQueryResult BuildQueryResultFromDomainGroup(DomainGroup domainGroup, List<RoutingQueryResult> nestedResults)
        {
            PriroraAssert.Assert(domainGroup != null, "domainGroup != null");

            return new RoutingQueryResult
            {
                Address = Address.FullyMasked,
                DisplayName = domainGroup.Name,
                IoStyle = RoutingAssignerArgs.IoStyle.None,
                IsOnline = true,
                IsCollapsible = !global::RoutingEngine.ClientServices.DomainQueryExtensions.collapsingDisabled,
                IsHidden = false,
                ArrangementOfNested = Arrangement.Vertical,
                Nested = nestedResults,
                IsComplete = true,
                IsRestricted = false
            };
        }

        /// <summary>
        /// Recursively resolves a given domain into a routing query result.
        /// </summary>
        /// <param name="domain">The domain to resolve.</param>
        /// <returns>Result or null.</returns>
        RoutingQueryResult ResolveDomain(Domain domain)
        {
            // Filter by address.
            if (!this.Filters.FilterByAddress(domain))
            {
                // Returning null here drops the domain together with its whole subtree, because
                // sub-domains are only visited further down.
                return null;
            }

            // Filter by signal compatibility.
            var carriesSignalsGroup = domain as ICarriesSignals;
            if (!this.Filters.FilterBySignalCompatibility(carriesSignalsGroup))
            {
                return null;
            }

            // Filter by sample rate.
            if (!this.Filters.FilterByAudioSampleRate(() => NetManager.Instance.GetGoverningAudioSampleRate(domain)))
            {
                return null;
            }

            // Filter by routable layer index.
            if (!this.Filters.FilterByLayer(domain))
            {
                return null;
            }

            // do not allow alias components to appear in the result set
            if (Query.DomainsManager.Redirector.GetOriginalDomain(domain.Address) != domain)
            {
                return null;
            }

            if (!this.Filters.FilterByAdditionalQueryFilters(domain))
            {
                return null;
            }

            // Get subcomponents.
            Domain[] subs = Query.DomainsManager.GetSubDomains(domain.Address, this.Filters.IOStyle, Signals.None);
            var results = new List<RoutingQueryResult>();
            // Depth first: each sub-domain runs through the same filters, and a parent is built
            // only after all its children are known.
            foreach (Domain subdomain in subs)
            {
                RoutingQueryResult child = this.ResolveDomain(subdomain);
                if (child != null)
                {
                    results.Add(child);
                }
            }

            // A non-component domain with no surviving children is dropped, while a component
            // stays as a leaf even with no children.
            if (results.Count == 0)
            {
                if (!domain.Address.IsComponent)
                    return null;
            }

            // Prepare result for this domain.
            RoutingQueryResult result = global::RoutingEngine.ClientServices.DomainQueryExtensions.ToQueryResult(domain, results);

            // This runs for every kept node, including the ones built in the address-scoped branch
            // of Run.
            RoutingQueryResultExtensions.UpdateRoutability(result, domain, this.Subjects);

            return result;
        }
    }
}
