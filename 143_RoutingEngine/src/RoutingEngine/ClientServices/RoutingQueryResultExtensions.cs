using System;
using System.Linq;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Utility methods for assortments of QueryResults.
    /// </summary>
    internal static class RoutingQueryResultExtensions
    {
        /// <summary>
        /// Checks if any of the IONet.Domains.Streams in the IONet.Domains.Domain
        /// will route to any addresses in the QueryResult.
        /// </summary>
        /// <param name="queryResult">
        /// The query result which, after this method returns, has
        /// AllRoutesInAreLocal changed to indicate whether or not all the
        /// routes into its address come from the local client.
        /// </param>
        internal static void UpdateAllRoutesInAreLocal(this RoutingQueryResult queryResult)
        {
            PriroraAssert.Assert(queryResult != null, "queryResult != null");

            Address checkAddress = queryResult.Address;

            // When the queried address is redirected, routes are looked up on the first redirected
            // domain's address rather than on the queried address itself.
            Domain domain = NetManager.Instance.Domains.Redirector
                .GetRedirectedDomains(new[] {queryResult.Address})
                .FirstOrDefault();

            if (domain != null)
                checkAddress = domain.Address;

            Address[] routedAddresses = RouteDatabase.Instance.GetRoutedAddresses(checkAddress);

            // With no routed addresses at all, nothing can route in, so the result is never marked
            // all-local.
            if (routedAddresses == null)
                queryResult.AllRoutesInAreLocal = false;
            else
                queryResult.UpdateAllRoutesInAreLocal(routedAddresses);
        }

        /// <summary>
        /// Checks if any of the IONet.Domains.Streams in the IONet.Domains.Domain
        /// will route to any addresses in the QueryResult.
        /// </summary>
        /// <param name="queryResult">The query result
        ///  to possibly modify.</param>
        /// <param name="routedAddresses">The addresses whose routes to the Address in the
        ///  passed in QueryResult decide whether the
        /// AllRoutesInAreLocal property is set to true.</param>
        internal static void UpdateAllRoutesInAreLocal(this RoutingQueryResult queryResult,
        Address[] routedAddresses)
        {
            PriroraAssert.Assert(queryResult != null, "queryResult != null");
            PriroraAssert.Assert(routedAddresses != null, "routedAddresses != null");

            // If the Domain has no streams it will not be routed
            if (routedAddresses.Length == 0)
            {
                queryResult.AllRoutesInAreLocal = false;
                return;
            }

            // Collects only those routes whose destination is exactly the queried address; routes
            // from the same routed addresses to other destinations are ignored.
            var rlfdatra = new System.Collections.Generic.List<Route>();
            foreach (Address routedAddress in routedAddresses)
                foreach (Route route in
                    RouteDatabase.Instance.GetRoutesToOrFrom(routedAddress))
                    if (route.Destination.Address.Equals(queryResult.Address))
                        rlfdatra.Add(route);

            // All() is true for an empty list, so routed addresses with no route landing on the
            // queried address still count as all-local.
            queryResult.AllRoutesInAreLocal =
                rlfdatra.All(route => route.ClientID == NetManager.Instance.LocalId);
        }

        /// <summary>
        /// Attempts to set how the QueryResult interacts with it's Subject by checking
        /// if the subject has any streams or components.
        /// </summary>
        /// <param name="queryResult">The query result of the subject to modify.</param>
        /// <param name="subjects">The subjects the QueryResult is checked against.</param>
        /// <returns>True if the Subject was retrieved, false if its Domain is not in the 
        /// NetManager collection.</returns>
        internal static bool TryUpdateRoutability(this RoutingQueryResult queryResult,
            QuerySubjects subjects)
        {
            PriroraAssert.Assert(queryResult != null, "queryResult != null");


            DomainsManager domains = NetManager.Instance.Domains;
            Address address = queryResult.Address;

            Domain subject = domains.GetDomain(address);

            // A missing domain leaves the result untouched and returns false rather than resetting
            // its routability.
            if (subject == null) return false;

            queryResult.UpdateRoutability(subject, subjects);

            return true;
        }

        /// <summary>
        /// Sets the RoutingQueryResult's properties to reflect what is known about the
        /// routing of the domain at its Address.
        /// </summary>
        /// <param name="queryResult">The RoutingQueryResult to update.</param>
        /// <param name="domain">The domain that is the subject of the query.</param>
        /// <param name="subjects">The query subjects whose addresses are checked for routes.</param>
        internal static void UpdateRoutability(this RoutingQueryResult queryResult, Domain domain,
            QuerySubjects subjects)
        {
            // If it does not carry signals it will never be routed.
            if (!(domain is ICarriesSignals))
            {
                queryResult.ResetRoutability();
                return;
            }

            Address subjectAddress = domain.Address;

            Address queryAddress;
            // When the address cannot be resolved through redirection or aliasing, the result is
            // reset instead of being queried with the fully masked address.
            if (!TryResolveRoutingAddress(subjectAddress, out queryAddress))
            {
                queryResult.ResetRoutability();
                return;
            }

            //-----
            // Routing
            //-----

            Address[] routedAddresses = RouteDatabase.Instance.GetRoutedAddresses(queryAddress);
            // A null from the route database is treated the same as an empty array.
            int routedCount = routedAddresses != null ? routedAddresses.Length : 0;

            if (routedCount > 0)
            {
                queryResult.AnyIsRouted = true;

                // These are the addresses the current query routes from; matching one of them
                // means the subject is already routed by this query.
                var queryAddresses = subjects.AddressesForRouting.ToArray();
                bool subjectIsRouted = false;

                //
                // see if any of the subject address is routed to any of the queryAddresses
                //
                if (routedAddresses != null && queryAddresses != null)
                    foreach (Address routedAddress in routedAddresses)
                        foreach (Address routingAddress in queryAddresses)
                            if (routingAddress.EqualsOrNests(routedAddress))
                            {
                                subjectIsRouted = true;
                                // This only leaves the inner loop; the outer loop keeps running,
                                // which does not change the result once the flag is true.
                                break;
                            }

                // set all routes in are local if this is the case
                queryResult.UpdateAllRoutesInAreLocal(routedAddresses);

                queryResult.SubjectIsRouted = subjectIsRouted;

                // A subject that is already routed is not offered as routable again, and its
                // summing capacity is left unchanged.
                if (subjectIsRouted)
                {
                    queryResult.SubjectIsRoutable = false;

                    return;
                }
            }
            else
            {
                queryResult.AnyIsRouted = false;
                queryResult.SubjectIsRouted = false;
            }

            //-----
            // Routing (Continued b/c we need the above routes/routed computed
            //-----
            if (subjectAddress.IsSource)
            {
                queryResult.SubjectIsRoutable = true;
                queryResult.IsSummingCapacityFull = false;

                return;
            }

            // A non-source that cannot sum signals is reported as full, because it cannot take
            // another input.
            if (!(domain is ISumsSignals))
            {
                queryResult.SubjectIsRoutable = false;
                queryResult.IsSummingCapacityFull = true;

                return;
            }

            queryResult.SubjectIsRoutable = true;

            // AnyIsRouted is always recomputed above, so it matches routedCount at this point.
            queryResult.IsSummingCapacityFull = ComputeSummingCapacityFull(domain,
                queryResult.AnyIsRouted, routedCount);
        }

        /// <summary>
        /// Only a Component at a component address can be full; anything else reports spare
        /// capacity.
        /// </summary>
        private static bool ComputeSummingCapacityFull(IAddressed subject, bool anyIsRouted, int routedCount)
        {
            if (!subject.Address.IsComponent)
                return false;

            var component = subject as Component;

            if (component == null)
                return false;

            uint summingCount = component.SummingCount;

            // A single-input component is full once anything routes into it. For larger counts it
            // is full when routed addresses reach the count, e.g. 4 routed with SummingCount 4
            // gives true, 3 gives false.
            if (summingCount == 1)
                return anyIsRouted;

            // With a SummingCount of 0, this is true even when nothing is routed.
            return routedCount >= summingCount;
        }

        /// <summary>
        /// Resolves the Domain address linked through aliasing.
        /// </summary>
        /// <param name="address">The address to resolve.</param>
        /// <param name="resolvedAddress">The address passed in after being passed through the ReDirector;
        /// if the domain is null it is set to fully masked addresses.</param>
        /// <returns>True if the domain was found, false if not.</returns>
        private static bool TryResolveRoutingAddress(Address address, out Address resolvedAddress)
        {
            DomainsManager domains = NetManager.Instance.Domains;

            Domain queryDomain = domains.Redirector.GetRedirectedDomain(address);

            if (queryDomain == null)
            {
                // The caller must check the return value; the fully masked address only fills the
                // out parameter.
                resolvedAddress = Address.FullyMasked;
                return false;
            }

            resolvedAddress = queryDomain.Address;

            Address aliasAddress = queryDomain.Aliasing;

            // An unaliased domain routes at its own redirected address.
            if (aliasAddress == Domain.NoAlias)
                return true;

            Domain aliasDomain = null;
            Domain baseDomain = domains.GetDomain(aliasAddress);

            // An Io alias routes through the domain found at the address derived from it; a
            // Component alias routes at its own address. Any other alias kind, or a missing
            // domain, makes the address unresolvable.
            if (baseDomain is Io)
            {
                aliasDomain = domains.GetDomain(RoutingAssignerExt.GetOnlySubDomainOrSelf(baseDomain.Address));
            }
            else if (baseDomain is Component)
            {
                aliasDomain = baseDomain;
            }

            if (aliasDomain == null)
                return false;

            resolvedAddress = aliasDomain.Address;

            return true;
        }
    }
}   
