using PRIRORA.IONet; // Address, NetManager
using RoutingEngine.ClientServices;


namespace PRIRORA.RoutingEngine.ClientServices.Routing
{
    using PRIRORA.IONet.Domains;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Helpers that map domain addresses to the addresses used for routing and list what they are
    /// routed with.
    /// </summary>
    public static class Extensions
    {
        public static IEnumerable<Address> GetRoutedAddressesWithinDomain(
            this RouteDatabase routeDatabase, Address subjectAddress)
        {
            PriroraAssert.Assert(routeDatabase != null,
                          "GetRoutedAddressesWithinDomain: routeDatabase is null");

            // Only a subject on an IO has a side to report routes from; a subject on no IO yields an
            // empty set.
            if (subjectAddress.IOStyle == NetworkTypes.RoutingAssignerArgs.IoStyle.None)
            {
                PriroraAssert.Assert(false, "Invalid subject IOStyle.");
                return new Address[0];
            }

            var addresses = new List<Address>();
            foreach (Route route in routeDatabase.GetRoutesWithinDomain(subjectAddress, NetworkTypes.RoutingAssignerArgs.IoStyle.None))
            {
                // A source subject reports each route's destination, any other subject its source:
                // the far end of the route.
                addresses.Add(subjectAddress.IsSource
                                  ? route.Destination.Address
                                  : route.Source.Address);
            }
            return addresses;
        }

        public static IEnumerable<Route> GetRoutesWithinDomain(this Router routingContext,
                                                   Domain domain, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
        {
            PriroraAssert.Assert(domain != null,
                          "GetRoutesWithinDomain: domain is null");

            // Routes are looked up under the redirected domain, so a redirected domain returns the
            // routes of its target.
            Domain dom = NetManager.Instance.Domains.Redirector.GetRedirectedDomain(domain.Address);

            return RouteDatabase.Instance.GetRoutesWithinDomain(dom.Address, ioStyle);
        }

        /// <summary>
        /// Returns the Domain Address to use for routing,
        /// according to the aliasing, if any, detailed by
        /// Domains.
        /// </summary>
        /// <param name="address">
        /// Address to use in searching Domains for a match;
        /// Address.FullyMasked is returned if no domain is found
        /// </param>
        public static Address GetAddressForRouting(Address address)
        {
            Domain domain = NetManager.Instance.Domains.GetDomain(address);
            // An address with no domain maps to Address.FullyMasked, which callers compare against
            // to skip it.
            if (domain == null)
            {
                return Address.FullyMasked;
            }

            Address aliasing = domain.Aliasing;
            // An aliased domain routes under its alias; only Domain.NoAlias keeps the given
            // address.
            return RoutingAssignerExt.GetOnlySubDomainOrSelf((aliasing == Domain.NoAlias) ? address : aliasing);
        }

        public static Domain GetAutoRoutableDomain(
            this DomainsManager domainsManager, Address address)
        {
            PriroraAssert.Assert(domainsManager != null,
                          "GetAutoRoutableDomain: domainsManager is null");
            PriroraAssert.Assert(address.IsIO || address.IsComponent,
                          "GetAutoRoutableDomain: (address.IsIO || address.IsComponent) not true");

            // Lookups use the original domain when the address is a redirection target, otherwise
            // the address itself.
            Domain redirectedDomain = domainsManager.Redirector.GetOriginalDomain(address);
            Address effectiveAddress = (redirectedDomain != null)
                                           ? redirectedDomain.Address
                                           : address;

            if (address.IsIO)
            {
                return domainsManager.AffinityRegistry.Lookup(effectiveAddress);
            }

            // A component address is resolved through its nester's affinity, then its domain is
            // found by superimposing that nester's address onto the effective address.
            Domain nester =
                domainsManager.AffinityRegistry.Lookup(effectiveAddress.CreateNester());

            // No registered nester means no auto-routable domain, so null is returned.
            return (nester == null)
                       ? null
                       : domainsManager.GetDomain(nester.Address.SuperimposeOn(effectiveAddress));
        }
    }
}
